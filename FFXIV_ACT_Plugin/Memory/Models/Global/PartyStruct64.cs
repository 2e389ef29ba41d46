/*
 * Places a 32704-byte (0x7FC0) inline buffer first, then two single-byte fields past its end.
 */
using System.Runtime.InteropServices;

namespace FFXIV_ACT_Plugin.Memory.Models.Global;

[StructLayout(LayoutKind.Explicit, Pack = 1)]
public unsafe struct PartyStruct64
{
	[FieldOffset(0)]
	public fixed byte Entries[32704];

	[FieldOffset(0x7FD4)]
	public byte PartyFlag1;

	[FieldOffset(0x7FDC)]
	public byte PartySize;
}
