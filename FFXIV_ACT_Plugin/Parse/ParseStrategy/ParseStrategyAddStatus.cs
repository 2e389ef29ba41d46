/*
 * Handles a status-add log line: it parses the status, duration, source, target and param fields,
 * finds the action that most likely applied the status, and records or refreshes a StatusEffect on
 * the target. The stored status is then reported, passed to the damage shield and DoT simulators,
 * and used to replay any queued HoT/DoT ticks for that status id. The target must already be in
 * state.Combatants, while a missing source is allowed and carried as null. Action matching
 * searches the combatants' ActionEffects history and picks the newest entry, and a few status ids
 * are matched through related override ids instead of their own.
 */
using System.Linq;

namespace FFXIV_ACT_Plugin.Parse.ParseStrategy
{
    public class ParseStrategyAddStatus : IParseStrategy
    {
        private readonly FFXIV_ACT_Plugin.Resource.IStatusList _statusList;
        private readonly IReportCombatData _reportCombatData;
        private readonly FFXIV_ACT_Plugin.Resource.IDefinitionRepository _definitionRepo;
        private readonly DamageShieldSimulator _damageShieldSimulator;
        private readonly IDoTSimulator _dotSimulator;
        private readonly FFXIV_ACT_Plugin.Config.ISettingsMediator _settingsMediator;

        public ParseStrategyAddStatus(FFXIV_ACT_Plugin.Resource.IStatusList statusList, IReportCombatData reportCombatData, FFXIV_ACT_Plugin.Config.ISettingsMediator settingsMediator, DamageShieldSimulator damageShieldSimulator, FFXIV_ACT_Plugin.Resource.IDefinitionRepository definitionRepo, IDoTSimulator dotSimulator)
        {
            _statusList = statusList;
            _reportCombatData = reportCombatData;
            _damageShieldSimulator = damageShieldSimulator;
            _definitionRepo = definitionRepo;
            _dotSimulator = dotSimulator;
            _settingsMediator = settingsMediator;
        }

        /// <summary>
        /// Field layout: data[2] status id, data[5] source id, data[7] target id and data[9] param
        /// are hex, so "1F4" in data[2] gives status 500. data[4] is a decimal duration read with
        /// the invariant culture, so "15.00" is 15 whatever the system locale.
        /// </summary>
        public void Parse(EnvironmentState state, System.DateTime timestamp, string[] data)
        {
            // Ten segments are the minimum because data[9] is the highest index read, so a shorter
            // line fails before any field is parsed.
            if (data.Length < 10)
            {
                throw new LineFormatException("Line too short.") { LineData = data, ExpectedSegmentCount = 10 };
            }

            if (!uint.TryParse(data[2], System.Globalization.NumberStyles.AllowHexSpecifier, null, out uint statusId))
            {
                throw new LineParseException("Cannot parse Status Id.") { LineData = data };
            }

            if (!double.TryParse(data[4], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double duration))
            {
                throw new LineParseException("Cannot parse Duration.") { LineData = data };
            }

            if (!uint.TryParse(data[5], System.Globalization.NumberStyles.AllowHexSpecifier, null, out uint sourceId))
            {
                throw new LineParseException("Cannot parse Source Id.") { LineData = data };
            }

            if (!uint.TryParse(data[7], System.Globalization.NumberStyles.AllowHexSpecifier, null, out uint targetId))
            {
                throw new LineParseException("Cannot parse TargetId Id.") { LineData = data };
            }

            // The param is a ushort, so a hex value above FFFF fails TryParse and raises the same
            // parse exception as bad text.
            if (!ushort.TryParse(data[9], System.Globalization.NumberStyles.AllowHexSpecifier, null, out ushort statusParam))
            {
                throw new LineParseException("Cannot parse Status Param.") { LineData = data };
            }

            // Unlike the source, the target has to be known, because the status is stored on its
            // StatusEffects list.
            if (!state.Combatants.ContainsKey(targetId))
            {
                throw new LookupException(string.Format("Cannot find target id {0:X4}", targetId));
            }
            var target = state.Combatants[targetId];
            // A source that is not loaded becomes null. The status is still recorded with the raw
            // sourceId, and only action matching and the damage shield call see the null.
            CombatantState source = state.Combatants.TryGetValue(sourceId, out CombatantState foundSource) ? foundSource : null;
            var statusName = _statusList.GetStatusNameByID(statusId);
            // The action lookup runs before AddOrUpdateStatus so that the new or refreshed status
            // can take its effect bytes from that action.
            var actionEffect = GetActionEffect(state, source, target, statusId, targetId);
            var status = AddOrUpdateStatus(timestamp, target, sourceId, statusId, duration, statusParam, actionEffect);

            // The reported values come from the stored status, not the raw line, so when a
            // TimeProc status is refreshed the earlier Param1 is reported.
            _reportCombatData.AddStatusEffect(state, timestamp, statusName, sourceId, targetId, status.Duration, status.Param1, status.EffectByte0, status.EffectByte1, status.EffectByte2);
            _damageShieldSimulator.ProcessDamageShield(state, status, source, target);
            _dotSimulator.CreateSimulatedDamageState(state, status, target);
            // Queued ticks are replayed last, after the status exists on the target and
            // CreateSimulatedDamageState has run for it.
            ProcessDeferredEvents(state, timestamp, status, sourceId, targetId);
        }

        /// <summary>
        /// Returns the newest ActionEffect that applied this status, or null. An
        /// ApplyStatusEffectTarget entry counts when the action's TargetId is the status target. An
        /// ApplyStatusEffectSource entry counts when the action's SourceId is that id, meaning the
        /// caster put the status on itself.
        /// </summary>
        private ActionEffect GetActionEffect(EnvironmentState state, CombatantState source, CombatantState target, uint statusId, uint targetId)
        {
            ActionEffect foundActionEffect = null;

            // For this status the match is made against the source's own id when the source is
            // known.
            if (statusId == FFXIV_ACT_Plugin.Resource.StatusId.StandardFinishPartner && source != null)
            {
                targetId = source.Id;
            }

            uint[] overrideStatusId = GetOverrideStatusIds(statusId);

            // Statuses with override ids are searched across every combatant, matching the related
            // status that the action actually applied, rather than only the source's actions; a
            // related status on the caster must come from this status's source.
            if (overrideStatusId != null)
            {
                // This search spans all combatants, so the source may be null here. Then
                // source?.Id is null and only ApplyStatusEffectTarget entries can match.
                foundActionEffect = state.Combatants
                    .SelectMany(x => x.Value.ActionEffects)
                    .Where(x => x.Effects.Any(y => overrideStatusId.Contains((uint)y.Value)
                        && ((y.EntryType == EffectEntryType.ApplyStatusEffectSource && x.SourceId == source?.Id)
                        || (y.EntryType == EffectEntryType.ApplyStatusEffectTarget && x.TargetId == targetId))))
                    .OrderByDescending(x => x.Timestamp)
                    .FirstOrDefault();

                return foundActionEffect;
            }

            // Without a known source this yields null, and only the parent fallback below can find
            // an action.
            foundActionEffect = source?.ActionEffects
                .Where(x => x.Effects.Any(y => y.Value == statusId
                    && ((y.EntryType == EffectEntryType.ApplyStatusEffectSource && x.SourceId == targetId)
                    || (y.EntryType == EffectEntryType.ApplyStatusEffectTarget && x.TargetId == targetId))))
                .OrderByDescending(x => x.Timestamp)
                .FirstOrDefault();

            // Fallback for targets with a non-zero ParentId: the combatant with that id is looked
            // up, and its newest action that put this status on itself as target is used.
            if (foundActionEffect == null && target.ParentId != 0)
            {
                // FirstOrDefault over the dictionary returns a default pair when no key matches.
                // Its Value is null, so the next query is skipped through the null-conditional.
                var possibleSourceOfCharm = state.Combatants.FirstOrDefault(x => x.Key == target.ParentId).Value;

                foundActionEffect = possibleSourceOfCharm?.ActionEffects
                    .Where(x => x.TargetId == target.ParentId
                        && x.Effects.Any(y => y.Value == statusId && y.EntryType == EffectEntryType.ApplyStatusEffectTarget))
                    .OrderByDescending(x => x.Timestamp)
                    .FirstOrDefault();
            }

            return foundActionEffect;
        }

        /// <summary>
        /// Maps a status id to the related ids that the applying action carries, or returns null
        /// for any status without a mapping. The same map drives both the action search and the
        /// effect-entry lookup in AddOrUpdateStatus.
        /// </summary>
        private uint[] GetOverrideStatusIds(uint statusId)
        {
            uint[] overrideStatusId = null;
            if (statusId == FFXIV_ACT_Plugin.Resource.StatusId.SacredSoilGround)
            {
                overrideStatusId = new[] { FFXIV_ACT_Plugin.Resource.StatusId.SacredSoilSelf, FFXIV_ACT_Plugin.Resource.StatusId.SacredSoilSelfNoRegen };
            }
            else if (statusId == FFXIV_ACT_Plugin.Resource.StatusId.CrestOfTimeReturned)
            {
                overrideStatusId = new[] { FFXIV_ACT_Plugin.Resource.StatusId.CrestOfTimeBorrowed };
            }
            else if (statusId == FFXIV_ACT_Plugin.Resource.StatusId.WheelOfFortune)
            {
                overrideStatusId = new[] { FFXIV_ACT_Plugin.Resource.StatusId.CollectiveUnconsciousSelf };
            }
            else if (statusId == FFXIV_ACT_Plugin.Resource.StatusId.Improvisation)
            {
                overrideStatusId = new[] { FFXIV_ACT_Plugin.Resource.StatusId.ImprovisationSelf };
            }
            else if (statusId == FFXIV_ACT_Plugin.Resource.StatusId.UndyingFlame)
            {
                overrideStatusId = new[] { FFXIV_ACT_Plugin.Resource.StatusId.Rekindle };
            }
            else if (statusId == FFXIV_ACT_Plugin.Resource.StatusId.StandardFinishPartner)
            {
                overrideStatusId = new[] { FFXIV_ACT_Plugin.Resource.StatusId.StandardFinish };
            }

            return overrideStatusId;
        }

        /// <summary>
        /// Statuses on a target are keyed by source and status id together. The same status from
        /// two sources is therefore kept twice, while a repeat from one source refreshes the
        /// existing entry.
        /// </summary>
        private StatusEffect AddOrUpdateStatus(System.DateTime timestamp, CombatantState target, uint sourceId, uint statusId, double duration, ushort statusParam, ActionEffect actionEffect)
        {
            if (target == null)
            {
                return null;
            }

            StatusEffect status = target.StatusEffects.FirstOrDefault(x => x.SourceId == sourceId && x.StatusId == statusId);
            if (status == null)
            {
                // Definition is looked up only when the entry is created and is kept across
                // refreshes.
                status = new StatusEffect()
                {
                    SourceId = sourceId,
                    Duration = duration,
                    Param1 = statusParam,
                    StatusId = statusId,
                    Timestamp = timestamp,
                    Definition = _definitionRepo.GetStatusEffectById(statusId),
                    ActionEffect = actionEffect,
                };
                target.StatusEffects.Add(status);
            }
            else
            {
                status.Duration = duration;
                status.Timestamp = timestamp;

                // For statuses with a TimeProc definition, the first param is kept on refresh and
                // the new statusParam is ignored; other statuses take the new value.
                if (status.Definition?.TimeProc == null)
                {
                    status.Param1 = statusParam;
                }

                // A refresh with no matching action keeps the action found earlier, so effect
                // bytes from the original application survive.
                status.ActionEffect = actionEffect ?? status.ActionEffect;
            }

            if (status.ActionEffect != null)
            {
                // Any override id that matched the action picks the effect entry. For example, the
                // ground status takes its bytes from the self status or from the no-regen one.
                uint[] overrideStatusId = GetOverrideStatusIds(statusId) ?? new uint[] { statusId };
                // Only status-apply entries are considered, and the first one whose value is in
                // the id list wins.
                var eventEntry = status.ActionEffect.Effects.Where(y => y.EntryType == EffectEntryType.ApplyStatusEffectSource || y.EntryType == EffectEntryType.ApplyStatusEffectTarget).FirstOrDefault(y => overrideStatusId.Contains((uint)y.Value));
                // If no entry matches, effect bytes set by an earlier application stay unchanged.
                if (eventEntry != null)
                {
                    status.EffectByte0 = eventEntry.Param2;
                    status.EffectByte1 = eventEntry.Param1;
                    status.EffectByte2 = eventEntry.Param0;
                }
            }

            // A definition whose potency needs an amount byte but still has no EffectByte0 at this
            // point is only logged as an exception message. The status is still returned and used.
            if (status.Definition?.PotencyEffects?.Any(x => x.AmountByte.HasValue) == true && !status.EffectByte0.HasValue)
            {
                _settingsMediator.AddExceptionMessage(timestamp, string.Format("Status {0:X2} {1} added to target {2:X4} but cannot find ActionEffect.", statusId, status.Definition.Name, target.Id));
            }

            return status;
        }

        /// <summary>
        /// Only statuses whose TimeProc type is HOT or DOT replay ticks. Every combatant's queue is
        /// scanned and events match on status id alone, so adding status X to one target also
        /// replays ticks for X queued on other targets or from other sources.
        /// </summary>
        private void ProcessDeferredEvents(EnvironmentState state, System.DateTime timestamp, StatusEffect status, uint sourceId, uint targetId)
        {
            if (status.Definition?.TimeProc?.Type == FFXIV_ACT_Plugin.Resource.Definitions.TimeProc.TickType.HOT || status.Definition?.TimeProc?.Type == FFXIV_ACT_Plugin.Resource.Definitions.TimeProc.TickType.DOT)
            {
                foreach (var combatant in state.Combatants.Values.Where(x => x.DeferredEvents.Any()))
                {
                    // Walking the list from the end lets RemoveAt delete entries without skipping
                    // the one that shifts into the removed slot. Replay therefore runs
                    // newest-queued first.
                    for (int i = combatant.DeferredEvents.Count - 1; i >= 0; i--)
                    {
                        var defEvent = combatant.DeferredEvents[i];
                        if (defEvent.StatusId == status.StatusId)
                        {
                            _dotSimulator.ProcessTick(state, defEvent.Timestamp, defEvent.Type == DeferredEvent.EventType.HoT, defEvent.TargetId, defEvent.StatusId, defEvent.Amount, defEvent.TargetCurrentHp, defEvent.TargetMaxHp, defEvent.SourceId);
                            combatant.DeferredEvents.RemoveAt(i);
                        }
                    }
                }
            }
        }
    }
}
