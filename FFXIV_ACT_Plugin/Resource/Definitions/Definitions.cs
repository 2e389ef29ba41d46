using System.Collections.Generic;
using System.Linq;

namespace FFXIV_ACT_Plugin.Resource.Definitions
{
    /// <summary>
    /// An action as the abilities files define it.
    /// </summary>
    public class Action
    {
        private readonly Abilities.Ability _ability;

        public Action(Abilities.Ability ability)
        {
            _ability = ability;
        }

        public string Name => _ability.name;

        public bool IsHeal => _ability.heal != null;

        public bool IsDamage => _ability.damage != null;

        /// <summary>
        /// Null when the action deals no damage. A potency given for the target index wins, then
        /// the combo potency when the hit was a combo, then the base potency.
        /// </summary>
        public double? GetDamagePotency(int targetIndex, bool isCombo)
        {
            if (_ability.damage == null)
            {
                return null;
            }

            var byIndex = _ability.damage.damagePotencies.FirstOrDefault(x => x.targetindex == targetIndex);
            if (byIndex != null)
            {
                return (double)byIndex.potency;
            }

            return isCombo && _ability.damage.combopotency != 0 ? _ability.damage.combopotency : (double)_ability.damage.potency;
        }

        /// <summary>
        /// Null when the action does not heal; every target gets the same potency.
        /// </summary>
        public double? GetHealPotency(int targetIndex)
        {
            return _ability.heal?.potency;
        }
    }

    /// <summary>
    /// A status as the abilities files define it.
    /// </summary>
    public class StatusEffect
    {
        public string Name { get; set; }

        /// <summary>
        /// Null unless the status ticks.
        /// </summary>
        public TimeProc TimeProc { get; set; }

        public IList<Potency> PotencyEffects { get; set; }

        public IList<Multiplier> Multipliers { get; set; }

        /// <summary>
        /// Null unless the status is a damage shield.
        /// </summary>
        public DamageShield DamageShield { get; set; }
    }

    public class TimeProc
    {
        /// <summary>
        /// DOT, HOT, HealHot and HealRegen are other names of Damage, Heal and GroundHeal.
        /// </summary>
        public enum TickType
        {
            Damage,
            Heal,
            GroundDamage,
            GroundHeal,
            AoEFake,
            Encounter,
            DOT = Damage,
            HOT = Heal,
            HealHot = Heal,
            HealRegen = GroundHeal
        }

        public TickType Type { get; set; }

        public byte MaxTicks { get; set; }

        public double Potency { get; set; }
    }

    public class Potency
    {
        public enum EffectType
        {
            Damage,
            DamageOnly,
            DamageOverTime,
            IncreaseDamage,
            DamageHealOnly,
            Heal
        }

        public EffectType Type { get; set; }

        public double Amount { get; set; }

        public bool IsStacked { get; set; }

        /// <summary>
        /// Which effect byte of the status holds the amount; null when Amount is used.
        /// </summary>
        public byte? AmountByte { get; set; }

        public uint[] LimitToActionIds { get; set; }

        public uint? LimitToZoneId { get; set; }

        public ActionCategory LimitToActionCategory { get; set; }

        public DamageType LimitToDamageType { get; set; }
    }

    public class Multiplier
    {
        public enum MultiplierType
        {
            Crit,
            DirectHit
        }

        public MultiplierType Type { get; set; }

        public double Amount { get; set; }

        public uint[] LimitToActionIds { get; set; }
    }

    public class DamageShield
    {
        public enum DamageShieldType
        {
            MaxHpPercentage,
            PotencyMultiplier,
            HealHpPercentage
        }

        public DamageShieldType Type { get; set; }

        public double Amount { get; set; }
    }

    /// <summary>
    /// Statuses that act when their holder deals, takes or casts something.
    /// </summary>
    public static class ReactiveProc
    {
        public enum ReactiveProcType
        {
            Damage,
            DamageDealt,
            DamageReceived,
            HealCast
        }
    }
}
