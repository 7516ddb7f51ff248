using System;
using System.Collections;
using System.Collections.Generic;

using CardType = MilleBornes.Card.CardType;
using CardDecision = MilleBornes.Player.CardDecision;

namespace MilleBornes
{
	/// <summary>
	/// A game of rounds between the human's team (table one) and the computers' team (table
	/// two), played until a team's total reaches GameMaxScore. The human plays through
	/// HumanTurn, which then lets the computer players play until the human's turn comes back.
	/// </summary>
	public class Game : IEnumerable
	{
		public enum GameRule
		{
			GAME_RULE_2_PLAYERS = 2,
			GAME_RULE_3_PLAYERS = 3,
			GAME_RULE_4_PLAYERS = 4
		}

		public enum GameDifficulty
		{
			DIFFICULTY_EASY = 1,
			DIFFICULTY_NORMAL = 2,
			DIFFICULTY_AVERAGE = 3
		}

		public delegate bool EndGameHandler();
		public delegate void UpdateGameHandler();
		public delegate void AnimateDecisionHandler(Player p, Card c, CardDecision decision);
		public delegate void AnimateCoupFourreHandler();
		public delegate void SaveWinStatisticsHandler(int humanScore, int compScore);

		public event EndGameHandler EndGame;
		public event UpdateGameHandler UpdateGame;
		public event AnimateDecisionHandler AnimateDecision;
		public event AnimateCoupFourreHandler AnimateCoupFourre;
		public event SaveWinStatisticsHandler SaveWinStatistics;

		public const int HAND_DEALT = 6;

		/// <summary>
		/// How many cards of each type the deck of 106 holds, in CardType order.
		/// </summary>
		private static readonly int[] deckCounts = { 10, 10, 10, 12, 4, 3, 3, 3, 4, 5, 6, 6, 6, 6, 14, 1, 1, 1, 1 };

		private GameRule rule;
		private int maxPoints;
		private List<Player> players = new List<Player>();
		private List<Card> deck = new List<Card>();
		private Random random = new Random();
		private Table tableOne;
		private Table tableTwo;
		private TurnScore humanScore;
		private TurnScore compScore;
		private int totalHumanScore;
		private int totalCompScore;
		private bool gameStarted;
		private int turnIndex;
		private Card dropCard;

		public Game(GameRule rule, GameDifficulty difficulty, int maxPoints)
		{
			this.rule = rule;
			this.maxPoints = maxPoints;
			// Seats 1 and 3 are the human's team, 2 and 4 the computers'; three players leave out
			// the human's partner.
			int[] seats = rule == GameRule.GAME_RULE_2_PLAYERS ? new int[] { 1, 2 }
				: rule == GameRule.GAME_RULE_3_PLAYERS ? new int[] { 1, 2, 4 } : new int[] { 1, 2, 3, 4 };
			foreach (int seat in seats) {
				players.Add(new Player(this, seat));
			}
			ClearPlayers();
			applyDifficulty(difficulty);
		}

		public Player this[int index] { get { return players[index]; } }

		public IEnumerator GetEnumerator()
		{
			return players.GetEnumerator();
		}

		public GameRule Rule { get { return rule; } }
		public bool GameStarted { get { return gameStarted; } }
		public int TurnPlayer { get { return players[turnIndex].PlayerNum; } }
		public Card DropCard { get { return dropCard; } }
		public Table TableOne { get { return tableOne; } }
		public Table TableTwo { get { return tableTwo; } }
		public int GameMaxScore { get { return maxPoints; } }
		public int TotalHumanScore { get { return totalHumanScore; } }
		public int TotalCompScore { get { return totalCompScore; } }
		public TurnScore TemporaryTurnHumanScore { get { return humanScore; } }
		public TurnScore TemporaryTurnCompScore { get { return compScore; } }
		public bool GameOver { get { return totalHumanScore >= maxPoints || totalCompScore >= maxPoints; } }
		internal List<Card> Deck { get { return deck; } }

		/// <summary>
		/// Easy gives every computer player the random strategy, normal the priority one, and
		/// average one of the two at random to each.
		/// </summary>
		public void applyDifficulty(GameDifficulty difficulty)
		{
			foreach (Player p in players) {
				if (!p.isHumanPlayer) {
					bool priority = difficulty == GameDifficulty.DIFFICULTY_NORMAL
						|| (difficulty == GameDifficulty.DIFFICULTY_AVERAGE && random.Next(2) == 0);
					p.Strategy = priority ? (Strategy)new PriorityStrategy() : new RandomStrategy(random);
				}
			}
		}

		public void ClearPlayers()
		{
			foreach (Player p in players) {
				p.Clear();
			}
			tableOne = new Table();
			tableTwo = new Table();
			humanScore = new TurnScore(tableOne);
			compScore = new TurnScore(tableTwo);
			dropCard = null;
			gameStarted = false;
		}

		public void NewGame()
		{
			totalHumanScore = 0;
			totalCompScore = 0;
			ContinueGame();
		}

		/// <summary>
		/// Deals a new round from a shuffled deck; the totals are kept.
		/// </summary>
		public void ContinueGame()
		{
			ClearPlayers();
			deck.Clear();
			for (int type = 0; type < deckCounts.Length; type++) {
				for (int n = 0; n < deckCounts[type]; n++) {
					deck.Insert(random.Next(deck.Count + 1), new Card((CardType)type));
				}
			}
			for (int n = 0; n < HAND_DEALT; n++) {
				foreach (Player p in players) {
					p.Take(Draw());
				}
			}
			gameStarted = true;
			turnIndex = 0;
			BeginTurn();
		}

		/// <summary>
		/// Plays the human's selected card, or drops it in drop mode; a card that cannot be played
		/// changes nothing. The computer players then play until it is the human's turn again.
		/// </summary>
		public void HumanTurn(Player human)
		{
			CardDecision decision = human.SelectedCardAvailableDecision;
			if (!gameStarted || players[turnIndex] != human || decision == CardDecision.CARD_DECISION_NONE)
				return;
			human.IsDropCard = false;
			if (Play(human, human.SelectedCard, decision))
				return;
			while (players[turnIndex] != human) {
				Player p = players[turnIndex];
				int slot;
				decision = p.Strategy.Decide(p, out slot);
				if (Play(p, slot, decision))
					return;
			}
		}

		private Card Draw()
		{
			Card c = deck[deck.Count - 1];
			deck.RemoveAt(deck.Count - 1);
			return c;
		}

		/// <summary>
		/// The player whose turn it is draws a card; a player left with no card is passed over.
		/// </summary>
		private void BeginTurn()
		{
			while (true) {
				Player p = players[turnIndex];
				if (deck.Count > 0)
					p.Take(Draw());
				if (p.CardCount > 0)
					break;
				turnIndex = (turnIndex + 1) % players.Count;
			}
			OnUpdateGame();
		}

		/// <summary>
		/// Plays a card of the player whose turn it is; true when this ended the round.
		/// </summary>
		private bool Play(Player p, int slot, CardDecision decision)
		{
			Card c = p.Hand[slot];
			if (AnimateDecision != null)
				AnimateDecision(p, c, decision);
			p.Hand[slot] = null;
			int next = (turnIndex + 1) % players.Count;
			if (decision == CardDecision.CARD_DECISION_DROP) {
				dropCard = c;
			} else if (decision == CardDecision.CARD_DECISION_ATTACK) {
				p.EnemyTable.applyCard(c);
				int defender = CoupFourre(p, c);
				if (defender >= 0)
					next = defender;
			} else {
				p.Table.applyCard(c);
				// A safety gives its player another turn.
				if (decision == CardDecision.CARD_DECISION_SAFETY)
					next = turnIndex;
			}
			OnUpdateGame();
			if (isRoundOver) {
				EndRound();
				return true;
			}
			turnIndex = next;
			BeginTurn();
			return false;
		}

		/// <summary>
		/// An opponent holding the hazard's safety plays it at once, draws a replacement card
		/// and takes the next turn. Returns that player's index, or -1.
		/// </summary>
		private int CoupFourre(Player attacker, Card hazard)
		{
			for (int i = 0; i < players.Count; i++) {
				Player defender = players[i];
				int slot = Array.FindIndex(defender.Hand, delegate(Card c) { return c != null && c.Type == hazard.SafetyType; });
				if (defender.Team != attacker.Team && slot >= 0) {
					Card safety = defender.Hand[slot];
					OnUpdateGame();
					if (AnimateDecision != null)
						AnimateDecision(defender, safety, CardDecision.CARD_DECISION_SAFETY);
					defender.Hand[slot] = null;
					defender.Table.applyCoupFourre(safety);
					if (AnimateCoupFourre != null)
						AnimateCoupFourre();
					if (deck.Count > 0)
						defender.Take(Draw());
					return i;
				}
			}
			return -1;
		}

		private bool isRoundOver
		{
			get {
				if (tableOne.Distance == Table.TRIP || tableTwo.Distance == Table.TRIP)
					return true;
				foreach (Player p in players) {
					if (p.CardCount > 0)
						return false;
				}
				return deck.Count == 0;
			}
		}

		/// <summary>
		/// Completes both score sheets and the totals; the statistics are saved once the game is
		/// over, before EndGame, whose handler may start the next round or a new game.
		/// </summary>
		private void EndRound()
		{
			gameStarted = false;
			bool delayed = deck.Count == 0;
			humanScore.complete(tableTwo, delayed);
			compScore.complete(tableOne, delayed);
			totalHumanScore += humanScore.Score;
			totalCompScore += compScore.Score;
			if (GameOver && SaveWinStatistics != null)
				SaveWinStatistics(totalHumanScore, totalCompScore);
			if (EndGame != null)
				EndGame();
		}

		private void OnUpdateGame()
		{
			if (UpdateGame != null)
				UpdateGame();
		}
	}
}
