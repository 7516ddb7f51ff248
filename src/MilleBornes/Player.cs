using System;

namespace MilleBornes
{
	/// <summary>
	/// A seat at the table: player 1 is the human, odd seats play for team 1 and even seats for
	/// team 2. Computer players choose their cards through their Strategy.
	/// </summary>
	public class Player
	{
		public const int HAND_SIZE = 7;

		public delegate void SelectedCardChangedHandler();
		public event SelectedCardChangedHandler SelectedCardChanged;

		public enum CardDecision
		{
			CARD_DECISION_NONE,
			CARD_DECISION_DISTANCE,
			CARD_DECISION_ATTACK,
			CARD_DECISION_REMEDY,
			CARD_DECISION_SAFETY,
			CARD_DECISION_DROP
		}

		private Game game;
		private int playerNum;
		private Card[] hand = new Card[HAND_SIZE];
		private int selectedCard;
		private bool isDropCard;
		private Strategy strategy;

		public Player(Game game, int playerNum)
		{
			this.game = game;
			this.playerNum = playerNum;
		}

		public bool isHumanPlayer { get { return playerNum == 1; } }
		public int PlayerNum { get { return playerNum; } }
		public int Team { get { return playerNum % 2 == 1 ? 1 : 2; } }
		public Card[] Hand { get { return hand; } }
		public Table Table { get { return Team == 1 ? game.TableOne : game.TableTwo; } }
		public Table EnemyTable { get { return Team == 1 ? game.TableTwo : game.TableOne; } }
		public Strategy Strategy { get { return strategy; } set { strategy = value; } }

		public int CardCount
		{
			get {
				int count = 0;
				foreach (Card c in hand) {
					if (c != null)
						count++;
				}
				return count;
			}
		}

		/// <summary>
		/// The hand slot, kept within the seven slots.
		/// </summary>
		public int SelectedCard
		{
			get { return selectedCard; }
			set {
				int slot = Math.Max(0, Math.Min(HAND_SIZE - 1, value));
				if (slot != selectedCard) {
					selectedCard = slot;
					OnSelectedCardChanged();
				}
			}
		}

		public bool IsDropCard
		{
			get { return isDropCard; }
			set {
				if (value != isDropCard) {
					isDropCard = value;
					OnSelectedCardChanged();
				}
			}
		}

		/// <summary>
		/// What playing the selected card would do now; a drop in drop mode.
		/// </summary>
		public CardDecision SelectedCardAvailableDecision
		{
			get {
				if (isDropCard && hand[selectedCard] != null)
					return CardDecision.CARD_DECISION_DROP;
				return AvailableDecision(hand[selectedCard]);
			}
		}

		public CardDecision AvailableDecision(Card c)
		{
			if (c == null) {
				return CardDecision.CARD_DECISION_NONE;
			} else if (c.isHazard) {
				return EnemyTable.canAccept(c) ? CardDecision.CARD_DECISION_ATTACK : CardDecision.CARD_DECISION_NONE;
			} else if (!Table.canAccept(c)) {
				return CardDecision.CARD_DECISION_NONE;
			} else if (c.isDistance) {
				return CardDecision.CARD_DECISION_DISTANCE;
			} else if (c.isRemedy) {
				return CardDecision.CARD_DECISION_REMEDY;
			}
			return CardDecision.CARD_DECISION_SAFETY;
		}

		/// <summary>
		/// Puts the card in the first empty slot.
		/// </summary>
		internal void Take(Card c)
		{
			int slot = Array.IndexOf(hand, null);
			if (slot >= 0)
				hand[slot] = c;
		}

		internal void Clear()
		{
			Array.Clear(hand, 0, HAND_SIZE);
			isDropCard = false;
		}

		private void OnSelectedCardChanged()
		{
			if (SelectedCardChanged != null)
				SelectedCardChanged();
		}
	}
}
