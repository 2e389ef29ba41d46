/*
 * Adjusts a damage or heal entry's potency from the status effects active on its source and target
 * at the entry's time. Source effects are applied first, then target effects, each routed to the
 * heal or damage path by entry.IsHeal. Each matching potency rule adds to
 * CalculatedPotencyMultiplier or CalculatedPotency and appends a note to AppliedStatusEffects.
 * Some one-use buffs are stamped with AppliedTimestamp when they apply, so entries at later
 * timestamps skip them. A final check can zero the damage potency when certain statuses are
 * present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FFXIV_ACT_Plugin.Config;
using FFXIV_ACT_Plugin.Resource;
using FFXIV_ACT_Plugin.Resource.Definitions;

namespace FFXIV_ACT_Plugin.Parse
{
    public class PotencyStatusApplication : IPotencyStatusApplication
    {
        private readonly IActionList _actionList;
        private readonly ISettingsMediator _settingsMediator;
        /// <summary>
        /// When any of these is on the source and its damage potency history index is past 10,
        /// IgnoreSomeStatusesExceptAtStart zeroes the entry's potency. The heal path also lets
        /// these statuses through for any action category.
        /// </summary>
        private readonly uint[] _excludeEffects = new[] { StatusId.Medicated, StatusId.Weakness, StatusId.BrinkOfDeath };

        public PotencyStatusApplication(IActionList actionList, ISettingsMediator settingsMediator)
        {
            _actionList = actionList;
            _settingsMediator = settingsMediator;
        }

        public void ApplyStatusEffects(DateTime timestamp, CombatantState sourceState, CombatantState targetState, IEffectAppliable entry, uint zoneId, uint actionId, byte echoPercent)
        {
            // Filter status effects who havn't expired yet (could be stale or will expire before we have a chance to update)
            var sourceEffects = sourceState.StatusEffects.Where(x => x.Timestamp <= timestamp && (x.Duration == 0 || x.Timestamp.AddSeconds(x.Duration + 1) >= timestamp)).ToList(); // Some extra leeway for a log collision
            // Effects whose definition is null or lists no potency effects are skipped.
            foreach (var statusEffect in sourceEffects.Where(x => x.Definition?.PotencyEffects.Any() == true))
            {
                if (entry.IsHeal)
                {
                    ApplyStatusEffectToHealEntry(statusEffect, entry, zoneId, true, actionId, echoPercent);
                }
                else
                {
                    ApplyStatusEffectToDamageEntry(statusEffect, entry, zoneId, true, timestamp, actionId, echoPercent);
                }
            }

            var targetEffects = targetState.StatusEffects.Where(x => x.Timestamp <= timestamp && (x.Duration == 0 || x.Timestamp.AddSeconds(x.Duration) >= timestamp)).ToList();
            foreach (var statusEffect in targetEffects.Where(x => x.Definition?.PotencyEffects.Any() == true))
            {
                if (entry.IsHeal)
                {
                    ApplyStatusEffectToHealEntry(statusEffect, entry, zoneId, false, actionId, echoPercent);
                }
                else if (statusEffect.StatusId != StatusId.DeathsDesign && statusEffect.StatusId != StatusId.TrickAttack || statusEffect.SourceId == sourceState.Id)
                {
                    ApplyStatusEffectToDamageEntry(statusEffect, entry, zoneId, false, timestamp, actionId, echoPercent);
                }
            }

            // Runs last so it can override the potency built up above.
            IgnoreSomeStatusesExceptAtStart(sourceState, sourceEffects, entry);
        }

        // Medicated/Weakness/BrinkOfDeath can give huge bonuses to damage/healing which can cause problems for BlueMage's convert our skill into a damage/healing type.
        // They couldn't do this as the first action out of combat or you heal to full or <1hp, so we'll say those conditions must be met, otherwise set them to 0
        // Setting to zero should pass without going through unknown processing which sets YellowPotency on UnknownActionBehavior
        private void IgnoreSomeStatusesExceptAtStart(CombatantState sourceState, List<StatusEffect> sourceEffects, IEffectAppliable entry)
        {
            // Only damage entries are affected, and only CalculatedPotency is zeroed; the
            // multiplier from other effects stays.
            if (entry is DamageEffectEntry && sourceEffects.Any(x => _excludeEffects.Contains(x.StatusId)) && sourceState.Tracking.DamagePotencyHistoryIndex > 10)
            {
                entry.CalculatedPotency = 0;
            }
        }
        private void ApplyStatusEffectToDamageEntry(StatusEffect effect, IEffectAppliable entry, uint zoneId, bool isSource, DateTime timestamp, uint actionId, byte echoPercent)
        {
            // OffGuard counts only from the source's own effects; on the target it is ignored.
            if (effect.StatusId == StatusId.OffGuard && !isSource)
            {
                return;
            }

            // Some statuses are applied before previous effect is executed.
            // E.g. Directional Disregard; buff is applied, the ability used and then the next ability and the debuffs are added in.
            if (effect.AppliedTimestamp != DateTime.MinValue && effect.AppliedTimestamp < timestamp)
            {
                // An effect stamped by an earlier entry counts as used up: entries at the same
                // timestamp still get it, later ones don't.
                return;
            }

            var actionCategory = _actionList.GetActionCategory(actionId);
            // A rule matches when its type is a damage kind and each limit is unset or matches. An
            // empty action list means any action, and a Physical limit also matches Slashing,
            // Piercing and Blunt entries.
            foreach (var potency in effect.Definition.PotencyEffects.Where(x =>
                (x.Type == Potency.EffectType.Damage || x.Type == Potency.EffectType.DamageOnly || x.Type == Potency.EffectType.DamageOverTime || x.Type == Potency.EffectType.IncreaseDamage)
                && (!x.LimitToActionIds.Any() || x.LimitToActionIds.Contains(actionId))
                && (x.LimitToZoneId == null || x.LimitToZoneId == zoneId)
                && (x.LimitToActionCategory == ActionCategory.All || x.LimitToActionCategory == actionCategory)
                && (x.LimitToDamageType == DamageType.All || x.LimitToDamageType == entry.DamageType || x.LimitToDamageType == DamageType.Physical && (entry.DamageType == DamageType.Slashing || entry.DamageType == DamageType.Piercing || entry.DamageType == DamageType.Blunt))))
            {
                if (potency.Type == Potency.EffectType.Damage)
                {
                    // Flat potency is added only to entries that aren't SimulatedDamageState;
                    // Tingling is then stamped so it serves a single timestamp.
                    if (!(entry is SimulatedDamageState simulated))
                    {
                        entry.CalculatedPotency += potency.Amount;
                        entry.AppliedStatusEffects += $"{effect.Definition.Name}(+{potency.Amount}) ";
                        if (effect.StatusId == StatusId.Tingling)
                        {
                            effect.AppliedTimestamp = timestamp;
                        }
                    }
                }
                else if (potency.Type == Potency.EffectType.IncreaseDamage && isSource)
                {
                    // IncreaseDamage scales the accumulated CalculatedPotency itself, while
                    // DamageOnly and DamageOverTime add to the separate multiplier.
                    var amount = potency.Amount;
                    entry.CalculatedPotency *= 1 + (amount / 100);
                    entry.AppliedStatusEffects += $"{effect.Definition.Name}(P {amount}%) ";
                }
                else if (potency.Type == Potency.EffectType.DamageOnly && isSource)
                {
                    // Echo uses the passed echoPercent. Otherwise AmountByte picks effect byte 0,
                    // 1 or, for any other value, 2, read as sbyte so 0xF6 gives -10, a reduction.
                    // Without AmountByte the fixed Amount is used. Stacked rules multiply by
                    // Param1, so 3 stacks of 5 give 15 and add 0.15 to the multiplier.
                    double amount = effect.StatusId == StatusId.Echo ? echoPercent :
                        potency.AmountByte != null ? (sbyte)(potency.AmountByte == 0 ? effect.EffectByte0.GetValueOrDefault() : potency.AmountByte == 1 ? effect.EffectByte1.GetValueOrDefault() : effect.EffectByte2.GetValueOrDefault()) * (potency.IsStacked ? effect.Param1 : 1) : potency.Amount * (potency.IsStacked ? effect.Param1 : 1);
                    entry.CalculatedPotencyMultiplier += amount / 100;
                    entry.AppliedStatusEffects += $"{effect.Definition.Name}({amount}%) ";
                    // These buffs are stamped so the AppliedTimestamp check treats them as
                    // consumed for later entries.
                    if(effect.StatusId == StatusId.Kaiten || effect.StatusId == StatusId.Boost || effect.StatusId == StatusId.Kassatsu || effect.StatusId == StatusId.LogosBoost || effect.StatusId == StatusId.Harmonized) {
                        effect.AppliedTimestamp = timestamp;
                    }
                }
                else if (potency.Type == Potency.EffectType.DamageOverTime && !isSource)
                {
                    // Same lookup as above but for target effects and without the sbyte cast, so
                    // the chosen byte counts as 0 to 255.
                    double amount = potency.AmountByte != null ? (potency.IsStacked ? effect.Param1 : 1) * (potency.AmountByte == 0 ? effect.EffectByte0.GetValueOrDefault() : potency.AmountByte == 1 ? effect.EffectByte1.GetValueOrDefault() : effect.EffectByte2.GetValueOrDefault()) : potency.Amount * (potency.IsStacked ? effect.Param1 : 1);
                    entry.CalculatedPotencyMultiplier += amount / 100;
                    entry.AppliedStatusEffects += $"{effect.Definition.Name}({amount}%) ";
                }
            }

            // A negative total is logged and replaced by 1, which discards every earlier
            // contribution to the multiplier, not just this effect's.
            if (entry.CalculatedPotencyMultiplier < 0)
            {
                _settingsMediator.AddExceptionMessage(timestamp, $"Invalid potency multiplier {entry.CalculatedPotencyMultiplier:F2} for status {effect.StatusId:X2}.");
                entry.CalculatedPotencyMultiplier = 1;
            }
        }

        private void ApplyStatusEffectToHealEntry(StatusEffect effect, IEffectAppliable entry, uint zoneId, bool isSource, uint actionId, byte echoPercent)
        {
            var actionCategory = _actionList.GetActionCategory(actionId);
            // Heal rules apply only to Healing or Pet actions, except for the three statuses in
            // _excludeEffects, which pass for any action.
            if (actionCategory != ActionCategory.Healing && actionCategory != ActionCategory.Pet && effect.StatusId != StatusId.Medicated && effect.StatusId != StatusId.Weakness && effect.StatusId != StatusId.BrinkOfDeath)
            {
                return;
            }

            // Unlike the damage path, this filter has no action-ID limit, and a Physical limit
            // matches only entries typed exactly Physical.
            foreach (var potency in effect.Definition?.PotencyEffects.Where(x => (x.Type == Potency.EffectType.DamageHealOnly || x.Type == Potency.EffectType.Heal) && (x.LimitToActionCategory == ActionCategory.All || x.LimitToActionCategory == actionCategory) && (x.LimitToZoneId == null || x.LimitToZoneId == zoneId) && (x.LimitToDamageType == DamageType.All || x.LimitToDamageType == entry.DamageType)))
            {
                // Source effects contribute DamageHealOnly rules and target effects contribute
                // Heal rules; both add amount/100 to the multiplier, so 10 gives +0.10.
                if (potency.Type == Potency.EffectType.DamageHealOnly && isSource)
                {
                    double amount = 0;
                    if (effect.StatusId == StatusId.Echo)
                    {
                        amount = echoPercent;
                    }
                    else
                    {
                        amount = potency.Amount * (potency.IsStacked ? effect.Param1 : 1);
                    }

                    entry.CalculatedPotencyMultiplier += amount / 100;
                    entry.AppliedStatusEffects += $"{effect.Definition.Name}({amount}%),";
                }
                else if (potency.Type == Potency.EffectType.Heal && !isSource)
                {
                    double amount = potency.Amount * (potency.IsStacked ? effect.Param1 : 1);
                    entry.CalculatedPotencyMultiplier += amount / 100;
                    entry.AppliedStatusEffects += $"{effect.Definition.Name}({amount}%),";
                }
            }
        }
    }
}
