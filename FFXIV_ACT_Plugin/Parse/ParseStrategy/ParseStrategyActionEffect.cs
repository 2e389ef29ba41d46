/*
 * Turns one split action line into an ActionEffect: it reads ids, HP values and up to eight packed
 * effect slots. Each slot becomes a damage, heal, resource or plain entry. The mediator's
 * strategies then run on each typed entry before anything is reported. After that, the effect is
 * attached to known source and target combatants and reported to the combat data sink. A Pneuma
 * action finally triggers a DoT simulator tick.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using FFXIV_ACT_Plugin.Parse.EffectEntryStrategy;
using FFXIV_ACT_Plugin.Resource;
using FFXIV_ACT_Plugin.Resource.Definitions;

namespace FFXIV_ACT_Plugin.Parse.ParseStrategy
{
    public class ParseStrategyActionEffect : IParseStrategy
	{
		/// <summary>
		/// This is the index of the first effect field; the slots occupy fields 8 through 23 in
		/// pairs.
		/// </summary>
		private const byte ACT_Offset = 8;

		private readonly IReportCombatData _reportCombatData;
		private readonly IEffectEntryStrategyMediator _mediator;
		private readonly IDefinitionRepository _definitionRepo;
		private readonly IActionList _actionList;
		private readonly IDoTSimulator _dotSimulator;

		public ParseStrategyActionEffect( IReportCombatData reportCombatData, IEffectEntryStrategyMediator mediator, IDoTSimulator dotSimulator, IDefinitionRepository definitionRepo, IActionList actionList)
		{
			_reportCombatData = reportCombatData;
			_actionList = actionList;
			_mediator = mediator;
			_definitionRepo = definitionRepo;
			_dotSimulator = dotSimulator;
		}

		public void Parse( EnvironmentState state, DateTime timestamp, string[] data )
        {
			// Field 45 is the highest index read, so 46 segments are required.
			if ( data.Length < 46 )
				throw new LineFormatException( "Line too short." ) {
					LineData = data,
					ExpectedSegmentCount = 46
				};

			// Ids and the sequence number are hex, and a bad value aborts the whole line.
			if( !uint.TryParse( data[ 2 ], NumberStyles.AllowHexSpecifier, null, out var sourceId ) )
			{
				throw new LineParseException( "Cannot parse Source Id." ) {
					LineData = data
				};
			}

			if( !uint.TryParse( data[ 4 ], NumberStyles.AllowHexSpecifier, null, out var actionId ) )
			{
				throw new LineParseException( "Cannot parse Action Id." ) {
					LineData = data
				};
			}

			if( !uint.TryParse( data[ 6 ], NumberStyles.AllowHexSpecifier, null, out var targetId ) )
			{
				throw new LineParseException( "Cannot parse Target Id." ) {
					LineData = data
				};
			}

			if ( !uint.TryParse( data[ 44 ], NumberStyles.AllowHexSpecifier, null, out var sequenceId ) )
			{
				throw new LineParseException( "Cannot parse Sequence Id." ) {
					LineData = data
				};
			}

			// HP fields are decimal, and a failed parse leaves 0 without raising an error.
			uint.TryParse( data[ 24 ], out var targetCurrentHp );

			uint.TryParse( data[ 25 ], out var targetMaxHp );

			uint.TryParse( data[ 34 ], out var sourceCurrentHp );

			uint.TryParse( data[ 35 ], out var sourceMaxHp );

			if ( !int.TryParse( data[ 45 ], out var targetIndex ) )
			{
				throw new LineParseException( "Cannot parse index." ) {
					LineData = data
				};
			}

			var entries = new List<EffectEntry>();

			// The loop runs i = 8, 10, …, 22, which gives eight slots. Each slot joins two fields
			// into 16 hex chars, and its index is (i - 8) / 2; for example, fields 12 and 13
			// become slot 2.
			for( byte i = ACT_Offset; i < ACT_Offset + (4 * 2 * 2); i += 2 )
			{
				// Padding each half to 8 chars keeps the fixed substring offsets in
				// ParseEffectEntry aligned when a field has leading zeros dropped.
				var entry = ParseEffectEntry( data[ i ].PadLeft( 8, '0' ) + data[ i + 1 ].PadLeft( 8, '0' ), (byte)((i - ACT_Offset) / 2) );
				if ( entry != null )
					entries.Add( entry );
			}

			var ae = new ActionEffect
			{
				Timestamp = timestamp,
				SequenceId = sequenceId,
				SourceId = sourceId,
				TargetId = targetId,
				ActionId = actionId,
				TargetIndex = targetIndex,
				Effects = entries.ToArray(),
				SourceCurrentHp = sourceCurrentHp,
				SourceMaxHp = sourceMaxHp,
				TargetCurrentHp = targetCurrentHp,
				TargetMaxHp = targetMaxHp,
				Definition = _definitionRepo.GetActionById( actionId ),
			};

			// Strategies must run before ReportActionEffect so the reported entries already carry
			// their computed names, proc ids and potency data.
			foreach ( var ee in ae.Effects )
            {
				if( ee is DamageEffectEntry dmgEntry )
					_mediator.ApplyStrategies( state, ae, dmgEntry );
				else if( ee is HealEffectEntry healEntry )
					_mediator.ApplyStrategies( state, ae, healEntry );
				else if( ee is ResourceEffectEntry resourceEntry)
					_mediator.ApplyStrategies( state, ae, resourceEntry );
			}

			// Update the combatants
			if( state.Combatants.ContainsKey( sourceId ) )
				state.Combatants[ sourceId ].ActionEffects.Add( ae );

			// When the source and target ids are equal, the same ActionEffect is added to that
			// combatant's list a second time.
			if( state.Combatants.ContainsKey( targetId ) )
				state.Combatants[ targetId ].ActionEffects.Add( ae );

			ReportActionEffect( timestamp, ae.SourceId, ae.TargetId, ae, state );

			// The tick runs after reporting, so the action's own entries are recorded first.
			if( ae.ActionId == ActionId.Pneuma )
				_dotSimulator.ProcessPneumaTick( state, timestamp, ae.ActionId, ae.SourceId );
		}

		private EffectEntry ParseEffectEntry( string entryText, byte index )
        {
            // For the 16 chars "11223344AAAABBCC", the type is 0x44 (chars 6–7). Below, Param0 is
            // 0x33, Param1 0x22, Param2 0x11, Value 0xAAAA, Flags2 0xBB and Flags1 0xCC.
            var eet = Convert.ToByte(entryText.Substring(6, 2), 16);
			// Undefined types are traced and skipped, while Nothing is skipped silently; neither
			// takes a slot in Effects, though EffectIndex keeps the original slot number.
			if ( !Enum.IsDefined( typeof( EffectEntryType ), eet ) )
			{
				Trace.WriteLine( $"ParseEffectEntry: Unknown Effect EntryType for [{entryText}].", "FFXIV_ACT_Plugin" );
				return null;
			}

			if ( eet == (byte)EffectEntryType.Nothing )
				return null;

			EffectEntry ee;
			// All four types become DamageEffectEntry; SpecialDamage and IsBlocked/IsParried tell
			// them apart later.
			if( eet == (byte)EffectEntryType.Damage
				|| eet == (byte)EffectEntryType.BlockedDamage
				|| eet == (byte)EffectEntryType.ParriedDamage
				|| eet == (byte)EffectEntryType.Miss)
            {
				ee = new DamageEffectEntry();
            }
			else if ( eet == (byte)EffectEntryType.Heal )
			{
				ee = new HealEffectEntry();
			}
			else if ( eet == (byte)EffectEntryType.EnmityAmountDown )
			{
				// EnmityAmountDown and ThreatPosition both yield a Threat entry with Increase
				// false, so their Amount is negative.
				ee = new ResourceEffectEntry{ ResourceType = ResourceType.Threat};
			}
			else if ( eet == (byte)EffectEntryType.EnmityAmountUp )
			{
				ee = new ResourceEffectEntry { ResourceType = ResourceType.Threat, Increase = true };
			}
			else if ( eet == (byte)EffectEntryType.ThreatPosition )
			{
				ee = new ResourceEffectEntry { ResourceType = ResourceType.Threat };
			}
			else if ( eet == (byte)EffectEntryType.TpGain )
			{
				ee = new ResourceEffectEntry { ResourceType = ResourceType.Power, Increase = true };
			}
			else if ( eet == (byte)EffectEntryType.TpLoss )
			{
				ee = new ResourceEffectEntry { ResourceType = ResourceType.Power };
			}
			else
            {
				// Other defined types get a plain EffectEntry, which the mediator loop and
				// reporting loop pass over.
				ee = new EffectEntry();
            }

			ee.EntryType = (EffectEntryType)eet;
			ee.Param0 = Convert.ToByte( entryText.Substring( 4, 2 ), 16 );
			ee.Param1 = Convert.ToByte( entryText.Substring( 2, 2 ), 16 );
			ee.Param2 = Convert.ToByte( entryText.Substring( 0, 2 ), 16 );
			ee.Flags1 = Convert.ToByte( entryText.Substring( 14, 2 ), 16 );
			ee.Flags2 = Convert.ToByte( entryText.Substring( 12, 2 ), 16 );
			ee.Value = Convert.ToUInt16( entryText.Substring( 8, 4 ), 16 );
			ee.EffectIndex = index;
			return ee;
		}

		/// <summary>
		/// A nonzero proc id overrides the source or target. Otherwise the target is the action's
		/// source for entries flagged IsSourceEntry and the action's target for the rest. Resource
		/// entries ignore proc ids.
		/// </summary>
		private void ReportActionEffect( DateTime timestamp, uint sourceId, uint targetId, ActionEffect effect, EnvironmentState state )
		{
			// Add them to the encounter
			foreach( var entry in effect.Effects )
			{
				if( entry is DamageEffectEntry dmgEntry )
				{
					_reportCombatData.AddDamageEntry( state, timestamp,
						dmgEntry.ProcSourceId > 0 ? dmgEntry.ProcSourceId : effect.SourceId,
						dmgEntry.ProcTargetId > 0 ? dmgEntry.ProcTargetId :
							entry.IsSourceEntry ? effect.SourceId : effect.TargetId,
						dmgEntry );
				}
				else if( entry is HealEffectEntry healEntry )
				{
					_reportCombatData.AddHealEntry( state, timestamp,
						healEntry.ProcSourceId > 0 ? healEntry.ProcSourceId : effect.SourceId,
						healEntry.ProcTargetId > 0 ? healEntry.ProcTargetId :
							entry.IsSourceEntry ? effect.SourceId : effect.TargetId,
						healEntry );
				}
				else if( entry is ResourceEffectEntry resourceEntry )
				{
					_reportCombatData.AddResourceEntry( state, timestamp, sourceId, resourceEntry.IsSourceEntry ? sourceId : targetId, resourceEntry );
				}
			}

			// Report the action itself only when none of its effects was reported above
			if( !effect.Effects.Any( x => (x is DamageEffectEntry) || (x is HealEffectEntry) || (x is ResourceEffectEntry)
				               || (x.EntryType == EffectEntryType.ApplyStatusEffectSource) || (x.EntryType == EffectEntryType.ApplyStatusEffectTarget) ) )
			{
				// This is reached when Effects is empty or holds only plain entries other than
				// status applications.
				var actionName = _actionList.GetActionNameByID( effect.ActionId );
				_reportCombatData.AddActionEntry( state, timestamp, effect.SourceId, effect.TargetId, actionName );
			}
		}
	}
}
