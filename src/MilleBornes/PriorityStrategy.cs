using System;

using CardType = MilleBornes.Card.CardType;
using CardDecision = MilleBornes.Player.CardDecision;

namespace MilleBornes
{
	/// <summary>
	/// Normal: a remedy or a safety that frees its own team, then an attack, then the longest
	/// distance; else drops the least useful card, keeping the safeties for a coup fourre.
	/// </summary>
	public class PriorityStrategy : Strategy
	{
		public override string Name { get { return "Priority"; } }

		public override CardDecision Decide(Player p, out int slot)
		{
			int best = -1, bestRank = 0;
			int drop = -1, dropValue = int.MaxValue;
			for (int i = 0; i < Player.HAND_SIZE; i++) {
				Card c = p.Hand[i];
				if (c == null)
					continue;
				int rank = Rank(p, c, p.AvailableDecision(c));
				if (rank > bestRank) {
					best = i;
					bestRank = rank;
				}
				int value = Value(p, c);
				if (!c.isSafety && value < dropValue) {
					drop = i;
					dropValue = value;
				}
			}
			if (best >= 0) {
				slot = best;
				return p.AvailableDecision(p.Hand[slot]);
			}
			if (drop >= 0) {
				slot = drop;
				return CardDecision.CARD_DECISION_DROP;
			}
			// Only safeties are left: play one.
			slot = Array.FindIndex(p.Hand, delegate(Card c) { return c != null; });
			return CardDecision.CARD_DECISION_SAFETY;
		}

		private int Rank(Player p, Card c, CardDecision decision)
		{
			switch (decision) {
			case CardDecision.CARD_DECISION_REMEDY:
				return 1000;
			case CardDecision.CARD_DECISION_SAFETY:
				return frees(p.Table, c) ? 1000 : 0;
			case CardDecision.CARD_DECISION_ATTACK:
				return 500;
			case CardDecision.CARD_DECISION_DISTANCE:
				return c.Distance;
			default:
				return 0;
			}
		}

		private static bool frees(Table t, Card safety)
		{
			return (t.BattleCard != null && t.BattleCard.isHazard && !t.isInvalidBattleCard && t.BattleCard.SafetyType == safety.Type)
				|| (t.SpeedLimitCard != null && t.SpeedLimitCard.isHazardSpeedLimit && !t.isInvalidSpeedLimitCard && safety.Type == CardType.SAFETY_CARD_RIGHT_OF_WAY);
		}

		/// <summary>
		/// How much a card is worth keeping: nothing when it can no longer be played this round,
		/// else shorter distances first, then remedies, then hazards.
		/// </summary>
		private int Value(Player p, Card c)
		{
			if (c.isDistance) {
				bool dead = p.Table.Distance + c.Distance > Table.TRIP
					|| (c.Type == CardType.DISTANCE_CARD_200 && p.Table.TwoHundreds >= 2);
				return dead ? 0 : c.Distance;
			} else if (c.isRemedy) {
				return p.Table.hasSafety(new Card(c.Type - 5).SafetyType) ? 0 : 300;
			}
			return p.EnemyTable.hasSafety(c.SafetyType) ? 0 : 400;
		}
	}
}
