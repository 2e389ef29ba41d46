/*
 * Lays out a larger fixed-offset record whose first 0xC4 bytes are a CombatantHeader, with further
 * fields reaching up to 0x27CC, so the struct spans 0x27CC bytes. Explicit offsets make
 * declaration order irrelevant, which is why the block at 0x1AC can be declared after higher
 * offsets.
 */
using System;
using System.Runtime.InteropServices;

namespace FFXIV_ACT_Plugin.Memory.Models.Global;

[StructLayout(LayoutKind.Explicit, Pack = 1)]
public unsafe struct CombatantStruct
{
	/// <summary>
	/// Embedding the header at offset 0 keeps its fields at the same offsets here, e.g. ID stays at
	/// 0x78.
	/// </summary>
	[FieldOffset(0x0)]
	public CombatantHeader Header;

	[FieldOffset(0xDD0)]
	public uint PCTargetID;

	[FieldOffset(0x2308)]
	public uint NPCTargetID;

	[FieldOffset(0x2338)]
	public uint BNpcNameID;

	[FieldOffset(0x2360)]
	public ushort CurrentWorldID;

	[FieldOffset(0x2362)]
	public ushort HomeWorldID;

	/// <summary>
	/// 0x1AC lies past the header's last byte at 0xC3, so these fields never overlap it.
	/// </summary>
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

	[FieldOffset(0x2790)]
	public byte IsCasting1;

	[FieldOffset(0x2791)]
	public byte IsCasting2;

	[FieldOffset(0x2794)]
	public uint CastBuffID;

	[FieldOffset(0x27A0)]
	public uint CastTargetID;

	[FieldOffset(0x27C4)]
	public float CastDurationCurrent;

	[FieldOffset(0x27C8)]
	public float CastDurationMax;
}
