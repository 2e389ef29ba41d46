/*
 * Holds two triples of native-size pointers (First, Last, End) placed 8 bytes apart from 0x48 to
 * 0x77, matching nint's width in a 64-bit process.
 */
using System.Runtime.InteropServices;

namespace FFXIV_ACT_Plugin.Memory.Models.Global;

[StructLayout(LayoutKind.Explicit, Pack = 1)]
public struct LogHeaderStruct64
{
	[FieldOffset(0x48)]
	public nint LengthArrayFirst;

	[FieldOffset(0x50)]
	public nint LengthArrayLast;

	[FieldOffset(0x58)]
	public nint LengthArrayEnd;

	[FieldOffset(0x60)]
	public nint MessageArrayFirst;

	[FieldOffset(0x68)]
	public nint MessageArrayLast;

	[FieldOffset(0x70)]
	public nint MessageArrayEnd;
}
