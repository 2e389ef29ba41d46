/*
 * One effect slot from an action result: an entry type, raw parameter and flag bytes, and a 16-bit
 * value.
 */
namespace FFXIV_ACT_Plugin.Parse
{
    public class EffectEntry
    {
        public EffectEntryType EntryType { get; set; }

        public byte Param0 { get; set; }

        public byte Param1 { get; set; }

        public byte Param2 { get; set; }

        public byte Flags2 { get; set; }

        public byte Flags1 { get; set; }

        public ushort Value { get; set; }

        /// <summary>
        /// True when the high bit (0x80) of Flags2 is set.
        /// </summary>
        public bool IsSourceEntry => (Flags2 & 0x80) != 0;

        public byte EffectIndex { get; set; }
    }
}
