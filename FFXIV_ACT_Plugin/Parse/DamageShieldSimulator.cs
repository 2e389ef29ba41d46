/*
 * Estimates how much a damage shield status absorbs when it is applied, then reports that amount
 * as a damage shield entry. The shield type in the status definition chooses the formula. It can
 * be a percentage of the target's max HP, or a potency multiplier scaled by the source's tracked
 * potency and the status-based potency multiplier. It can also be a percentage of the heal that
 * came with the action. The method returns early when shields are disabled in settings, when the
 * status has no shield definition, or when the source or target is null. Otherwise an entry is
 * always reported, and a zero amount also logs an exception message.
 */
using System;
using System.Linq;

using FFXIV_ACT_Plugin.Resource;
using FFXIV_ACT_Plugin.Resource.Definitions;
using FFXIV_ACT_Plugin.Config;

namespace FFXIV_ACT_Plugin.Parse
{
    public class DamageShieldSimulator
    {
        private readonly IStatusList _statusList;
        private readonly IReportCombatData _reportCombatData;
        private readonly ISettingsMediator _settingsMediator;
        /// <summary>
        /// Fills in the entry's CalculatedPotencyMultiplier from the statuses in effect for the
        /// source and target.
        /// </summary>
        private readonly IPotencyStatusApplication _statusApplication;

        public DamageShieldSimulator(IStatusList statusList, IPotencyStatusApplication potencyStatusApplication, IReportCombatData reportCombatData, ISettingsMediator settingsMediator)
        {
            _statusApplication = potencyStatusApplication;
            _statusList = statusList;
            _reportCombatData = reportCombatData;
            _settingsMediator = settingsMediator;
        }

        public void ProcessDamageShield(EnvironmentState state, StatusEffect effect, CombatantState source, CombatantState target)
        {
            if (_settingsMediator.ParseSettings.DisableDamageShield)
                return;

            if (effect.Definition?.DamageShield == null || source == null || target == null)
                return;

            var entry = new DamageShieldEntry
            {
                SourceId = source.Id,
                TargetId = target.Id,
            };

            // For Deployment Tactics, the effect's ActionEffect is replaced by the source's most
            // recent Adloquium or Succor action effect. Later branches then read that action's id,
            // heal and max HP. This changes the effect object passed in.
            if (effect.ActionEffect?.ActionId == ActionId.DeploymentTactics)
            {
                if (source.ActionEffects.Any(x => x.ActionId == ActionId.Adloquium || x.ActionId == ActionId.Succor))
                {
                    effect.ActionEffect = source.ActionEffects.OrderByDescending(x => x.Timestamp).FirstOrDefault(x => x.ActionId == ActionId.Adloquium || x.ActionId == ActionId.Succor);
                }
            }

            if (effect.Definition.DamageShield.Type == DamageShield.DamageShieldType.MaxHpPercentage)
            {
                if (effect.ActionEffect != null || target != null)
                {
                    var percent = effect.Definition.DamageShield.Amount;
                    // Uses the max HP recorded with the action when it is nonzero, and the
                    // target's current max HP otherwise. For example, 100000 HP at 10 percent
                    // gives 10000, and the cast to uint drops any fraction.
                    entry.Amount = (uint)((effect.ActionEffect != null && effect.ActionEffect.TargetMaxHp != 0 ? effect.ActionEffect.TargetMaxHp : target.MaxHp) * percent / 100.0);
                }
            }
            else if (effect.Definition.DamageShield.Type == DamageShield.DamageShieldType.PotencyMultiplier)
            {
                if (source != null && target != null)
                {
                    // Heal potency is preferred. Damage potency is used when heal potency is null
                    // or 0, so a source with neither tracked ends with an amount of 0.
                    var sourcePotency = source.Tracking.HealPotency ?? 0;
                    if (sourcePotency == 0)
                        sourcePotency = source.Tracking.DamagePotency ?? 0;

                    var multiplier = effect.Definition.DamageShield.Amount;
                    // The definition amount is stored as the entry potency before
                    // ApplyStatusEffects runs on the same entry.
                    entry.CalculatedPotency = (uint)multiplier;

                    this._statusApplication.ApplyStatusEffects(effect.Timestamp,
                        source,
                        target,
                        entry,
                        state.ZoneId,
                        effect.ActionEffect?.ActionId ?? 0,
                        state.EchoBuff);

                    // For example, a source potency of 2 times a potency of 500 times a multiplier
                    // of 1.1 gives 1100.
                    entry.Amount = (uint)Math.Round((sourcePotency * entry.CalculatedPotency * entry.CalculatedPotencyMultiplier));
                }
            }
            else if (effect.Definition.DamageShield.Type == DamageShield.DamageShieldType.HealHpPercentage)
            {
                // Only the first heal entry of the action effect is used. Succor and Aspected
                // Benefic use fixed percentages instead of the definition amount, so a heal of
                // 1000 gives shields of 1600 and 2500.
                if (effect.ActionEffect?.Effects?.FirstOrDefault(x => x.EntryType == EffectEntryType.Heal) is HealEffectEntry healEffect)
                {
                    if (effect.ActionEffect.ActionId == ActionId.Succor)
                    {
                        entry.Amount = (uint)((healEffect.Value * 160) / 100);
                    }
                    else if (effect.ActionEffect.ActionId == ActionId.AspectedBenefic)
                    {
                        entry.Amount = (uint)((healEffect.Value * 250) / 100);
                    }
                    else
                    {
                        entry.Amount = (uint)((healEffect.Value * effect.Definition.DamageShield.Amount) / 100.0);
                    }
                }
                else if (effect.ActionEffect?.ActionId == ActionId.HeartOfCorundrum && effect.StatusId == StatusId.BrutalShell)
                {
                    // When the action carries no heal entry, the Brutal Shell shield from Heart of
                    // Corundrum uses the first heal of the action effect attached to the source's
                    // most recent Brutal Shell status.
                    var shellHealEffect = source.StatusEffects.OrderByDescending(x => x.Timestamp).FirstOrDefault(x => x.StatusId == StatusId.BrutalShell)?.ActionEffect?.Effects?.OfType<HealEffectEntry>().FirstOrDefault();
                    if (shellHealEffect != null)
                    {
                        entry.Amount = (uint)((shellHealEffect.Value * effect.Definition.DamageShield.Amount) / 100.0);
                    }
                }
            }

            var effectName = this._statusList.GetStatusNameByID(effect.StatusId);
            entry.ActionName = effectName + " (*)";

            // The entry is reported before the zero check, so a failed estimate still adds a
            // zero-amount entry as well as the message.
            _reportCombatData.AddDamageShieldEntry(state, effect.Timestamp, entry);
            if (entry.Amount == 0)
            {
                // The status id is written in hex with at least two digits and the target id with
                // at least four.
                _settingsMediator.AddExceptionMessage(effect.Timestamp, $"Unable to simulate Damage Shield for" +
                                                                        $" Status Id {effect.StatusId:X2} on Target {target.Id:X4}.");
            }
        }
    }
}
