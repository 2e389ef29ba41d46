/*
 * Numeric codes classifying each log entry's action; the flying-text parser assigns DoT and HoT.
 */
namespace FFXIV_ACT_Plugin.Parse
{
	public enum SwingTypeEnum
	{
		None = 0,
		Autoattack = 1,
		Ability = 2,
		Healing = 10,
		HoT = 11,
		Dispel = 15,
		DoT = 20,
		Buff = 21,
		Debuff = 22,
		PowerDrain = 30,
		PowerHealing = 31,
		TPDrain = 40,
		TPHeal = 41,
		Threat = 50,
	}
}
