/*
 * Handles a status removal line by parsing the status, source and target ids as hex, then updating
 * the target combatant. If the status definition has a TimeProc, every combatant's deferred events
 * for that status id are processed first. The newest matching status instance is then removed from
 * the target. If one was found, the first simulated damage entry tied to the same status and
 * source is dropped too. An unknown target raises a LookupException.
 */
using System;
using System.Linq;
using System.Globalization;
using FFXIV_ACT_Plugin.Resource;

namespace FFXIV_ACT_Plugin.Parse.ParseStrategy
{
    public class ParseStrategyRemoveStatus : IParseStrategy
    {
        private readonly IDeferredEventProcessor _deferredProcessor;
        private readonly IDefinitionRepository  _definitionRepository;

        public ParseStrategyRemoveStatus(IDeferredEventProcessor deferredProcessor, IDefinitionRepository definitionRepository)
        {
            _deferredProcessor = deferredProcessor;
            _definitionRepository = definitionRepository;
        }

        public void Parse(EnvironmentState state, DateTime timestamp, String[] data)
        {
            if (data.Length < 8)
            {
                throw new LineFormatException("Line too short.") { LineData = data, ExpectedSegmentCount = 8 };
            }

            if (!uint.TryParse(data[2], NumberStyles.AllowHexSpecifier, null, out var statusId))
            {
                throw new LineParseException("Cannot parse Status Id.") { LineData = data };
            }

            if (!uint.TryParse(data[5], NumberStyles.AllowHexSpecifier, null, out var sourceId))
            {
                throw new LineParseException("Cannot parse Source Id.") { LineData = data };
            }

            if (!uint.TryParse(data[7], NumberStyles.AllowHexSpecifier, null, out var targetId))
            {
                throw new LineParseException("Cannot parse TargetId Id.") { LineData = data };
            }

            if (!state.Combatants.ContainsKey(targetId))
            {
                throw new LookupException($"Cannot find Target Id {targetId:X4} in current state.");
            }
            
            // Find the last instance of a status that matches.
            var combatant = state.Combatants[targetId];
            StatusEffect statusEffect = null;
            int statusEffectIndex = -1;
            // Searching backwards finds the newest instance when the same source applied the
            // status more than once; only that one is removed.
            for (int x = combatant.StatusEffects.Count - 1; x >= 0; x--)
            {
                if (combatant.StatusEffects[x].StatusId == statusId && combatant.StatusEffects[x].SourceId == sourceId)
                {
                    statusEffect = combatant.StatusEffects[x];
                    statusEffectIndex = x;
                    break;
                }
            }

            // Check for timeproc
            var timeProc = _definitionRepository.GetStatusEffectById(statusId)?.TimeProc;
            // Deferred events are processed on every combatant, not only the target, and whether
            // or not the target still had the status.
            if (timeProc != null)
            {
                var combatantsWithStatus = state.Combatants.Values.Where(x =>
                    x.DeferredEvents.Any(y => 
                        y.StatusId == statusId));

                foreach (var currentCombatant in combatantsWithStatus)
                {
                    // Iterate over a copy to prevent issues on modifying the collection
                    foreach (var effect in currentCombatant.DeferredEvents
                                                           .Where(x => x.StatusId == statusId)
                                                           .ToList())
                    {
                        _deferredProcessor.ProcessEvent(state, currentCombatant, effect);
                    }
                }
            }
            
            // Remove the old instance of the status.
            if (statusEffectIndex >= 0)
            {
                combatant.StatusEffects.RemoveAt(statusEffectIndex);
            }

            // Remove buff potency tracking if needed
            for (int x = 0; x < combatant.SimulatedDamage.Count; x++)
            {
                if (combatant.SimulatedDamage[x].StatusId == statusId &&
                    combatant.SimulatedDamage[x].SourceId == sourceId)
                {
                    // With no tracked status instance, the simulated entry is kept and the scan
                    // stops.
                    if (statusEffect == null)
                    {
                        break;
                    }

                    // Only the first matching entry is removed; the return ends the scan, so
                    // RemoveAt never shifts the indices still to be checked.
                    combatant.SimulatedDamage.RemoveAt(x);
                    return;
                }
            }
        }
    }
}
