/*
 * Extends a damage entry with DoT base damage, overheal and raw amount and crit bytes.
 */
namespace FFXIV_ACT_Plugin.Parse
{
    public class DoTEffectEntry : DamageEffectEntry
	{
		public DoTEffectEntry()
		{
		}

		public uint DoTBaseDamage { get; set; }

		public uint OverHealAmount { get; set; }

		public byte AmountByte { get; set; }

		public byte CritByte { get; set; }
	}
}
