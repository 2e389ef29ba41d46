using System;
using System.Collections.Generic;
using FFXIV_ACT_Plugin.Resource.Definitions;

namespace FFXIV_ACT_Plugin.Parse
{
    public class EnvironmentState
	{
		/// <summary>
		/// Passing erase=true wipes all state; passing false runs Clean with DateTime.MaxValue,
		/// which always passes the interval check since MaxValue minus any recorded clean time
		/// exceeds 5000 ms. The clean time is then set back, so the next line cleans again.
		/// </summary>
		public void Reset( bool erase )
		{
			if( erase )
			{
				Combatants.Clear();
				PlayerId = 0;
				ZoneId = 0;
				EchoBuff = 0;
				LastLineTimestamp = DateTime.MinValue;
			}
			else
			{
				Clean( DateTime.MaxValue );
				_lastCleanTime = DateTime.MinValue;
			}
		}

		public void Clean( DateTime timestamp )
		{
			// Runs at most once per 5000 ms of log time, measured from the timestamps passed in
			// rather than wall-clock time.
			if( (timestamp - _lastCleanTime).TotalMilliseconds < CLEAN_INTERVAL )
				return;

			_lastCleanTime = timestamp;


			// Ids are collected first because removing from the dictionary while enumerating its
			// keys would throw.
			var combIdsForRemove = new List<uint>();

			foreach( var id in Combatants.Keys )
			{
				if( Combatants[ id ].RemovedTimestamp != DateTime.MinValue && (timestamp - Combatants[ id ].RemovedTimestamp).TotalMilliseconds > REMOVE_COMBATANT_INTERVAL )
				{
					combIdsForRemove.Add( id );
				}
			}

			foreach( var id in combIdsForRemove )
			{
				Combatants.Remove( id );
			}

			foreach( var cs in Combatants.Values )
			{
				// Runs only on combatants that survived removal, after this state's combatant list
				// has been pruned.
				cs.Clean( this, timestamp );
			}
		}

		public uint PlayerId { get; set; }

		public uint ZoneId { get; set; }

		public byte PartyCount { get; set; }

		public List<uint> PartyMembers { get; set; }

		public byte EchoBuff { get; set; }

		public DateTime LastLineTimestamp { get; set; } = DateTime.MinValue;

		private readonly int CLEAN_INTERVAL = 5000;

		private readonly int REMOVE_COMBATANT_INTERVAL = 60000;
		private DateTime _lastCleanTime = DateTime.MinValue;

		public Dictionary<uint, CombatantState> Combatants { get; } = new Dictionary<uint, CombatantState>();
	}
}
