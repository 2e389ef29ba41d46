using System.Collections.Generic;
using System.Linq;
using FFXIV_ACT_Plugin.Resource.Definitions;

namespace FFXIV_ACT_Plugin.Resource
{
    /// <summary>
    /// Serves the loaded abilities as the definitions the parser reads.
    /// </summary>
    public partial class Abilities
    {
        public Definitions.Action GetActionById(uint ActionID)
        {
            var ability = GetAbilityByID(ActionID);
            return ability == null ? null : new Definitions.Action(ability);
        }

        /// <summary>
        /// Built fresh on each call from the buff of that ID, so the result follows the last load.
        /// </summary>
        public Definitions.StatusEffect GetStatusEffectById(uint StatusID)
        {
            var buff = GetBuffById(StatusID);
            if (buff == null)
            {
                return null;
            }

            return new Definitions.StatusEffect()
            {
                Name = buff.name,
                TimeProc = GetTimeProc(buff),
                PotencyEffects = buff.effects.Where(x => GetPotencyType(x.type) != null).Select(x => new Potency()
                {
                    Type = GetPotencyType(x.type).Value,
                    Amount = (double)x.amount,
                    IsStacked = x.isstacked,
                    AmountByte = x.amountbyteindex == 255 ? (byte?)null : x.amountbyteindex,
                    LimitToActionIds = GetActionIds(x.limitto),
                    LimitToZoneId = x.limitto_zoneid == 0 ? (uint?)null : (uint)x.limitto_zoneid,
                    LimitToActionCategory = x.limitto_actioncategory,
                    LimitToDamageType = x.limitto_damagetype == DamageType.Unknown ? DamageType.All : x.limitto_damagetype
                }).ToList(),
                Multipliers = buff.effects.Where(x => x.type == EffectType.CritMultiplier || x.type == EffectType.DirectHitMultiplier).Select(x => new Multiplier()
                {
                    Type = x.type == EffectType.CritMultiplier ? Multiplier.MultiplierType.Crit : Multiplier.MultiplierType.DirectHit,
                    Amount = (double)x.amount,
                    LimitToActionIds = GetActionIds(x.limitto)
                }).ToList(),
                DamageShield = buff.damageshield ? new DamageShield() { Type = buff.damageshieldtype, Amount = buff.damageshieldamount } : null
            };
        }

        public uint[] GetStatusIdsByReactiveProcType(ReactiveProc.ReactiveProcType type)
        {
            if (_BuffAbilities == null)
            {
                return new uint[0];
            }

            return _BuffAbilities.Where(x => GetReactiveProcType(x.Value.Item1.proc) == type).Select(x => x.Key).ToArray();
        }

        /// <summary>
        /// DoT and HoT procs tick on their holder, ground procs on whoever stands in them. A tick
        /// comes every 3 seconds of the proc's duration, or of the buff's when the proc has none.
        /// </summary>
        private static TimeProc GetTimeProc(Buff buff)
        {
            if (buff.proc == null || (buff.proc.triggertype != TriggerType.DoT && buff.proc.triggertype != TriggerType.HoT && buff.proc.triggertype != TriggerType.GroundAoe))
            {
                return null;
            }

            return new TimeProc()
            {
                Type = buff.proc.triggertype == TriggerType.DoT ? TimeProc.TickType.Damage
                    : buff.proc.triggertype == TriggerType.HoT ? TimeProc.TickType.Heal
                    : buff.proc.proctype == ProcType.Heal ? TimeProc.TickType.GroundHeal : TimeProc.TickType.GroundDamage,
                MaxTicks = (byte)((buff.proc.duration > 0 ? buff.proc.duration : buff.duration) / 3),
                Potency = buff.proc.potency
            };
        }

        /// <summary>
        /// Damage taken sets off a heal (DamageReceived) or, for any other proc, damage back at
        /// the attacker (Damage).
        /// </summary>
        private static ReactiveProc.ReactiveProcType? GetReactiveProcType(Proc proc)
        {
            switch (proc?.triggertype)
            {
                case TriggerType.DamageReceived:
                    return proc.proctype == ProcType.Heal ? ReactiveProc.ReactiveProcType.DamageReceived : ReactiveProc.ReactiveProcType.Damage;
                case TriggerType.DamageDealt:
                    return ReactiveProc.ReactiveProcType.DamageDealt;
                case TriggerType.HealCast:
                    return ReactiveProc.ReactiveProcType.HealCast;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Caster-side multipliers raise damage (DamageOnly) or healing (DamageHealOnly);
        /// receiver-side ones raise damage taken (DamageOverTime) or healing taken (Heal).
        /// ReplacePotency has no counterpart and is left out.
        /// </summary>
        private static Potency.EffectType? GetPotencyType(EffectType type)
        {
            switch (type)
            {
                case EffectType.AddPotency:
                    return Potency.EffectType.Damage;
                case EffectType.DamageMultiplier:
                case EffectType.EchoBuff:
                    return Potency.EffectType.DamageOnly;
                case EffectType.DamageReceiveMultiplier:
                    return Potency.EffectType.DamageOverTime;
                case EffectType.HealCastMultiplier:
                    return Potency.EffectType.DamageHealOnly;
                case EffectType.HealReceiveMultiplier:
                    return Potency.EffectType.Heal;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Limit names are ability names; names with no ability of a nonzero ID are dropped.
        /// </summary>
        private uint[] GetActionIds(IList<string> names)
        {
            return names.Select(x => GetAbilityByName(x)).Where(x => x != null && x.id > 0).Select(x => x.id).ToArray();
        }
    }
}
