/*
 * Overlays a fixed-size raw record at explicit offsets, exposing only an ID, a name buffer and one
 * flags byte.
 */
using System;
using System.Runtime.InteropServices;

namespace FFXIV_ACT_Plugin.Memory.Models.Global;

/// <summary>
/// Each entry is 0x490 = 1168 bytes.
/// </summary>
[StructLayout(LayoutKind.Explicit, Pack = 1, Size = 0x490)]
public unsafe struct PartyEntryStruct64
{
	[FieldOffset(0x400)]
	public uint ID;

	/// <summary>
	/// Inline 64 bytes spanning 0x41C to 0x45C; no length or encoding is stored here.
	/// </summary>
	[FieldOffset(0x41C)]
	public fixed byte Name[64];

	[FieldOffset(0x484)]
	public byte Flags;
}
