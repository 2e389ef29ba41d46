/*
 * Holds one damage, blocked, parried or miss effect decoded from an action line. It derives the
 * amount, critical and direct-hit flags, element and damage type from the raw bytes of its
 * EffectEntry base. The settable properties hold names, proc routing ids and potency, crit and
 * direct-hit figures that other code fills in.
 */
using FFXIV_ACT_Plugin.Resource;

namespace FFXIV_ACT_Plugin.Parse
{
    public class DamageEffectEntry : EffectEntry, IEffectAppliable
	{
		public DamageEffectEntry()
		{
		}

		/// <summary>
		/// Flags2 bit 0x40 adds Flags1 as a high part above the 16-bit Value. For example, Value
		/// 0x1234, Flags2 0x40 and Flags1 0x02 give 0x21234; with the bit clear, Flags1 is ignored.
		/// </summary>
		public uint Amount => (uint)(Value + ((Flags2 & 0x40) != 0 ? Flags1 * 0x10000 : 0));

		public uint ComboAmount => Param2;

		public bool IsCritical => (Param0 & 0x20) != 0;

		public bool IsDh => (Param0 & 0x40) != 0;

		public bool IsParried => EntryType == EffectEntryType.ParriedDamage;

		public bool IsBlocked => EntryType == EffectEntryType.BlockedDamage;

		public string SpecialDamage
		{
			get
			{
				// Blocked is tested before parried, and every other type returns an empty string.
				if (IsBlocked)
					return "Blocked";
				if (IsParried)
					return "Parried";

				if (EntryType == EffectEntryType.Miss)
					return "Miss";

				return "";
			}
		}

		/// <summary>
		/// The upper nibble of Param1 is the element and the lower nibble is the damage type, so
		/// Param1 0x35 gives element 3 and damage type 5.
		/// </summary>
		public ElementType ElementType { get => (ElementType)(Param1 >> 4); }

		public DamageType DamageType { get => (DamageType)(Param1 & 0xF); }

		public bool IsAutoAttack { get; set; }
		public string ActionName { get; set; }
		public string ProcActionName { get; set; }
		public uint ProcSourceId { get; set; }
		public uint ProcTargetId { get; set; }
		public string SourceNameOverride { get; set; }
		public bool IsHeal { get => false; }
		public double CalculatedPotency { get; set; }
		public double CalculatedPotencyMultiplier { get; set; } = 1.0;
		public double AppliedPotencyMultiplier { get; set; }
		public string AppliedStatusEffects { get; set; }
		public double SourceCritRate { get; set; }
		public string AppliedCritStatusList { get; set; }
		public double SourceDirectHitRate { get; set; }
		public string AppliedDhStatusList { get; set; }
		public double CritBuffAmount { get; set; }
		public double CalculatedDirectHitRate { get; set; }
		public string AppliedDirectHitStatusList { get; set; }
		public double DirectHitBuffs { get; set; }
	}

}
