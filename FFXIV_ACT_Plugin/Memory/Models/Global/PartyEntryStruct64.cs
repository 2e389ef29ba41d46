using System;
using System.Runtime.InteropServices;

namespace FFXIV_ACT_Plugin.Memory.Models.Global;

/// <summary>
/// Each entry is 0x490 = 1168 bytes; Name starts at 1052 and Flags at 1156.
/// </summary>
[StructLayout(LayoutKind.Explicit, Pack = 1, Size = 0x490)]
public unsafe struct PartyEntryStruct64
{
	[FieldOffset(1024)]
	public uint ID;

	[FieldOffset(100 + 952)]
	public fixed byte Name[64];

	[FieldOffset(100 + 1056)]
	public byte Flags;
}
