
using CardType = MilleBornes.Card.CardType;

namespace MilleBornes
{
	/// <summary>
	/// The cards a team has in front of it: the battle pile, the speed pile, the distance pile
	/// and the safeties. Partners share one table.
	/// </summary>
	public class Table
	{
		public const int TRIP = 1000;

		private Card battleCard;
		private bool invalidBattleCard;
		private Card speedLimitCard;
		private bool invalidSpeedLimitCard;
		private Card distanceCard;
		private int distance;
		private int twoHundreds;
		private int coupFourres;
		private bool[] safeties = new bool[4];

		public Card BattleCard { get { return battleCard; } }
		/// <summary>
		/// A hazard cancelled by a safety stays on its pile, drawn crossed.
		/// </summary>
		public bool isInvalidBattleCard { get { return invalidBattleCard; } }
		public Card SpeedLimitCard { get { return speedLimitCard; } }
		public bool isInvalidSpeedLimitCard { get { return invalidSpeedLimitCard; } }
		public Card DistanceCard { get { return distanceCard; } }
		public int Distance { get { return distance; } }
		public int TwoHundreds { get { return twoHundreds; } }
		public int CoupFourres { get { return coupFourres; } }

		public bool hasDrivingAce { get { return hasSafety(CardType.SAFETY_CARD_DRIVING_ACE); } }
		public bool hasPunctureProof { get { return hasSafety(CardType.SAFETY_CARD_PUNCTURE_PROOF); } }
		public bool hasExtraTank { get { return hasSafety(CardType.SAFETY_CARD_EXTRA_TANK); } }
		public bool hasRightOfWay { get { return hasSafety(CardType.SAFETY_CARD_RIGHT_OF_WAY); } }

		public int SafetyCount
		{
			get {
				int count = 0;
				foreach (bool safety in safeties) {
					if (safety)
						count++;
				}
				return count;
			}
		}

		private bool isLiveHazard { get { return battleCard != null && battleCard.isHazard && !invalidBattleCard; } }
		private bool isLiveSpeedLimit { get { return speedLimitCard != null && speedLimitCard.isHazardSpeedLimit && !invalidSpeedLimitCard; } }

		/// <summary>
		/// A roll on top of the battle pile, or right of way with no live hazard on top.
		/// </summary>
		public bool canMove
		{
			get {
				return (battleCard != null && battleCard.Type == CardType.REMEDY_CARD_ROLL)
					|| (hasRightOfWay && !isLiveHazard);
			}
		}

		public bool hasSafety(CardType safety)
		{
			return safeties[safety - CardType.SAFETY_CARD_DRIVING_ACE];
		}

		/// <summary>
		/// Whether the card may go on this table now: distances, remedies and safeties from the
		/// team itself, hazards from its opponents.
		/// </summary>
		public bool canAccept(Card c)
		{
			if (c.isDistance) {
				return canMove && distance + c.Distance <= TRIP
					&& (!isLiveSpeedLimit || c.Distance <= 50)
					&& (c.Type != CardType.DISTANCE_CARD_200 || twoHundreds < 2);
			} else if (c.isHazardSpeedLimit) {
				return !isLiveSpeedLimit && !hasRightOfWay;
			} else if (c.isHazard) {
				return canMove && !hasSafety(c.SafetyType);
			} else if (c.isRemedyEndOfLimit) {
				return isLiveSpeedLimit;
			} else if (c.Type == CardType.REMEDY_CARD_ROLL) {
				return !canMove && (!isLiveHazard || battleCard.Type == CardType.HAZARD_CARD_STOP);
			} else if (c.isRemedy) {
				return isLiveHazard && battleCard.RemedyType == c.Type;
			}
			return true;
		}

		public void applyCard(Card c)
		{
			if (c.isDistance) {
				distanceCard = c;
				distance += c.Distance;
				if (c.Type == CardType.DISTANCE_CARD_200)
					twoHundreds++;
			} else if (c.isHazardSpeedLimit || c.isRemedyEndOfLimit) {
				speedLimitCard = c;
				invalidSpeedLimitCard = false;
			} else if (c.isHazard || c.isRemedy) {
				battleCard = c;
				invalidBattleCard = false;
			} else {
				safeties[c.Type - CardType.SAFETY_CARD_DRIVING_ACE] = true;
				// A safety cancels its live hazard at once; right of way cancels stop and speed limit.
				if (isLiveHazard && battleCard.SafetyType == c.Type)
					invalidBattleCard = true;
				if (isLiveSpeedLimit && c.Type == CardType.SAFETY_CARD_RIGHT_OF_WAY)
					invalidSpeedLimitCard = true;
			}
		}

		internal void applyCoupFourre(Card safety)
		{
			applyCard(safety);
			coupFourres++;
		}
	}
}
