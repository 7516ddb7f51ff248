/*
 * xUnit checks of the card rules on a Table, and of whole turns through Game.HumanTurn, which also
 * runs the computers' replies. Most tests build a started game with Deal, then set exact cards
 * with Give and Lay and watch the game's events. The assembly attribute runs every test one at a
 * time, because these tests and MainFormTests share Locale.Current and settings kept between
 * forms.
 */
using System;
using System.Collections.Generic;
using MilleBornes;
using Xunit;
using static MilleBornes.Card.CardType;
using CardType = MilleBornes.Card.CardType;
using CardDecision = MilleBornes.Player.CardDecision;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SmartMilleBornes.Tests
{
	public class GameTests
	{
		/// <summary>
		/// A started game with empty hands and tables, drawing the given cards (last first).
		/// </summary>
		internal static Game Deal(Game.GameRule rule, int maxPoints, params CardType[] deck)
		{
			// NewGame deals and draws as usual. The hands are then cleared and the deck replaced,
			// so only the cards a test supplies are in play.
			Game game = new Game(rule, Game.GameDifficulty.DIFFICULTY_NORMAL, maxPoints);
			game.NewGame();
			foreach (Player p in game)
				Array.Clear(p.Hand, 0, Player.HAND_SIZE);
			game.Deck.Clear();
			foreach (CardType t in deck)
				game.Deck.Add(new Card(t));
			return game;
		}

		internal static void Give(Player p, params CardType[] cards)
		{
			// Fills slots from 0 upward and leaves later slots as they were, so after Deal those
			// stay empty.
			for (int i = 0; i < cards.Length; i++)
				p.Hand[i] = new Card(cards[i]);
		}

		internal static Table Lay(Table t, params CardType[] cards)
		{
			// applyCard lays each card straight on the table without asking canAccept, so a test
			// can build any state outside a turn.
			foreach (CardType c in cards)
				t.applyCard(new Card(c));
			return t;
		}

		static bool Accepts(Table t, CardType c) { return t.canAccept(new Card(c)); }

		[Fact]
		public void ARoundPlayedThroughEndsWithTheSheetsAddedToTheTotals()
		{
			Game game = new Game(Game.GameRule.GAME_RULE_4_PLAYERS, Game.GameDifficulty.DIFFICULTY_AVERAGE, 5000);
			int ends = 0;
			// Counts round ends; the loop below stops once the handler has run.
			game.EndGame += delegate { ends++; return true; };
			game.NewGame();
			// 106 - 24 - 1 = 81: six cards dealt to each of four seats, plus the seventh drawn for
			// the player who opens.
			Assert.Equal(106 - 4 * 6 - 1, game.Deck.Count);
			Assert.Equal(7, game[0].CardCount);
			Strategy human = new PriorityStrategy();
			// PriorityStrategy drives the human seat; 500 turns bounds the loop in case no round
			// ends.
			for (int turn = 0; ends == 0 && turn < 500; turn++) {
				int slot;
				CardDecision d = human.Decide(game[0], out slot);
				game[0].SelectedCard = slot;
				game[0].IsDropCard = d == CardDecision.CARD_DECISION_DROP;
				game.HumanTurn(game[0]);
			}
			Assert.Equal(1, ends);
			Assert.False(game.GameStarted);
			// A round ends either on a 1000 trip or with the deck empty.
			Assert.True(game.TableOne.Distance == 1000 || game.TableTwo.Distance == 1000 || game.Deck.Count == 0);
			// This is the first round, so each total equals its sheet's score.
			Assert.Equal(game.TemporaryTurnHumanScore.Score, game.TotalHumanScore);
			Assert.Equal(game.TemporaryTurnCompScore.Score, game.TotalCompScore);
		}

		[Fact]
		public void DistanceNeedsToMoveAndKeepsToTheLimitsAndTheTrip()
		{
			Table t = new Table();
			Assert.False(Accepts(t, DISTANCE_CARD_25));
			Lay(t, REMEDY_CARD_ROLL);
			Assert.True(Accepts(t, DISTANCE_CARD_200));
			Lay(t, HAZARD_CARD_SPEED_LIMIT);
			Assert.True(Accepts(t, DISTANCE_CARD_50));
			// Under the speed limit 50 passes but 75 does not.
			Assert.False(Accepts(t, DISTANCE_CARD_75));
			Lay(t, REMEDY_CARD_END_OF_LIMIT, DISTANCE_CARD_200, DISTANCE_CARD_200);
			// Two 200s are already down, and a third is refused.
			Assert.False(Accepts(t, DISTANCE_CARD_200));
			Lay(t, DISTANCE_CARD_100, DISTANCE_CARD_100, DISTANCE_CARD_100, DISTANCE_CARD_100, DISTANCE_CARD_100, DISTANCE_CARD_75);
			// The distance is now 400 + 500 + 75 = 975, so 25 reaches 1000 exactly and 50 would
			// pass it.
			Assert.True(Accepts(t, DISTANCE_CARD_25));
			Assert.False(Accepts(t, DISTANCE_CARD_50));
			Assert.True(Lay(new Table(), SAFETY_CARD_RIGHT_OF_WAY).canMove);
			Assert.False(Lay(new Table(), SAFETY_CARD_RIGHT_OF_WAY, HAZARD_CARD_ACCIDENT).canMove);
		}

		[Fact]
		public void HazardsGoOnlyOnAMovingTableWithoutTheirSafety()
		{
			Assert.False(Accepts(new Table(), HAZARD_CARD_STOP));
			// A hazard needs a table that has rolled, and a safety on the table blocks its
			// matching hazard.
			Assert.True(Accepts(Lay(new Table(), REMEDY_CARD_ROLL), HAZARD_CARD_FLAT_TIRE));
			Assert.False(Accepts(Lay(new Table(), REMEDY_CARD_ROLL, SAFETY_CARD_PUNCTURE_PROOF), HAZARD_CARD_FLAT_TIRE));
			Assert.False(Accepts(Lay(new Table(), SAFETY_CARD_RIGHT_OF_WAY), HAZARD_CARD_STOP));
			Assert.True(Accepts(Lay(new Table(), SAFETY_CARD_RIGHT_OF_WAY), HAZARD_CARD_OUT_OF_GAS));
			// Speed limit is the exception: it goes on a table that never rolled, but not on top
			// of a live limit or against right of way.
			Assert.True(Accepts(new Table(), HAZARD_CARD_SPEED_LIMIT));
			Assert.False(Accepts(Lay(new Table(), HAZARD_CARD_SPEED_LIMIT), HAZARD_CARD_SPEED_LIMIT));
			Assert.True(Accepts(Lay(new Table(), HAZARD_CARD_SPEED_LIMIT, REMEDY_CARD_END_OF_LIMIT), HAZARD_CARD_SPEED_LIMIT));
			Assert.False(Accepts(Lay(new Table(), SAFETY_CARD_RIGHT_OF_WAY), HAZARD_CARD_SPEED_LIMIT));
		}

		[Theory]
		[InlineData(HAZARD_CARD_ACCIDENT, REMEDY_CARD_REPAIRS)]
		[InlineData(HAZARD_CARD_FLAT_TIRE, REMEDY_CARD_SPARE_TIRE)]
		[InlineData(HAZARD_CARD_OUT_OF_GAS, REMEDY_CARD_GASOLINE)]
		[InlineData(HAZARD_CARD_STOP, REMEDY_CARD_ROLL)]
		public void EachRemedyAnswersOnlyItsHazard(CardType hazard, CardType remedy)
		{
			Table t = Lay(new Table(), REMEDY_CARD_ROLL, hazard);
			// Walks the remedy types from REPAIRS to ROLL in enum order and expects only the
			// matching one to be accepted.
			for (CardType r = REMEDY_CARD_REPAIRS; r <= REMEDY_CARD_ROLL; r++)
				Assert.Equal(r == remedy, Accepts(t, r));
			Lay(t, remedy);
			// After repairs, spare tire or gasoline the team needs a roll again.
			Assert.Equal(remedy == REMEDY_CARD_ROLL, t.canMove);
			Assert.Equal(remedy != REMEDY_CARD_ROLL, Accepts(t, REMEDY_CARD_ROLL));
			// With right of way, the remedy alone restores movement.
			Assert.True(Lay(new Table(), SAFETY_CARD_RIGHT_OF_WAY, REMEDY_CARD_ROLL, hazard, remedy).canMove);
		}

		[Fact]
		public void EndOfLimitAnswersOnlyALiveSpeedLimit()
		{
			Assert.False(Accepts(new Table(), REMEDY_CARD_END_OF_LIMIT));
			Table t = Lay(new Table(), HAZARD_CARD_SPEED_LIMIT);
			Assert.True(Accepts(t, REMEDY_CARD_END_OF_LIMIT));
			// Right of way makes the standing limit invalid, and an invalid limit takes no end of
			// limit.
			Lay(t, SAFETY_CARD_RIGHT_OF_WAY);
			Assert.True(t.isInvalidSpeedLimitCard);
			Assert.False(Accepts(t, REMEDY_CARD_END_OF_LIMIT));
		}

		[Fact]
		public void ASafetyCancelsItsHazardAndItsPlayerPlaysAgain()
		{
			// Deck cards are drawn last first, so the human draws the 50 and the 25 stays in the
			// deck.
			Game game = Deal(Game.GameRule.GAME_RULE_2_PLAYERS, 5000, DISTANCE_CARD_25, DISTANCE_CARD_50);
			Lay(game.TableOne, REMEDY_CARD_ROLL, HAZARD_CARD_ACCIDENT);
			Give(game[0], SAFETY_CARD_DRIVING_ACE);
			Give(game[1], DISTANCE_CARD_100);
			Assert.Equal(CardDecision.CARD_DECISION_SAFETY, game[0].SelectedCardAvailableDecision);
			game.HumanTurn(game[0]);
			Assert.True(game.TableOne.hasDrivingAce);
			// The accident stays as the battle card but is marked invalid, and the table still
			// cannot move.
			Assert.True(game.TableOne.isInvalidBattleCard);
			Assert.Equal(HAZARD_CARD_ACCIDENT, game.TableOne.BattleCard.Type);
			Assert.False(game.TableOne.canMove);
			Assert.Equal(1, game.TurnPlayer);
			Assert.Equal(DISTANCE_CARD_50, game[0].Hand[0].Type);
			Assert.Equal(DISTANCE_CARD_100, game[1].Hand[0].Type);
			Assert.Equal(100, game.TemporaryTurnHumanScore.Safeties);
		}

		[Fact]
		public void ACoupFourreCancelsTheHazardAndTakesTheNextTurn()
		{
			// Player 1 puts an accident on TableTwo, where game[2] holds the matching safety.
			Game game = Deal(Game.GameRule.GAME_RULE_3_PLAYERS, 5000, DISTANCE_CARD_75, DISTANCE_CARD_75, DISTANCE_CARD_75);
			Lay(game.TableTwo, REMEDY_CARD_ROLL);
			Give(game[0], HAZARD_CARD_ACCIDENT);
			Give(game[1], DISTANCE_CARD_25);
			Give(game[2], DISTANCE_CARD_50, SAFETY_CARD_DRIVING_ACE);
			List<int> moves = new List<int>();
			int coupFourres = 0;
			game.AnimateDecision += delegate(Player p, Card c, CardDecision d) { moves.Add(p.PlayerNum); };
			game.AnimateCoupFourre += delegate { coupFourres++; };
			game.HumanTurn(game[0]);
			Assert.Equal(1, coupFourres);
			Assert.True(game.TableTwo.isInvalidBattleCard);
			Assert.True(game.TableTwo.hasDrivingAce);
			// Player 4 plays the safety, then its own turn (a drop), before player 2.
			Assert.Equal(new List<int> { 1, 4, 4 }, moves);
			Assert.Equal(2, game[2].CardCount);
			Assert.Equal(DISTANCE_CARD_25, game[1].Hand[0].Type);
			Assert.Equal(400, game.TemporaryTurnCompScore.Score);
		}

		[Fact]
		public void ACompletedTripScoresItsBonuses()
		{
			Game game = Deal(Game.GameRule.GAME_RULE_2_PLAYERS, 5000, DISTANCE_CARD_25);
			Lay(game.TableOne, REMEDY_CARD_ROLL, DISTANCE_CARD_100, DISTANCE_CARD_100, DISTANCE_CARD_100, DISTANCE_CARD_100,
				DISTANCE_CARD_100, DISTANCE_CARD_100, DISTANCE_CARD_100, DISTANCE_CARD_100, DISTANCE_CARD_100);
			Give(game[0], DISTANCE_CARD_100);
			Give(game[1], DISTANCE_CARD_25);
			int ends = 0;
			game.EndGame += delegate { ends++; return true; };
			// The 100 in hand brings TableOne from 900 to 1000, ending the round within this one
			// turn.
			game.HumanTurn(game[0]);
			TurnScore sheet = game.TemporaryTurnHumanScore;
			Assert.Equal(1, ends);
			// The deck still holds a card, so there is no delayed action; no 200 was played, so
			// safe trip scores; TableTwo has no distance, so shutout scores: 1000 + 400 + 300 +
			// 500 = 2200.
			Assert.Equal(new[] { 1000, 400, 0, 300, 500 }, new[] { sheet.Distance, sheet.TripCompleted, sheet.DelayedAction, sheet.SafeTrip, sheet.Shutout });
			Assert.Equal(2200, game.TotalHumanScore);
			Assert.Equal(0, game.TotalCompScore);

			// The second case uses an empty deck, all four safeties and 200s, with the opponent on
			// 25.
			game = Deal(Game.GameRule.GAME_RULE_2_PLAYERS, 5000);
			Lay(game.TableOne, REMEDY_CARD_ROLL, DISTANCE_CARD_200, DISTANCE_CARD_100, DISTANCE_CARD_100, DISTANCE_CARD_100, DISTANCE_CARD_100,
				DISTANCE_CARD_100, DISTANCE_CARD_100, SAFETY_CARD_DRIVING_ACE, SAFETY_CARD_EXTRA_TANK, SAFETY_CARD_PUNCTURE_PROOF, SAFETY_CARD_RIGHT_OF_WAY);
			Lay(game.TableTwo, REMEDY_CARD_ROLL, DISTANCE_CARD_25);
			Give(game[0], DISTANCE_CARD_200);
			Give(game[1], DISTANCE_CARD_25);
			game.HumanTurn(game[0]);
			sheet = game.TemporaryTurnHumanScore;
			// 2400 = 1000 distance + 400 + 300 + 400 + 300. The 200s rule out safe trip, and the
			// opponent's 25 rules out shutout.
			Assert.Equal(new[] { 400, 300, 400, 300, 0, 0 }, new[] { sheet.Safeties, sheet.AllSafeties, sheet.TripCompleted, sheet.DelayedAction, sheet.SafeTrip, sheet.Shutout });
			Assert.Equal(2400, game.TotalHumanScore);
		}

		[Fact]
		public void ARoundEndsWhenNoCardIsLeftAndTheGameWhenATotalReachesTheTarget()
		{
			Game game = Deal(Game.GameRule.GAME_RULE_2_PLAYERS, 1000);
			// TableOne holds 800. The human drops its 200 instead of reaching 1000, and the target
			// is 1000.
			Lay(game.TableOne, REMEDY_CARD_ROLL, DISTANCE_CARD_200, DISTANCE_CARD_200, DISTANCE_CARD_100, DISTANCE_CARD_100, DISTANCE_CARD_100, DISTANCE_CARD_100);
			Lay(game.TableTwo, REMEDY_CARD_ROLL, DISTANCE_CARD_25);
			Give(game[0], DISTANCE_CARD_200);
			Give(game[1], DISTANCE_CARD_25);
			List<int[]> saved = new List<int[]>();
			int ends = 0;
			game.SaveWinStatistics += delegate(int human, int comp) { saved.Add(new[] { human, comp }); };
			game.EndGame += delegate { ends++; return true; };
			game[0].IsDropCard = true;
			game.HumanTurn(game[0]);
			// The human dropped its last card, the computer played its own: no card is left.
			Assert.Equal(DISTANCE_CARD_200, game.DropCard.Type);
			Assert.False(game[0].IsDropCard);
			Assert.Equal(1, ends);
			Assert.Equal(0, game.TemporaryTurnHumanScore.TripCompleted);
			// 800 is under the target, so no win is saved yet.
			Assert.Empty(saved);
			Assert.Equal(800, game.TotalHumanScore);

			game.ContinueGame();
			Assert.Equal(800, game.TotalHumanScore);
			game.Deck.Clear();
			foreach (Player p in game)
				Array.Clear(p.Hand, 0, Player.HAND_SIZE);
			Lay(game.TableOne, REMEDY_CARD_ROLL, DISTANCE_CARD_100);
			Give(game[0], DISTANCE_CARD_100);
			// In round two the 100 on TableOne gains another 100, and the empty deck ends the
			// round at 200. That takes the human to 800 + 200 = 1000, the target, while the
			// computer keeps the 50 from round one.
			game.HumanTurn(game[0]);
			Assert.Equal(2, ends);
			Assert.True(game.GameOver);
			Assert.Equal(new List<int[]> { new[] { 1000, 50 } }, saved);
		}

		[Fact]
		public void AnUnplayableCardOrAnEmptySlotChangesNothing()
		{
			Game game = Deal(Game.GameRule.GAME_RULE_2_PLAYERS, 5000, DISTANCE_CARD_25);
			Give(game[0], DISTANCE_CARD_200);
			int moves = 0;
			game.AnimateDecision += delegate { moves++; };
			game.HumanTurn(game[0]);
			// Slot 0 holds a 200 that the unmoving table cannot take, and slot 1 is empty.
			game[0].SelectedCard = 1;
			game.HumanTurn(game[0]);
			Assert.Equal(0, moves);
			Assert.Equal(DISTANCE_CARD_200, game[0].Hand[0].Type);
			Assert.Single(game.Deck);
		}

		[Fact]
		public void TheSelectionStaysInTheHandAndEachChangeIsSignalled()
		{
			Player p = new Game(Game.GameRule.GAME_RULE_2_PLAYERS, Game.GameDifficulty.DIFFICULTY_EASY, 5000)[0];
			int changes = 0;
			p.SelectedCardChanged += delegate { changes++; };
			p.SelectedCard = -1;
			p.SelectedCard = 9;
			// 9 is held to 6, the last of the seven slots.
			Assert.Equal(6, p.SelectedCard);
			p.IsDropCard = true;
			// Drop mode also raises SelectedCardChanged.
			Assert.Equal(2, changes);
		}
	}
}
