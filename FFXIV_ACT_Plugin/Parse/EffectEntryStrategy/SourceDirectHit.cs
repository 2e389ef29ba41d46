/*
 * Sets the source's direct-hit rate on a damage entry and keeps a running estimate of that rate
 * for each combatant. CalculateDirectHit fills DirectHitBuffs and related fields first. Then, for
 * entries whose buffs are under 1, the observed outcome (1.25 on a direct hit, else 0) minus the
 * buff share is folded into a running mean held in the source's Tracking.
 */
using System;

namespace FFXIV_ACT_Plugin.Parse.EffectEntryStrategy
{
    public class SourceDirectHit : IEffectEntryStrategy
    {
        private readonly CritDhStatusApplication _critDhStatusApplication;

        public Type[] EffectEntryTypes => new[] { typeof(DamageEffectEntry) };

        public int Order => 2;

        public SourceDirectHit(CritDhStatusApplication critDhStatusApplication)
        {
            _critDhStatusApplication = critDhStatusApplication;
        }

        public void Apply<T>(EnvironmentState state, ActionEffect actionEffect, T entry) where T : EffectEntry
        {
            DamageEffectEntry damageEntry = entry as DamageEffectEntry;

            if (damageEntry == null)
            {
                return;
            }

            if (!state.Combatants.ContainsKey(actionEffect.SourceId))
            {
                return;
            }

            CombatantState sourceState = state.Combatants[actionEffect.SourceId];

            _critDhStatusApplication.CalculateDirectHit(damageEntry, actionEffect.Timestamp, sourceState, actionEffect.ActionId);

            // don't track skewed direct hit rate, that doesn't exactly count towards the player's dh rate
            if (damageEntry.DirectHitBuffs < 1)
            {
                double uncleansedErrorValue = (damageEntry.IsDh ? 1.25 : 0.00) - damageEntry.DirectHitBuffs;

                // Incremental mean: a rate of 0.2 over 4 swings plus a value of 1.25 gives (0.8 +
                // 1.25) / 5 = 0.41, and the swing count becomes 5.
                sourceState.Tracking.DirectHitRate = (sourceState.Tracking.DirectHitRate * sourceState.Tracking.DirectHitRateSwings + uncleansedErrorValue) / (sourceState.Tracking.DirectHitRateSwings + 1);
                sourceState.Tracking.DirectHitRateSwings++;
            }
            
            // The running estimate is used only after more than 10 tracked swings; until then the
            // rate is the source's Level divided by 200, so level 90 gives 0.45.
            if (sourceState.Tracking.DirectHitRateSwings > 10)
            {
                // The buffed share is added back to the base rate only when it is below 1.
                damageEntry.SourceDirectHitRate = sourceState.Tracking.DirectHitRate + (damageEntry.DirectHitBuffs >= 1 ? 0.00 : damageEntry.DirectHitBuffs);
            }
            else
            {
                damageEntry.SourceDirectHitRate = sourceState.Level / 200.0;
            }

            // A floor of 0.05, which also catches a running mean that has gone negative.
            if (damageEntry.SourceDirectHitRate < 0.05)
            {
                damageEntry.SourceDirectHitRate = 0.05;
            }
        }
    }
}
