/*
 * Computes overheal for a heal entry as the part of the amount beyond the receiver's missing HP.
 * It uses the source's HP when the entry is a proc aimed back at the source, and the target's HP
 * otherwise.
 */
using FFXIV_ACT_Plugin.Resource;
using FFXIV_ACT_Plugin.Resource.Definitions;

namespace FFXIV_ACT_Plugin.Parse.EffectEntryStrategy
{
    public class OverHeals : IEffectEntryStrategy
    {
        public System.Type[] EffectEntryTypes => new[]
        {
            typeof(HealEffectEntry)
        };

        public int Order => 1;

        public void Apply<T>(EnvironmentState state, ActionEffect actionEffect, T entry)
            where T : EffectEntry
        {
            var heal = entry as HealEffectEntry;

            // Missing HP is clamped to zero when current HP exceeds max HP.
            var missingHealth = actionEffect.TargetCurrentHp > actionEffect.TargetMaxHp ? 0 : actionEffect.TargetMaxHp - actionEffect.TargetCurrentHp;
            
            // A proc aimed at any combatant other than the source still uses the target's HP.
            if (heal.ProcTargetId > 0)
            {
                if (heal.ProcTargetId == actionEffect.SourceId)
                {
                    missingHealth = actionEffect.SourceCurrentHp > actionEffect.SourceMaxHp ? 0 : actionEffect.SourceMaxHp - actionEffect.SourceCurrentHp;
                }
            }

            // Example: max 1000 and current 700 give missing 300, so a heal of 500 has overheal
            // 200, and a heal of 250 has 0.
            heal.OverHealAmount = heal.Amount < missingHealth ? 0 : heal.Amount - missingHealth;
        }
    }
}
