/*
 * Carries the same fields as the Global CombatantStruct, but most offsets past the header are 0x10
 * lower, e.g. PCTargetID at 0xDC0 against 0xDD0. The 0x1AC to 0x1CB block keeps its offsets, and
 * the struct spans 0x27BC bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace FFXIV_ACT_Plugin.Memory.Models.TraditionalChinese;

[StructLayout(LayoutKind.Explicit, Pack = 1)]
public unsafe struct CombatantStruct
{
	/// <summary>
	/// This namespace's header, embedded at offset 0 so its fields keep their own offsets.
	/// </summary>
	[FieldOffset(0x0)]
	public CombatantHeader Header;

	[FieldOffset(0xDC0)]
	public uint PCTargetID;

	[FieldOffset(0x22F8)]
	public uint NPCTargetID;

	[FieldOffset(0x2328)]
	public uint BNpcNameID;

	/// <summary>
	/// Two adjacent 16-bit fields fill 0x2350 to 0x2353.
	/// </summary>
	[FieldOffset(0x2350)]
	public ushort CurrentWorldID;

	[FieldOffset(0x2352)]
	public ushort HomeWorldID;

	[FieldOffset(0x1AC)]
	public uint CurrentHP;

	[FieldOffset(0x1B0)]
	public uint MaxHP;

	[FieldOffset(0x1B4)]
	public uint CurrentMP;

	[FieldOffset(0x1BC)]
	public ushort CurrentGP;

	[FieldOffset(0x1BE)]
	public ushort MaxGP;

	[FieldOffset(0x1C0)]
	public ushort CurrentCP;

	[FieldOffset(0x1C2)]
	public ushort MaxCP;

	[FieldOffset(0x1CA)]
	public byte Job;

	[FieldOffset(0x1CB)]
	public byte Level;

	[FieldOffset(0x2780)]
	public byte IsCasting1;

	[FieldOffset(0x2782)]
	public byte IsCasting2;

	[FieldOffset(0x2784)]
	public uint CastBuffID;

	[FieldOffset(0x2790)]
	public uint CastTargetID;

	[FieldOffset(0x27B4)]
	public float CastDurationCurrent;

	[FieldOffset(0x27B8)]
	public float CastDurationMax;
}
