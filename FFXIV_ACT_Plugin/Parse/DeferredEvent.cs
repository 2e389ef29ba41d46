/*
 * Record of a held-back HoT or DoT tick with its amount and the target's HP; CombatantState.Clean
 * passes any that are more than five seconds old to the DoT simulator and then drops them.
 */
using System;

namespace FFXIV_ACT_Plugin.Parse
{
    public class DeferredEvent
    {
        public enum EventType
        {
            HoT = 1,
            DoT = 2
        }

        public EventType Type { get; set; }

        public DateTime Timestamp { get; set; }

        public uint TargetId { get; set; }

        public uint StatusId { get; set; }

        public uint Amount { get; set; }

        public uint TargetCurrentHp { get; set; }

        public uint TargetMaxHp { get; set; }

        public uint SourceId { get; set; }
    }
}
