/*
 * Maps a fixed byte layout onto named fields at explicit offsets, with Pack = 1, so a raw block of
 * bytes can be viewed directly as this struct; it spans 0xC4 bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace FFXIV_ACT_Plugin.Memory.Models.Global;

[StructLayout(LayoutKind.Explicit, Pack = 1)]
public unsafe struct CombatantHeader
{
	/// <summary>
	/// Inline 64-byte buffer covering 0x30 to 0x6F; indexing it needs an unsafe context.
	/// </summary>
	[FieldOffset(0x30)]
	public fixed byte Name[64];

	[FieldOffset(0x78)]
	public uint ID;

	[FieldOffset(0x84)]
	public uint BNpcID;

	[FieldOffset(0x88)]
	public uint OwnerID;

	[FieldOffset(0x90)]
	public byte Type;

	[FieldOffset(0x96)]
	public byte EffectiveDistance;

	[FieldOffset(0xB0)]
	public float PosX;

	/// <summary>
	/// Z sits between X and Y in this layout.
	/// </summary>
	[FieldOffset(0xB4)]
	public float PosZ;

	[FieldOffset(0xB8)]
	public float PosY;

	[FieldOffset(0xC0)]
	public float Heading;
}
