/*
 * Adds bonus potency to a Fester hit for each of the source's own Bio-family and Miasma-family
 * statuses active on the target at the hit's timestamp. It runs at Order 1, so the direct-hit and
 * potency-multiplier strategies that follow see the raised CalculatedPotency.
 */
using FFXIV_ACT_Plugin.Resource;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FFXIV_ACT_Plugin.Parse.EffectEntryStrategy
{
    public class SmnFesterPotency : IEffectEntryStrategy
    {
        public Type[] EffectEntryTypes => new[] { typeof(DamageEffectEntry) };

        public int Order => 1;

        public void Apply<T>(EnvironmentState state, ActionEffect actionEffect, T entry) where T : EffectEntry
        {
            DamageEffectEntry effectEntry = entry as DamageEffectEntry;

            if (effectEntry == null)
            {
                return;
            }

            if (actionEffect.ActionId != ActionId.Fester)
            {
                return;
            }

            if (!state.Combatants.ContainsKey(actionEffect.TargetId))
            {
                return;
            }

            // A status counts if it began at or before the hit and either has Duration 0, which is
            // treated as open-ended, or ends at or after the hit; statuses applied by other
            // sources are ignored.
            List<StatusEffect> matchStatuses = state.Combatants[actionEffect.TargetId].StatusEffects.Where(x => x.Timestamp <= actionEffect.Timestamp && (x.Duration == 0 || x.Timestamp.AddSeconds(x.Duration) >= actionEffect.Timestamp) && x.SourceId == actionEffect.SourceId && new uint[] { StatusId.Bio, StatusId.Miasma, StatusId.Bio2, StatusId.Miasma3, StatusId.Bio3 }.Contains(x.StatusId)).ToList();
            bool bio = matchStatuses.Any(x => x.StatusId == StatusId.Bio || x.StatusId == StatusId.Bio2 || x.StatusId == StatusId.Bio3);
            bool miasma = matchStatuses.Any(x => x.StatusId == StatusId.Miasma || x.StatusId == StatusId.Miasma3);

            // Each family adds 100 at most once, so the total bonus is 0, 100 or 200 however many
            // matching statuses exist; each bonus also appends a comma-terminated note to
            // AppliedStatusEffects.
            uint bonusAmt = 100;

            if (bio)
            {
                effectEntry.CalculatedPotency += bonusAmt;
                effectEntry.AppliedStatusEffects += $"fester(bio +{bonusAmt}),";
            }

            if (miasma)
            {
                effectEntry.CalculatedPotency += bonusAmt;
                effectEntry.AppliedStatusEffects += $"fester(miasma +{bonusAmt}),";
            }
        }
    }
}
