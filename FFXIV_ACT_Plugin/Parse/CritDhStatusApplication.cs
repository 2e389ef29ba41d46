/*
 * Estimates the chance that a hit is a critical hit or a direct hit. Each method adds the
 * percentage points from matching buffs to a running bonus on the damage state and appends each
 * buff's name to a readable list there. The tracked base rate of the source is then added to that
 * bonus and the result is capped at 1. The base rate counts only after more than 10 swings; before
 * that, crit returns 0 and direct hit returns 0.05. The source must not be null, while the target
 * may be null.
 */
using FFXIV_ACT_Plugin.Resource;
using FFXIV_ACT_Plugin.Resource.Definitions;
using System;
using System.Linq;

namespace FFXIV_ACT_Plugin.Parse
{
    public class CritDhStatusApplication
    {
        /// <summary>
        /// Turns status ids into the display names written to the applied-buff lists.
        /// </summary>
        private readonly IStatusList _statusList;

        public CritDhStatusApplication(IStatusList statusList)
        {
            _statusList = statusList;
        }

        /// <summary>
        /// Returns a value from 0 to 1. Buff amounts are added with += to whatever CritBuffAmount
        /// and AppliedCritStatusList already hold.
        /// </summary>
        public double CalculateCrit(IEffectAppliable damageState, DateTime timestamp, CombatantState sourceState, CombatantState targetState, uint? actionId)
        {
            // This is the pessimistic window to pick up buffs
            foreach (var status in sourceState.StatusEffects.Where(x => x.Definition?.Multipliers != null && x.Definition.Multipliers.Any(y => y.Type == Multiplier.MultiplierType.Crit && (!y.LimitToActionIds.Any() || y.LimitToActionIds.Contains(actionId.GetValueOrDefault())))
                                                                        && x.Timestamp.AddSeconds(x.Duration) >= timestamp.AddSeconds(1)).ToList())
            {
                // The filter above keeps statuses with a crit multiplier that either has an empty
                // action limit list or lists this action (a null action id is matched as 0). It
                // also requires that the status end time, its timestamp plus its duration, is at
                // least one second after the hit. Each kept amount is in percentage points, so
                // buffs of 10 and 2 add 12.
                double amount = status.Definition.Multipliers.First(x => x.Type == Multiplier.MultiplierType.Crit).Amount;
                damageState.AppliedCritStatusList += $"{_statusList.GetStatusNameByID(status.StatusId)} ({amount}%) ";
                damageState.CritBuffAmount += amount;
            }

            if (targetState != null)
            {
                // Chain Stratagem is read from the target's statuses and adds a fixed 10 points.
                if (targetState.StatusEffects.Any(x => x.StatusId == StatusId.ChainStrategem))
                {
                    damageState.AppliedCritStatusList += $"{_statusList.GetStatusNameByID(StatusId.ChainStrategem)} (10%)";
                    damageState.CritBuffAmount += 10;
                }
            }

            // For these actions the bonus is assigned rather than added, so it becomes 100 and
            // replaces any buffs summed above. Once the base rate is used, the result reaches the
            // cap of 1.
            if (actionId == ActionId.InnerChaos || actionId == ActionId.ChaoticCyclone || actionId == ActionId.PrimalRend
                || actionId == ActionId.Bootshine || actionId == ActionId.ShadowOfTheDestroyer || actionId == ActionId.Assassinate
                || actionId == ActionId.KaeshiSetsugekka || actionId == ActionId.OgiNamikiri || actionId == ActionId.KaeshiNamikiri
                || actionId == ActionId.FullMetalfield)
            {
                damageState.AppliedCritStatusList += $"{damageState.ActionName} (100%) ";
                damageState.CritBuffAmount = 100;
            }

            // Life Surge forces 100 for every action except the auto-attack id, and Reassemble
            // below does the same for every action except the Shot id.
            if (actionId != ActionId.Attack)
            {
                if (sourceState.StatusEffects.Any(x => x.StatusId == StatusId.LifeSurge))
                {
                    damageState.AppliedCritStatusList += $"{_statusList.GetStatusNameByID(StatusId.LifeSurge)} (100%) ";
                    damageState.CritBuffAmount = 100;
                }
            }

            if (actionId != ActionId.Shot)
            {
                if (sourceState.StatusEffects.Any(x => x.StatusId == StatusId.Reassemble))
                {
                    damageState.AppliedCritStatusList += $"{_statusList.GetStatusNameByID(StatusId.Reassemble)} (100%) ";
                    damageState.CritBuffAmount = 100;
                }
            }

            double sourceStateExpectedRate = 0;
            // For example, a tracked rate of 0.25 over 20 swings with a 12-point bonus gives 0.25
            // + 0.12 = 0.37. With 10 or fewer swings the result stays 0 whatever the buffs are.
            if (sourceState.Tracking.CriticalDamageRateSwings > 10)
                sourceStateExpectedRate = sourceState.Tracking.CriticalDamageRate + (damageState.CritBuffAmount / 100.0);
            // With a 100-point bonus, any non-negative base rate reaches at least 1, so this clamp
            // returns 1.
            if (sourceStateExpectedRate > 1)
                sourceStateExpectedRate = 1;

            return sourceStateExpectedRate;
        }

        public double CalculateDirectHit(IEffectAppliable damageState, DateTime timestamp, CombatantState sourceState, uint? actionId)
        {
            // The 100 is set before the buff loop, so matching buffs add on top of it, for example
            // 100 + 10 = 110. The clamp below still yields 1.
            if (actionId == ActionId.FullMetalfield)
            {
                damageState.AppliedDirectHitStatusList += $"{damageState.ActionName} (100%) ";
                damageState.DirectHitBuffs = 100;
            }
            // This is the pessimistic window to pick up buffs
            foreach (var status in sourceState.StatusEffects.Where(x => x.Definition?.Multipliers != null && x.Definition.Multipliers.Any(y => y.Type == Multiplier.MultiplierType.DirectHit && (!y.LimitToActionIds.Any() || y.LimitToActionIds.Contains(actionId.GetValueOrDefault())))
                                                                        && x.Timestamp.AddSeconds(x.Duration) >= timestamp.AddSeconds(1)).ToList())
            {
                double amount = status.Definition.Multipliers.First(x => x.Type == Multiplier.MultiplierType.DirectHit).Amount;
                damageState.AppliedDirectHitStatusList += $"{_statusList.GetStatusNameByID(status.StatusId)} ({amount}%) ";
                damageState.DirectHitBuffs += amount;
            }
            double sourceStateExpectedRate;
            // With 10 or fewer swings this falls back to 0.05, unlike crit, which falls back to 0.
            if (sourceState.Tracking.DirectHitRateSwings > 10)
                sourceStateExpectedRate = sourceState.Tracking.DirectHitRate + (damageState.DirectHitBuffs / 100.0);
            else
                sourceStateExpectedRate = 0.05;
            if (sourceStateExpectedRate > 1)
                sourceStateExpectedRate = 1;

            return sourceStateExpectedRate;
        }
    }
}
