/*
 * Carries a shield amount with its source and target ids, exposed through IEffectAppliable as a
 * heal of unknown damage type. It has no raw parameter bytes, so Amount is set directly rather
 * than derived.
 */
using FFXIV_ACT_Plugin.Resource;

namespace FFXIV_ACT_Plugin.Parse
{
    public class DamageShieldEntry : IEffectAppliable
	{
		public DamageShieldEntry()
		{
		}

		public uint Amount { get; set; }

		public uint SourceId { get; set; }

		public uint TargetId { get; set; }
		public bool IsHeal { get => true; }
		public DamageType DamageType { get => DamageType.Unknown; }
		public string ActionName { get; set; }
		public string AppliedStatusEffects { get; set; }
		public double CalculatedPotency { get; set; }
		/// <summary>
		/// Defaults to 1.0 so an entry nobody adjusts scales by one.
		/// </summary>
		public double CalculatedPotencyMultiplier { get; set; } = 1.0;
		public double AppliedPotencyMultiplier { get; set; }
		public double CritBuffAmount { get; set; }
		public double CalculatedDirectHitRate { get; set; }
		public string AppliedCritStatusList { get; set; }
		public string AppliedDirectHitStatusList { get; set; }
		public double DirectHitBuffs { get; set; }
		
	}

}
