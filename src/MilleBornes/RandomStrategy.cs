/*
 * Easy computer strategy that collects the hand's occupied slots, and among them those for which
 * the player reports a decision other than none. It then picks among the playable slots uniformly
 * with the shared Random, or drops a random held card if none is playable.
 */
using System;
using System.Collections.Generic;

using CardDecision = MilleBornes.Player.CardDecision;

namespace MilleBornes
{
	/// <summary>
	/// Easy: plays a random playable card, else drops a random one.
	/// </summary>
	public class RandomStrategy : Strategy
	{
		private Random random;

		public RandomStrategy(Random random)
		{
			this.random = random;
		}

		public override string Name { get { return "Random"; } }

		public override CardDecision Decide(Player p, out int slot)
		{
			List<int> held = new List<int>();
			List<int> playable = new List<int>();
			for (int i = 0; i < Player.HAND_SIZE; i++) {
				if (p.Hand[i] != null) {
					held.Add(i);
					if (p.AvailableDecision(p.Hand[i]) != CardDecision.CARD_DECISION_NONE)
						playable.Add(i);
				}
			}
			if (playable.Count > 0) {
				slot = playable[random.Next(playable.Count)];
				// The decision is asked again for the chosen slot, so it matches the test that put
				// the slot in playable.
				return p.AvailableDecision(p.Hand[slot]);
			}
			slot = held[random.Next(held.Count)];
			return CardDecision.CARD_DECISION_DROP;
		}
	}
}
