/*
 * Records each damage or heal entry's AppliedPotencyMultiplier into a ring buffer in its source's
 * Tracking, skipping entries tagged as procs. Both classes run at Order 4, after the Order 3
 * strategies that compute that value. The index is advanced before each write, so it always points
 * at the newest slot.
 */
using System;

namespace FFXIV_ACT_Plugin.Parse.EffectEntryStrategy
{
    public class SourcePotencyDamage : IEffectEntryStrategy
    {
        public Type[] EffectEntryTypes => new[] { typeof(DamageEffectEntry) };

        public int Order => 4;

        public void Apply<T>(EnvironmentState state, ActionEffect actionEffect, T entry) where T : EffectEntry
        {
            DamageEffectEntry damageEntry = entry as DamageEffectEntry;

            if (damageEntry == null)
            {
                return;
            }

            // Entries already tagged with a proc action name stay out of the history; whether
            // UnknownDamage, also Order 4, has tagged the entry by now depends on the order in
            // which the mediator found them.
            if (!string.IsNullOrWhiteSpace(damageEntry.ProcActionName))
            {
                return;
            }

            if (!state.Combatants.ContainsKey(actionEffect.SourceId))
            {
                return;
            }

            CombatantState sourceState = state.Combatants[actionEffect.SourceId];

            // Wraps to 0 once the index has reached the last slot; with length 10, index 9 steps
            // to 0, so slot 0 is written after slot 9 and the oldest value is overwritten.
            if (sourceState.Tracking.DamagePotencyHistoryIndex >= (sourceState.Tracking.DamagePotencyHistory.Length - 1))
            {
                sourceState.Tracking.DamagePotencyHistoryIndex = 0;
            }
            else
            {
                sourceState.Tracking.DamagePotencyHistoryIndex++;
            }

            sourceState.Tracking.DamagePotencyHistory[sourceState.Tracking.DamagePotencyHistoryIndex] = damageEntry.AppliedPotencyMultiplier;
        }
    }

    public class SourcePotencyHeal : IEffectEntryStrategy
    {
        public Type[] EffectEntryTypes => new[] { typeof(HealEffectEntry) };

        public int Order => 4;

        public void Apply<T>(EnvironmentState state, ActionEffect actionEffect, T entry) where T : EffectEntry
        {
            HealEffectEntry healEntry = entry as HealEffectEntry;

            if (healEntry == null)
            {
                return;
            }

            if (!string.IsNullOrWhiteSpace(healEntry.ProcActionName))
            {
                return;
            }

            if (!state.Combatants.ContainsKey(actionEffect.SourceId))
            {
                return;
            }

            CombatantState sourceState = state.Combatants[actionEffect.SourceId];

            // Same ring-buffer stepping as the damage history, using the separate heal index and
            // array.
            if (sourceState.Tracking.HealPotencyHistoryIndex >= (sourceState.Tracking.HealPotencyHistory.Length - 1))
            {
                sourceState.Tracking.HealPotencyHistoryIndex = 0;
            }
            else
            {
                sourceState.Tracking.HealPotencyHistoryIndex++;
            }

            sourceState.Tracking.HealPotencyHistory[sourceState.Tracking.HealPotencyHistoryIndex] = healEntry.AppliedPotencyMultiplier;
        }
    }
}
