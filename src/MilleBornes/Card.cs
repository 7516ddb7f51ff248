using System;

namespace MilleBornes
{
	/// <summary>
	/// A card of the race. The types are numbered as the cells of the card sheet, five a row:
	/// distances, hazards, remedies, then safeties, each group in the same order, so a hazard's
	/// remedy is five cells further on.
	/// </summary>
	public class Card
	{
		public enum CardType
		{
			DISTANCE_CARD_25 = 0,
			DISTANCE_CARD_50 = 1,
			DISTANCE_CARD_75 = 2,
			DISTANCE_CARD_100 = 3,
			DISTANCE_CARD_200 = 4,
			HAZARD_CARD_ACCIDENT = 5,
			HAZARD_CARD_FLAT_TIRE = 6,
			HAZARD_CARD_OUT_OF_GAS = 7,
			HAZARD_CARD_SPEED_LIMIT = 8,
			HAZARD_CARD_STOP = 9,
			REMEDY_CARD_REPAIRS = 10,
			REMEDY_CARD_SPARE_TIRE = 11,
			REMEDY_CARD_GASOLINE = 12,
			REMEDY_CARD_END_OF_LIMIT = 13,
			REMEDY_CARD_ROLL = 14,
			SAFETY_CARD_DRIVING_ACE = 15,
			SAFETY_CARD_PUNCTURE_PROOF = 16,
			SAFETY_CARD_EXTRA_TANK = 17,
			SAFETY_CARD_RIGHT_OF_WAY = 18
		}

		private static readonly int[] distances = { 25, 50, 75, 100, 200 };

		private CardType type;

		public Card(CardType type)
		{
			this.type = type;
		}

		public CardType Type { get { return type; } }

		public bool isDistance { get { return type <= CardType.DISTANCE_CARD_200; } }
		public bool isHazard { get { return type >= CardType.HAZARD_CARD_ACCIDENT && type <= CardType.HAZARD_CARD_STOP; } }
		public bool isRemedy { get { return type >= CardType.REMEDY_CARD_REPAIRS && type <= CardType.REMEDY_CARD_ROLL; } }
		public bool isSafety { get { return type >= CardType.SAFETY_CARD_DRIVING_ACE; } }
		public bool isHazardSpeedLimit { get { return type == CardType.HAZARD_CARD_SPEED_LIMIT; } }
		public bool isRemedyEndOfLimit { get { return type == CardType.REMEDY_CARD_END_OF_LIMIT; } }

		public int Distance { get { return isDistance ? distances[(int)type] : 0; } }

		/// <summary>
		/// The remedy that answers this hazard.
		/// </summary>
		public CardType RemedyType { get { return type + 5; } }

		/// <summary>
		/// The safety that protects from this hazard: right of way covers both speed limit and stop.
		/// </summary>
		public CardType SafetyType { get { return (CardType)Math.Min((int)type + 10, (int)CardType.SAFETY_CARD_RIGHT_OF_WAY); } }
	}
}
