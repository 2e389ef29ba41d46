/*
 * Raises the potency multiplier of non-typeless damage from Bard sources and records the bonus as
 * text in AppliedStatusEffects. The multiplier rises by 0.1 at level 20 and by another 0.1 at
 * level 40. Its declared entry type list is empty.
 */
using FFXIV_ACT_Plugin.Resource;

namespace FFXIV_ACT_Plugin.Parse.EffectEntryStrategy
{
    public class BardActionPotency : IEffectEntryStrategy
    {
        public System.Type[] EffectEntryTypes => new System.Type[]
        {
        };

        public int Order => 1;

        public void Apply<T>(EnvironmentState state, ActionEffect actionEffect, T entry)
            where T : EffectEntry
        {
            var effect = entry as DamageEffectEntry;

            if (effect == null)
            {
                return;
            }

            // A source not yet in the combatant map leaves the entry unchanged.
            if (!state.Combatants.ContainsKey(actionEffect.SourceId))
            {
                return;
            }

            var source = state.Combatants[actionEffect.SourceId];

            if (source.Job != Job.Brd)
            {
                return;
            }

            if (effect.DamageType == DamageType.Typeless)
            {
                return;
            }

            // The two checks stack: level 30 adds 0.1, level 40 or higher adds 0.2.
            if (source.Level >= 20)
            {
                effect.CalculatedPotencyMultiplier += 0.1;
            }

            if (source.Level >= 40)
            {
                effect.CalculatedPotencyMultiplier += 0.1;
            }

            // The text holds the bonus as a percentage: a level 45 Bard whose multiplier was 1.0
            // ends at 1.2 and gets "ActionDamage (20) ". This assignment replaces any earlier text
            // instead of appending to it.
            effect.AppliedStatusEffects =
                $"ActionDamage ({(effect.CalculatedPotencyMultiplier - 1) * 100:00}) ";
        }
    }
}
