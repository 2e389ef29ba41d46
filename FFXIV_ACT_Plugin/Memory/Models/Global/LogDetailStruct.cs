/*
 * Reads two 32-bit values and one byte, nine bytes total, since Pack = 1 leaves no padding.
 */
using System;
using System.Runtime.InteropServices;

namespace FFXIV_ACT_Plugin.Memory.Models.Global;

[StructLayout(LayoutKind.Explicit, Pack = 1)]
public struct LogDetailStruct
{
	[FieldOffset(0x0)]
	public uint Seconds;

	[FieldOffset(0x4)]
	public uint EventType;

	[FieldOffset(0x8)]
	public byte separator1;
}
