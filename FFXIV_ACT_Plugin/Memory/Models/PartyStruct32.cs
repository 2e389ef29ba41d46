/*
 * Views a party block as a raw entries area followed by two party-level bytes, PartyFlag1 and
 * PartySize, read past the end of the entries.
 */
using System;

namespace FFXIV_ACT_Plugin.Memory.Models
{
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit, Pack = 1)]
    public struct PartyStruct32
    {
        [System.Runtime.InteropServices.FieldOffset(0)]
        public EntriesBuffer Entries;

        [System.Runtime.InteropServices.FieldOffset(0x63D4)]
        public byte PartyFlag1;

        [System.Runtime.InteropServices.FieldOffset(0x63DC)]
        public byte PartySize;

        /// <summary>
        /// 0x63C0 is exactly 28 times the 0x390 size of PartyEntryStruct32, and PartyFlag1 at
        /// 0x63D4 lies 0x14 past the end of this area.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 0x63C0)]
        [System.Runtime.CompilerServices.UnsafeValueType]
        public struct EntriesBuffer
        {
            public byte FixedElementField;
        }
    }
}
