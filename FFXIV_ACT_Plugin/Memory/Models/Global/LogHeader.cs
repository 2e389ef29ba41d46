/*
 * Bounds a length array and a message array by pointers, with the next unprocessed index.
 */
namespace FFXIV_ACT_Plugin.Memory.Models.Global
{
    using System;

    public class LogHeader
    {
        public IntPtr LengthArrayStart;
        public IntPtr LengthArrayEnd;
        public IntPtr MessageArrayStart;
        public IntPtr MessageArrayEnd;
        public int NextUnprocessedIndex;
    }
}
