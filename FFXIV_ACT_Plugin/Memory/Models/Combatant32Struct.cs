/*
 * Maps a fixed byte layout of one combatant record onto named fields, so a block of raw bytes
 * viewed as this struct exposes name, IDs, position, HP, MP, GP and CP, job, level and casting
 * state without manual offset arithmetic. Each field is read on its own from its offset, and
 * nothing here checks values or ties fields together.
 */
using System;

namespace FFXIV_ACT_Plugin.Memory.Models
{
    /// <summary>
    /// Explicit layout, so each field sits at its FieldOffset and declaration order does not
    /// matter. Overlapping offsets would silently alias fields.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit, Pack = 1)]
    public struct Combatant32Struct
    {
        /// <summary>
        /// Name spans 0x30 up to 0x70 (0x30 + 0x40), ending before ID at 0x74.
        /// </summary>
        [System.Runtime.InteropServices.FieldOffset(0x30)]
        public NameBuffer Name;

        [System.Runtime.InteropServices.FieldOffset(0x74)]
        public uint ID;

        [System.Runtime.InteropServices.FieldOffset(0x80)]
        public uint BNpcID;

        [System.Runtime.InteropServices.FieldOffset(0x84)]
        public uint OwnerID;

        [System.Runtime.InteropServices.FieldOffset(0x8C)]
        public byte Type;

        [System.Runtime.InteropServices.FieldOffset(0x92)]
        public byte EffectiveDistance;

        /// <summary>
        /// Position is stored in X, Z, Y order in consecutive 4-byte slots at 0xB0, 0xB4 and 0xB8,
        /// so read these by name rather than assuming X, Y, Z order.
        /// </summary>
        [System.Runtime.InteropServices.FieldOffset(0xB0)]
        public float PosX;

        [System.Runtime.InteropServices.FieldOffset(0xB4)]
        public float PosZ;

        [System.Runtime.InteropServices.FieldOffset(0xB8)]
        public float PosY;

        [System.Runtime.InteropServices.FieldOffset(0xC0)]
        public float Heading;

        [System.Runtime.InteropServices.FieldOffset(0xB90)]
        public uint PCTargetID;

        [System.Runtime.InteropServices.FieldOffset(0x1770)]
        public uint NPCTargetID;

        [System.Runtime.InteropServices.FieldOffset(0x17B0)]
        public uint BNpcNameID;

        [System.Runtime.InteropServices.FieldOffset(0x17C8)]
        public ushort CurrentWorldID;

        [System.Runtime.InteropServices.FieldOffset(0x17CA)]
        public ushort HomeWorldID;

        /// <summary>
        /// CurrentHP and MaxHP are adjacent 4-byte values at 0x1AC and 0x1B0, far below the target
        /// and world IDs in memory.
        /// </summary>
        [System.Runtime.InteropServices.FieldOffset(0x1AC)]
        public uint CurrentHP;

        [System.Runtime.InteropServices.FieldOffset(0x1B0)]
        public uint MaxHP;

        [System.Runtime.InteropServices.FieldOffset(0x1B4)]
        public uint CurrentMP;

        /// <summary>
        /// GP and CP are 2-byte values packed back to back from 0x1BC to 0x1C3, so widening any of
        /// them to uint would overlap its neighbour.
        /// </summary>
        [System.Runtime.InteropServices.FieldOffset(0x1BC)]
        public ushort CurrentGP;

        [System.Runtime.InteropServices.FieldOffset(0x1BE)]
        public ushort MaxGP;

        [System.Runtime.InteropServices.FieldOffset(0x1C0)]
        public ushort CurrentCP;

        [System.Runtime.InteropServices.FieldOffset(0x1C2)]
        public ushort MaxCP;

        [System.Runtime.InteropServices.FieldOffset(0x1CA)]
        public byte Job;

        [System.Runtime.InteropServices.FieldOffset(0x1CB)]
        public byte Level;

        /// <summary>
        /// IsCasting1 and IsCasting2 are separate single-byte flags two bytes apart.
        /// </summary>
        [System.Runtime.InteropServices.FieldOffset(0x1AF0)]
        public byte IsCasting1;

        [System.Runtime.InteropServices.FieldOffset(0x1AF2)]
        public byte IsCasting2;

        [System.Runtime.InteropServices.FieldOffset(0x1AF4)]
        public uint CastBuffID;

        [System.Runtime.InteropServices.FieldOffset(0x1B00)]
        public uint CastTargetID;

        [System.Runtime.InteropServices.FieldOffset(0x1B24)]
        public float CastDurationCurrent;

        /// <summary>
        /// This is the highest field, so the struct is 0x1B28 + 4 = 0x1B2C bytes long, and any
        /// memory viewed as this struct must hold at least that many bytes.
        /// </summary>
        [System.Runtime.InteropServices.FieldOffset(0x1B28)]
        public float CastDurationMax;

        /// <summary>
        /// Reserves 0x40 bytes for the name, but only the first byte is declared; the other 63 are
        /// reached by pointer from its address.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 0x40)]
        [System.Runtime.CompilerServices.UnsafeValueType]
        public struct NameBuffer
        {
            public byte FixedElementField;
        }
    }
}
