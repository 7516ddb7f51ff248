
namespace MilleBornes
{
	/// <summary>
	/// A team's score sheet for the current round. Distance and safety lines run with the play;
	/// the trip bonuses are added when the round ends.
	/// </summary>
	public class TurnScore
	{
		public const int SAFETY_BONUS = 100;
		public const int ALL_SAFETIES_BONUS = 300;
		public const int COUP_FOURRE_BONUS = 300;
		public const int TRIP_COMPLETED_BONUS = 400;
		public const int DELAYED_ACTION_BONUS = 300;
		public const int SAFE_TRIP_BONUS = 300;
		public const int SHUTOUT_BONUS = 500;

		private Table table;
		private int tripCompleted;
		private int delayedAction;
		private int safeTrip;
		private int shutout;

		public TurnScore(Table table)
		{
			this.table = table;
		}

		public int Distance { get { return table.Distance; } }
		public int Safeties { get { return SAFETY_BONUS * table.SafetyCount; } }
		public int AllSafeties { get { return table.SafetyCount == 4 ? ALL_SAFETIES_BONUS : 0; } }
		public int CoupFourre { get { return COUP_FOURRE_BONUS * table.CoupFourres; } }
		public int TripCompleted { get { return tripCompleted; } }
		public int DelayedAction { get { return delayedAction; } }
		public int SafeTrip { get { return safeTrip; } }
		public int Shutout { get { return shutout; } }

		public int Score
		{
			get {
				return Distance + Safeties + AllSafeties + CoupFourre
					+ tripCompleted + delayedAction + safeTrip + shutout;
			}
		}

		/// <summary>
		/// Adds the end-of-round bonuses of a completed trip. delayed: the draw pile had run out.
		/// </summary>
		internal void complete(Table enemy, bool delayed)
		{
			if (table.Distance != Table.TRIP)
				return;
			tripCompleted = TRIP_COMPLETED_BONUS;
			if (delayed)
				delayedAction = DELAYED_ACTION_BONUS;
			if (table.TwoHundreds == 0)
				safeTrip = SAFE_TRIP_BONUS;
			if (enemy.Distance == 0)
				shutout = SHUTOUT_BONUS;
		}
	}
}
