/*
 * Creates or updates the CombatantState for an add-combatant line. It validates every field and
 * resets the stored state when identity fields change.
 */
using System;
using System.Globalization;
using FFXIV_ACT_Plugin.Resource;

namespace FFXIV_ACT_Plugin.Parse.ParseStrategy
{
    public class ParseStrategyAddCombatant : IParseStrategy
	{
		private readonly IServiceProvider _serviceProvider;
		private readonly IWorldList _worldList;

		public ParseStrategyAddCombatant(IServiceProvider serviceProvider, IWorldList worldList)
		{
			_serviceProvider = serviceProvider;
			_worldList = worldList;
		}

		public void Parse( EnvironmentState state, DateTime timestamp, string[] data )
		{
			// Fields up to 12 are read, so fewer than 13 segments is a format error.
			if( data.Length < 13 )
				throw new LineFormatException( "Line too short." ) {
					LineData = data,
					ExpectedSegmentCount = 13
				};

			// Ids 0 and 0xE0000000 return before any state is created.
			if( !uint.TryParse( data[ 2 ], NumberStyles.AllowHexSpecifier, null, out var combId ) )
			{
				throw new LineParseException( "Cannot parse Combatant Id." ) {
					LineData = data
				};
			}

			if( combId == 0x0 || combId == 0xE0000000 )
			{
				return;
			}

			CombatantState cs;
			if( state.Combatants.ContainsKey( combId ) )
				cs = state.Combatants[ combId ];
			else
			{
				// The new state is registered before the remaining fields are validated, so a
				// later parse failure leaves an entry holding only its Id.
				cs = (CombatantState)_serviceProvider.GetService( typeof( CombatantState ) );
				cs.Id = combId;
				state.Combatants.Add( combId, cs );
			}

			if( !byte.TryParse( data[ 4 ], NumberStyles.AllowHexSpecifier, null, out var job ) )
			{
				throw new LineParseException( "Cannot parse Job as a byte." ) {
					LineData = data
				};
			}

			// A byte that parses but is not a defined Job value is rejected.
			if( !Enum.IsDefined( typeof( Job ), job ) )
			{
				throw new LineParseException( $"Job [{job}] is not a valid Job enumeration." ) {
					LineData = data
				};
			}

			if ( !byte.TryParse( data[ 5 ], NumberStyles.AllowHexSpecifier, null, out var level ) )
			{
				throw new LineParseException( "Cannot parse Level." ) {
					LineData = data
				};
			}

			if( !uint.TryParse( data[ 6 ], NumberStyles.AllowHexSpecifier, null, out var parentId ) )
			{
				throw new LineParseException( "Cannot parse Parent Id." ) {
					LineData = data
				};
			}

			if( !uint.TryParse( data[ 7 ], NumberStyles.AllowHexSpecifier, null, out var worldId ) )
			{
				throw new LineParseException( "Cannot parse World Id." ) {
					LineData = data
				};
			}

			// The NPC name id and max HP are decimal, unlike the hex fields above.
			if( !uint.TryParse( data[ 9 ], out var npcNameId ) )
			{
				throw new LineParseException( "Cannot parse Npc Name Id." ) {
					LineData = data
				};
			}

			if( !uint.TryParse( data[ 12 ], out var maxHp ) )
			{
				throw new LineParseException( "Cannot parse Parent Id." ) {
					LineData = data
				};
			}

			// The non-short-circuit | evaluates every comparison. A change in job, level, parent
			// id or name wipes the accumulated state before the new values are written.
			if( ( job != (byte)cs.Job ) | ( level != cs.Level ) | ( parentId != cs.ParentId ) | ( data[ 3 ] != cs.Name) )
			{
				cs.Reset();
			}

			// Clearing this keeps EnvironmentState.Clean from deleting the combatant; Clean drops
			// any whose removal time is set and over 60 s old.
			cs.RemovedTimestamp = DateTime.MinValue;
			cs.Name = data[ 3 ];
			cs.BNpcNameId = npcNameId;
			cs.Job = (Job)job;
			cs.Level = level;
			cs.ParentId = parentId;
			cs.MaxHp = maxHp;
			// The world name is stored after lookup, not the raw world id.
			cs.WorldName = _worldList.GetWorldNameById(worldId);
		}
	}
}
