/*
 * Tags damage and heal entries as procs when a reactive status effect on the relevant combatant
 * can explain them. Each class fetches its status id lists from the definition repository on first
 * use, one list per reactive proc type. ProcDamage checks the target's Damage-type statuses for
 * source entries. ProcHeal checks the source's DamageDealt statuses for source entries, and its
 * DamageReceived or HealCast statuses for the rest. A match sets ProcActionName, ProcSourceId and
 * ProcTargetId, which the auto-attack, potency and overheal strategies read. Both classes declare
 * Order 0.
 */
using System;
using System.Linq;
using FFXIV_ACT_Plugin.Resource;

namespace FFXIV_ACT_Plugin.Parse.EffectEntryStrategy
{
    /// <summary>
    /// Attributes damage to procs from the target's status effects.
    /// </summary>
    public class ProcDamage : IEffectEntryStrategy
    {
        private readonly IStatusList _statusList;
        /// <summary>
        /// Status ids of the Damage reactive type; the repository is queried on the first access of
        /// Value and the result is reused after that.
        /// </summary>
        private readonly Lazy<uint[]> _receivedProcs;

        public ProcDamage(IStatusList statusList, IDefinitionRepository definitionRepository)
        {
            _statusList = statusList;
            _receivedProcs = new Lazy<uint[]>(() => definitionRepository.GetStatusIdsByReactiveProcType(Resource.Definitions.ReactiveProc.ReactiveProcType.Damage));
        }

        public System.Type[] EffectEntryTypes => new[]
        {
            typeof(DamageEffectEntry)
        };

        public int Order => 0;

        public void Apply<T>(EnvironmentState state, ActionEffect actionEffect, T entry) where T : EffectEntry
        {
            var damageEntry = entry as DamageEffectEntry;

            if (damageEntry == null)
            {
                return;
            }

            // The target must be known even though only source entries are examined.
            if (!state.Combatants.ContainsKey(actionEffect.TargetId))
            {
                return;
            }

            var target = state.Combatants[actionEffect.TargetId];

            // If this was an effect being applied to our source, check for procs that were applied
            // that match the damage we just dealt to ourselves.
            if (entry.IsSourceEntry)
            {
                // The status list is filtered on every call; procs is null only when the stored
                // target is null.
                var procs = target?.StatusEffects
                    .Where(proc => _receivedProcs.Value.Contains(proc.StatusId))?
                    .ToList();

                if (procs == null)
                {
                    return;
                }

                foreach (var proc in procs)
                {
                    // A status counts while its start time plus its duration plus one second is
                    // later than the action. Applied at 10 s with a 15 s duration, it matches
                    // until 26 s. Each match overwrites the previous one, so the last matching
                    // status in the list wins.
                    if (proc.Timestamp.AddSeconds(proc.Duration + 1) > actionEffect.Timestamp)
                    {
                        damageEntry.ProcActionName = _statusList.GetStatusNameByID(proc.StatusId);
                        damageEntry.ProcSourceId = proc.SourceId;
                        // The proc target is the action's source, the combatant that took this
                        // damage.
                        damageEntry.ProcTargetId = actionEffect.SourceId;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Attributes healing to procs from the source's status effects.
    /// </summary>
    public class ProcHeal : IEffectEntryStrategy
    {
        private readonly IStatusList _statusList;
        /// <summary>
        /// Statuses that heal when their holder deals damage.
        /// </summary>
        private readonly Lazy<uint[]> _damageDealtHealProcs;
        /// <summary>
        /// Statuses that heal when their holder receives damage.
        /// </summary>
        private readonly Lazy<uint[]> _damageReceivedHealProcs;
        /// <summary>
        /// Statuses that heal when their holder casts a heal.
        /// </summary>
        private readonly Lazy<uint[]> _healCastHealProcs;

        public ProcHeal(IStatusList statusList, IDefinitionRepository definitionRepository)
        {
            _statusList = statusList;
            _damageDealtHealProcs = new Lazy<uint[]>(() => definitionRepository.GetStatusIdsByReactiveProcType(Resource.Definitions.ReactiveProc.ReactiveProcType.DamageDealt));
            _damageReceivedHealProcs = new Lazy<uint[]>(() => definitionRepository.GetStatusIdsByReactiveProcType(Resource.Definitions.ReactiveProc.ReactiveProcType.DamageReceived));
            _healCastHealProcs = new Lazy<uint[]>(() => definitionRepository.GetStatusIdsByReactiveProcType(Resource.Definitions.ReactiveProc.ReactiveProcType.HealCast));
        }

        public System.Type[] EffectEntryTypes => new[]
        {
            typeof(HealEffectEntry)
        };

        public int Order => 0;

        public void Apply<T>(EnvironmentState state, ActionEffect actionEffect, T entry) where T : EffectEntry
        {
            var healEntry = entry as HealEffectEntry;

            if (healEntry == null)
            {
                return;
            }

            // Both branches read the source's statuses, so an unknown source ends processing for
            // every heal entry.
            if (!state.Combatants.ContainsKey(actionEffect.SourceId))
            {
                return;
            }

            var source = state.Combatants[actionEffect.SourceId];

            // If this was an effect being applied to our source, check for procs that were applied
            // that match the damage we just dealt.
            if (entry.IsSourceEntry)
            {
                var procs = source?.StatusEffects
                    .Where(proc => _damageDealtHealProcs.Value.Contains(proc.StatusId))?
                    .ToList();

                if (procs == null)
                {
                    return;
                }

                foreach (var proc in procs)
                {
                    if (proc.Timestamp.AddSeconds(proc.Duration + 1) > actionEffect.Timestamp)
                    {
                        healEntry.ProcActionName = _statusList.GetStatusNameByID(proc.StatusId);
                        healEntry.ProcSourceId = proc.SourceId;
                        // Source entries are credited with the action's source as the proc target.
                        healEntry.ProcTargetId = actionEffect.SourceId;
                    }
                }
            }
            else
            {
                // Skip the leading heal entry of healing actions.
                var effects = actionEffect.Effects.OfType<HealEffectEntry>().ToArray();
                // IndexOf gives -1 for an entry not found among the heal entries, and such an
                // entry is always skipped by the check below.
                var effectsIndex = Array.IndexOf(effects, healEntry);
                // For a heal action, index 0 returns and index 1 onward continue. For any other
                // action, only index -1 returns.
                if (effectsIndex < (actionEffect.Definition?.IsHeal == true ? 1 : 0))
                {
                    return;
                }

                // DamageReceived and HealCast statuses are both looked up on the source, not on
                // the target.
                var procs = source?.StatusEffects
                    .Where(status => _damageReceivedHealProcs.Value.Contains(status.StatusId) ||
                                     _healCastHealProcs.Value.Contains(status.StatusId))?
                    .ToList();

                if (procs == null)
                {
                    return;
                }

                foreach (var proc in procs)
                { 
                    if (proc.Timestamp.AddSeconds(proc.Duration + 1) > actionEffect.Timestamp)
                    {
                        healEntry.ProcActionName = _statusList.GetStatusNameByID(proc.StatusId);
                        healEntry.ProcSourceId = proc.SourceId;
                        // Unlike source entries, the proc target here is the action's target.
                        healEntry.ProcTargetId = actionEffect.TargetId;
                    }
                }
            }
        }
    }
}
