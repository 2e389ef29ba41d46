/*
 * Builds simulated potency and crit figures for damage and heal entries. The two
 * ApplyStatusEffects strategies add the action definition's base potency; for damage, they then
 * apply job and level adjustments. They hand the entry, its source and target, the zone and the
 * echo buff to the potency status application. The two critical-hit strategies let the crit
 * application decide the entry's crit, keep a running crit rate in the source combatant's Tracking
 * object, and copy an estimated rate onto the entry. PaladinClemencyHeal re-tags Clemency's second
 * heal as a proc aimed at the caster. All five declare Order 2.
 */
using System;
using System.Linq;
using FFXIV_ACT_Plugin.Resource;
using FFXIV_ACT_Plugin.Resource.Definitions;

namespace FFXIV_ACT_Plugin.Parse.EffectEntryStrategy
{
    /// <summary>
    /// Simulates damage dealt for an action.
    /// </summary>
    public class ApplyStatusEffectsDamage : IEffectEntryStrategy
    {
        private readonly IPotencyStatusApplication _statusApplication;

        public ApplyStatusEffectsDamage(IPotencyStatusApplication statusApplication)
        {
            _statusApplication = statusApplication;
        }

        public System.Type[] EffectEntryTypes => new[]
        {
            typeof(DamageEffectEntry)
        };

        public int Order => 2;

        public void Apply<T>(EnvironmentState state, ActionEffect actionEffect, T entry)
            where T : EffectEntry
        {
            var effect = entry as DamageEffectEntry;

            if (effect == null)
            {
                return;
            }

            // Entries already attributed to a proc get no simulated potency. The proc strategies,
            // which declare Order 0, are the ones that set this name.
            if (!string.IsNullOrWhiteSpace(effect.ProcActionName))
            {
                return;
            } 

            // The definition picks potency by the target's position in the effect and by whether a
            // combo was recorded (non-zero ComboAmount). A missing definition or a null result
            // leaves the entry unchanged.
            var add = actionEffect.Definition?.GetDamagePotency(actionEffect.TargetIndex, effect.ComboAmount != 0);
            if (add == null)
            {
                return;
            }
            // Adds to, rather than replaces, any potency already on the entry.
            effect.CalculatedPotency += add.Value;

            // Only apply statuses if there is potency
            if (effect.CalculatedPotency == 0)
            {
                return;
            }

            CombatantState source = null;
            CombatantState target = null;

            if (state.Combatants.ContainsKey(actionEffect.SourceId))
            {
                source = state.Combatants[actionEffect.SourceId];
            }

            if (state.Combatants.ContainsKey(actionEffect.TargetId))
            {
                target = state.Combatants[actionEffect.TargetId];
            }

            // Both combatants are needed by the status application. An unknown source or target
            // ends processing here, after the base potency has already been added.
            if (source == null || target == null)
            {
                return;
            }

            // Broil gets +50 at level 72 and above and +20 at levels 64 to 71, on top of the
            // definition's value. Below 64 nothing is added. No job is checked.
            if (actionEffect.ActionId == ActionId.Broil)
            {
                if (source.Level >= 72)
                {
                    effect.CalculatedPotency += 50;
                }
                else if (source.Level >= 64)
                {
                    effect.CalculatedPotency += 20;
                }
            }

            if (source.Job == Job.Sch)
            {
                // Scholar Ruin potency is set outright, discarding the definition value: level 75
                // gives 200, level 82 gives 220, and below 54 the base potency stays.
                if (actionEffect.ActionId == ActionId.RuinScholar)
                {
                    if (source.Level >= 82)
                    {
                        effect.CalculatedPotency = 220;
                    }
                    else if (source.Level >= 72)
                    {
                        effect.CalculatedPotency = 200;
                    }
                    else if (source.Level >= 64)
                    {
                        effect.CalculatedPotency = 180;
                    }
                    else if (source.Level >= 54)
                    {
                        effect.CalculatedPotency = 160;
                    }
                }
            }

            // Outburst below level 76 is fixed at 70 whatever the definition gave. From 76 up, the
            // definition value stands.
            if (actionEffect.ActionId == ActionId.Outburst)
            {
                if (source.Level < 76)
                {
                    effect.CalculatedPotency = 70;
                }
            }

            // Lower potency below level 76.
            if (source.Job == Job.Drg && source.Level < 76)
            {
                // Example: a level 70 Dragoon's True Thrust loses 80 from the definition value.
                // Disembowel is checked in a separate if from the other two actions.
                if (actionEffect.ActionId == ActionId.TrueThrust)
                {
                    effect.CalculatedPotency -= 80;
                }
                else if (actionEffect.ActionId == ActionId.VorpalThrust)
                {
                    effect.CalculatedPotency -= 35;
                }
                if (actionEffect.ActionId == ActionId.Disembowel)
                {
                    effect.CalculatedPotency -= 45;
                }
            }

            // Called last, so the status application sees the potency after every level adjustment
            // above.
            _statusApplication.ApplyStatusEffects(actionEffect.Timestamp, source, target, effect, state.ZoneId,
                actionEffect.ActionId, state.EchoBuff);
        }
    }

    /// <summary>
    /// Simulates healing done for an action.
    /// </summary>
    public class ApplyStatusEffectsHeal : IEffectEntryStrategy
    {
        private readonly IPotencyStatusApplication _statusApplication;

        public ApplyStatusEffectsHeal(IPotencyStatusApplication statusApplication)
        {
            _statusApplication = statusApplication;
        }

        public System.Type[] EffectEntryTypes => new[]
        {
            typeof(HealEffectEntry)
        };

        public int Order => 2;

        public void Apply<T>(EnvironmentState state, ActionEffect actionEffect, T entry)
            where T : EffectEntry
        {
            var effect = entry as HealEffectEntry;

            if (effect == null)
            {
                return;
            }

            // As with damage, entries already tagged as procs skip simulation.
            if (!string.IsNullOrWhiteSpace(effect.ProcActionName))
            {
                return;
            }

            // Heal potency depends only on the target index; there is no combo flag here.
            var add = actionEffect.Definition?.GetHealPotency(actionEffect.TargetIndex);
            if (add == null)
            {
                return;
            }

            effect.CalculatedPotency += add.Value;

            // Only apply statuses if there is potency
            if (effect.CalculatedPotency == 0)
            {
                return;
            }

            CombatantState source = null;
            CombatantState target = null;

            if (state.Combatants.ContainsKey(actionEffect.SourceId))
            {
                source = state.Combatants[actionEffect.SourceId];
            }

            if (state.Combatants.ContainsKey(actionEffect.TargetId))
            {
                target = state.Combatants[actionEffect.TargetId];
            }

            // An unknown source or target ends here with only the base potency added.
            if (source == null || target == null)
            {
                return;
            }

            _statusApplication.ApplyStatusEffects(actionEffect.Timestamp, source, target, effect, state.ZoneId,
                actionEffect.ActionId, state.EchoBuff);
        }
    }

    /// <summary>
    /// Calculates the critical hit rate for damage.
    /// </summary>
    public class CriticalHitDamage : IEffectEntryStrategy
    {
        private readonly CritDhStatusApplication _critDhStatusApplication;

        public CriticalHitDamage(CritDhStatusApplication critDhStatusApplication)
        {
            _critDhStatusApplication = critDhStatusApplication;
        }

        public System.Type[] EffectEntryTypes => new[]
        {
            typeof(DamageEffectEntry)
        };

        public int Order => 2;

        public void Apply<T>(EnvironmentState state, ActionEffect actionEffect, T entry)
            where T : EffectEntry
        {
            var effect = entry as DamageEffectEntry;

            if (effect == null)
            {
                return;
            }

            // Without a known source there is nowhere to keep the running rate, so the entry gets
            // no crit rate at all.
            if (!state.Combatants.ContainsKey(actionEffect.SourceId))
            {
                return;
            }

            var source = state.Combatants[actionEffect.SourceId];
            // The target may stay null and is passed on as it is.
            CombatantState target = null;
            if (state.Combatants.ContainsKey(actionEffect.TargetId))
            {
                target = state.Combatants[actionEffect.TargetId];
            }

            _critDhStatusApplication.CalculateCrit(effect, actionEffect.Timestamp, source, target, actionEffect.ActionId);

            // Only hits with no crit buff amount update the running rate, so buffed crits do not
            // raise the measured baseline.
            if (effect.CritBuffAmount == 0)
            {
                var crit = effect.IsCritical ? 1.0 : 0;
                // This is a running mean. With a rate of 0.2 over 10 swings, a crit gives (0.2 ×
                // 10 + 1) / 11 ≈ 0.273 and a non-crit gives 2 / 11 ≈ 0.182.
                source.Tracking.CriticalDamageRate =
                    (((source.Tracking.CriticalDamageRate * source.Tracking.CriticalDamageRateSwings) + crit) /
                     (source.Tracking.CriticalDamageRateSwings + 1));
                source.Tracking.CriticalDamageRateSwings++;
            }
            
            // Use a default rate until enough swings are recorded.
            if (source.Tracking.CriticalDamageRateSwings > 10)
            {
                // The measured rate is used once more than 10 unbuffed swings have been counted,
                // that is from the 11th onward.
                effect.SourceCritRate = source.Tracking.CriticalDamageRate;
            }
            else
            {
                effect.SourceCritRate = 0.15;
            }

            // Floors the rate at 0.05, so a source with no crits in its tracked swings still
            // reports 5%.
            if (effect.SourceCritRate < 0.05)
            {
                effect.SourceCritRate = 0.05;
            }
        }
    }

    /// <summary>
    /// Does the same as CriticalHitDamage, but for heal entries. It updates the same
    /// CriticalDamageRate and swing count on the source, so heals and damage feed one shared
    /// running rate.
    /// </summary>
    public class CriticalHitHeal : IEffectEntryStrategy
    {
        private readonly CritDhStatusApplication _critDhStatusApplication;

        public CriticalHitHeal(CritDhStatusApplication critDhStatusApplication)
        {
            _critDhStatusApplication = critDhStatusApplication;
        }

        public System.Type[] EffectEntryTypes => new[]
        {
            typeof (HealEffectEntry)
        };

        public int Order => 2;

        public void Apply<T>(EnvironmentState state, ActionEffect actionEffect, T entry)
            where T : EffectEntry
        {
            var effect = entry as HealEffectEntry;

            if (effect == null)
            {
                return;
            }

            if (!state.Combatants.ContainsKey(actionEffect.SourceId))
            {
                return;
            }

            var source = state.Combatants[actionEffect.SourceId];
            CombatantState target = null;
            if (state.Combatants.ContainsKey(actionEffect.TargetId))
            {
                target = state.Combatants[actionEffect.TargetId];
            }

            _critDhStatusApplication.CalculateCrit(effect, actionEffect.Timestamp, source, target, actionEffect.ActionId);

            if (effect.CritBuffAmount == 0)
            {
                var crit = effect.IsCritical ? 1.0 : 0;
                source.Tracking.CriticalDamageRate =
                    (((source.Tracking.CriticalDamageRate * source.Tracking.CriticalDamageRateSwings) + crit) /
                     (source.Tracking.CriticalDamageRateSwings + 1));
                source.Tracking.CriticalDamageRateSwings++;
            }

            if (source.Tracking.CriticalDamageRateSwings > 10)
            {
                effect.SourceCritRate = source.Tracking.CriticalDamageRate;
            }
            else
            {
                effect.SourceCritRate = 0.15;
            }

            if (effect.SourceCritRate < 0.05)
            {
                effect.SourceCritRate = 0.05;
            }
        }
    }

    /// <summary>
    /// Attributes the second heal of Clemency to its caster as a proc.
    /// </summary>
    public class PaladinClemencyHeal : IEffectEntryStrategy
    {
        public System.Type[] EffectEntryTypes => new[]
        {
            typeof(HealEffectEntry)
        };

        public int Order => 2;

        public void Apply<T>(
            EnvironmentState state, 
            ActionEffect actionEffect, 
            T entry) where T : EffectEntry
        {
            // Stays null for non-heal entries; the action id check below is made first.
            var healEntry = entry as HealEffectEntry;

            if (actionEffect.ActionId != ActionId.Clemency)
            {
                return;
            }

            // Position is counted among heal entries only, so index 1 is the second heal even if
            // other entry types come between.
            var effectList = actionEffect.Effects.OfType<HealEffectEntry>().ToArray();
            if (Array.IndexOf(effectList, healEntry) != 1)
            {
                return;
            }
            
            // The second heal goes to the caster
            healEntry.ProcActionName = healEntry.ActionName;
            // Pointing the proc target at the caster makes OverHeals measure overheal against the
            // caster's HP instead of the target's.
            healEntry.ProcSourceId   = actionEffect.SourceId;
            healEntry.ProcTargetId   = actionEffect.SourceId;
        }
    }
}
