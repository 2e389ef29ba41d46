using System;

namespace FFXIV_ACT_Plugin.Common.Models
{
    /// <summary>
    /// One buff slot of a combatant; BuffID 0 is an empty slot.
    /// </summary>
    public class NetworkBuff
    {
        public ushort BuffID { get; set; }
        public ushort BuffExtra { get; set; }
        public uint ActorID { get; set; }
        public float Duration { get; set; }
        public DateTime Timestamp { get; set; }
    }
}
