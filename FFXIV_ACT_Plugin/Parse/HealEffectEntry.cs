/*
 * Holds one heal effect decoded from an action line, with the same amount encoding as damage
 * entries. Its crit flag comes from a different parameter byte. The settable properties carry
 * names, proc routing ids, overheal and potency and crit figures set by other code.
 */
using FFXIV_ACT_Plugin.Resource;

namespace FFXIV_ACT_Plugin.Parse
{
    public class HealEffectEntry : EffectEntry,IEffectAppliable
	{
		public HealEffectEntry()
		{
		}

		/// <summary>
		/// With Flags2 bit 0x40 set, Flags1 supplies bits above the 16-bit Value. For example,
		/// Value 0x0100 and Flags1 0x01 give 0x10100.
		/// </summary>
		public uint Amount => (uint)(Value + ((Flags2 & 0x40) != 0 ? Flags1 * 0x10000 : 0));

		/// <summary>
		/// This reads Param1 bit 0x20, whereas damage entries read their crit bit from Param0.
		/// </summary>
		public bool IsCritical => (Param1 & 0x20) != 0;
		public DamageType DamageType { get => DamageType.Unknown; }
		public string ActionName { get; set; }
		public string ProcActionName{ get; set; }
		public uint ProcSourceId { get; set; }
		public uint ProcTargetId { get; set; }
		public string SourceNameOverride { get; set; }
		public bool IsHeal { get => true; }
		public double CalculatedPotency { get; set; }
		public double CalculatedPotencyMultiplier { get; set; } = 1.0;
		public double AppliedPotencyMultiplier { get; set; }
		public string AppliedStatusEffects { get; set; }
		public double SourceCritRate { get; set; }
		public string AppliedCritStatusList { get; set; }
		public uint OverHealAmount { get; set; }
		public double CritBuffAmount { get; set; }
		public double CalculatedDirectHitRate { get; set; }
		public string AppliedDirectHitStatusList { get; set; }
		public double DirectHitBuffs { get; set; }
	}
	
}
