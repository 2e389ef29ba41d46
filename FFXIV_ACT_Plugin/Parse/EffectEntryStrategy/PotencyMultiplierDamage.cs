/*
 * Works back from a damage or heal amount to the potency multiplier actually applied, by dividing
 * out parry, direct hit, crit, the expected potency and the expected multiplier. Both classes run
 * at Order 3, after the Order 1 and 2 damage strategies have adjusted potency and direct-hit data,
 * and before the Order 4 strategies that copy AppliedPotencyMultiplier into history.
 */
using System;

namespace FFXIV_ACT_Plugin.Parse.EffectEntryStrategy
{
    public class PotencyMultiplierDamage : IEffectEntryStrategy
    {
        public Type[] EffectEntryTypes => new[] { typeof(DamageEffectEntry) };

        public int Order => 3;

        public void Apply<T>(EnvironmentState state, ActionEffect actionEffect, T entry) where T : EffectEntry
        {
            DamageEffectEntry damageEntry = entry as DamageEffectEntry;

            if (damageEntry == null)
            {
                return;
            }

            // Reset first so that an entry with no potency or no expected multiplier reports 0
            // rather than a value left over from earlier, and so the divisions below never divide
            // by zero.
            damageEntry.AppliedPotencyMultiplier = 0.00;

            if (damageEntry.CalculatedPotency == 0.00)
            {
                return;
            }

            if (damageEntry.CalculatedPotencyMultiplier == 0.00)
            {
                return;
            }

            damageEntry.AppliedPotencyMultiplier += damageEntry.Amount;

            if (damageEntry.IsParried)
            {
                damageEntry.AppliedPotencyMultiplier /= (1 + (damageEntry.ComboAmount / 100));
            }
            if (damageEntry.IsDh)
            {
                damageEntry.AppliedPotencyMultiplier /= 1.25;
            }
            if (damageEntry.IsCritical)
            {
                // The crit factor is 1.35 plus the source's crit rate; a rate of 0.1 divides by
                // 1.45.
                double critBuff = 1.35 + damageEntry.SourceCritRate;

                damageEntry.AppliedPotencyMultiplier /= critBuff;
            }

            // Example: Amount 2900, a direct hit, no crit, CalculatedPotency 200 and
            // CalculatedPotencyMultiplier 1.0 give 2900 / 1.25 = 2320, then / 200 = 11.6, then /
            // 1.0 = 11.6.
            damageEntry.AppliedPotencyMultiplier /= damageEntry.CalculatedPotency;

            damageEntry.AppliedPotencyMultiplier /= damageEntry.CalculatedPotencyMultiplier;
        }
    }

    public class PotencyMultiplierHeal : IEffectEntryStrategy
    {
        public Type[] EffectEntryTypes => new[] { typeof(HealEffectEntry) };

        public int Order => 3;

        public void Apply<T>(EnvironmentState state, ActionEffect actionEffect, T entry) where T : EffectEntry
        {
            HealEffectEntry healEntry = entry as HealEffectEntry;

            if (healEntry == null)
            {
                return;
            }

            healEntry.AppliedPotencyMultiplier = 0.00;

            if (healEntry.CalculatedPotency == 0.00)
            {
                return;
            }

            if (healEntry.CalculatedPotencyMultiplier == 0.00)
            {
                return;
            }

            // Heals have no parry or direct-hit step; only crit is divided out before the potency
            // divisions.
            healEntry.AppliedPotencyMultiplier += healEntry.Amount;

            if (healEntry.IsCritical)
            {
                double critBuff = 1.35 + healEntry.SourceCritRate;

                healEntry.AppliedPotencyMultiplier /= critBuff;
            }

            healEntry.AppliedPotencyMultiplier /= healEntry.CalculatedPotency;

            healEntry.AppliedPotencyMultiplier /= healEntry.CalculatedPotencyMultiplier;
        }
    }
}
