/*
 * Reads two 32-bit IDs at offsets 0x00 and 0x18, spanning 0x1C bytes.
 */
using System.Runtime.InteropServices;

namespace FFXIV_ACT_Plugin.Memory.Models.Global;

[StructLayout(LayoutKind.Explicit, Pack = 1)]
public struct ZoneMapStruct
{
	[FieldOffset(0x00)]
	public uint ZoneId;

	[FieldOffset(0x18)]
	public uint MapId;
}
