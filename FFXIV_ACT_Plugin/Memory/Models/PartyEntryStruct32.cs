/*
 * Lays out one party member record of fixed size 0x390, with its ID, a 0x40-byte name buffer and a
 * flags byte at explicit offsets.
 */
using System;

namespace FFXIV_ACT_Plugin.Memory.Models
{
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit, Pack = 1, Size = 0x390)]
    public struct PartyEntryStruct32
    {
        [System.Runtime.InteropServices.FieldOffset(0x308)]
        public uint ID;

        /// <summary>
        /// Name covers 0x324 to 0x364, and the fixed Size keeps consecutive records 0x390 apart.
        /// </summary>
        [System.Runtime.InteropServices.FieldOffset(0x324)]
        public NameBuffer Name;

        [System.Runtime.InteropServices.FieldOffset(0x380)]
        public byte Flags;

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 0x40)]
        [System.Runtime.CompilerServices.UnsafeValueType]
        public struct NameBuffer
        {
            public byte FixedElementField;
        }
    }
}
