using System;

namespace MilleBornes
{
	/// <summary>
	/// How a computer player chooses its card. The names of a game's strategies, joined with
	/// dots, key its win statistics.
	/// </summary>
	public abstract class Strategy
	{
		public abstract string Name { get; }

		/// <summary>
		/// Chooses a slot holding a card and what to do with it; a card that cannot be played
		/// can only be dropped.
		/// </summary>
		public abstract Player.CardDecision Decide(Player p, out int slot);
	}
}
