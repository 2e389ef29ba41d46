/*
 * Reads a 32-bit log header as two groups of three four-byte values, First, Last and End, one
 * group for a length array and one for a message array.
 */
namespace FFXIV_ACT_Plugin.Memory.Models
{
    /// <summary>
    /// Three pointer triples, four bytes each, for a 32-bit process. 52 is 0x34.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit, Pack = 1)]
    public struct LogHeaderStruct32
    {
        /// <summary>
        /// Bytes 0 through 51 stay unmapped; each later field sits 4 bytes past the one before.
        /// </summary>
        [System.Runtime.InteropServices.FieldOffset(52)]
        public uint LengthArrayFirst;
        [System.Runtime.InteropServices.FieldOffset(56)]
        public uint LengthArrayLast;
        [System.Runtime.InteropServices.FieldOffset(60)]
        public uint LengthArrayEnd;
        /// <summary>
        /// The message group follows the length group with no gap: 60 plus 4 is 64.
        /// </summary>
        [System.Runtime.InteropServices.FieldOffset(64)]
        public uint MessageArrayFirst;
        [System.Runtime.InteropServices.FieldOffset(68)]
        public uint MessageArrayLast;
        [System.Runtime.InteropServices.FieldOffset(72)]
        public uint MessageArrayEnd;
    }
}
