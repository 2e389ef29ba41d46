/*
 * Data holder that extends LogEntry with the state kept for one status effect: its ID, stack count
 * and Buff object, optional tick data in the nested DotEntry, ground-effect ticks and total, end
 * time, duration and the BuffSource that produced it. No method is defined here; other code fills
 * and reads the public fields.
 */
using System;
using System.Collections.Generic;
using FFXIV_ACT_Plugin.Common;
using FFXIV_ACT_Plugin.Config;
using Advanced_Combat_Tracker;
using FFXIV_ACT_Plugin.Resource.Abilities;

namespace FFXIV_ACT_Plugin.Parse
{
    public class BuffEntry : LogEntry
    {
        public int buffstacks;
        public uint BuffID;
        public Buff buff;
        public DotEntry dot;

        public class DotEntry
        {
            public string name;
            public DateTime lastticktime;
            public int max_tick_count;
            public int tick_count;
            public decimal tick_amount;
            public decimal crit_rate;
            public decimal crit_buffs;
            public decimal potency_rate;
            public int amt_low_byte;
            public int crit_low_byte;
            public decimal dh_rate;
        };

        public enum BuffSource
        {
            Unknown,
            Memory,
            Network,
            Ability,
        }

        public List<LogEntry> GroundTicks;
        public int GroundAmount;
        /// <summary>
        /// Defaults to DateTime.MinValue until it is assigned.
        /// </summary>
        public DateTime BuffEnded = DateTime.MinValue;
        /// <summary>
        /// Nullable, so an unset value stays distinct from 0; AmountByte is nullable in the same
        /// way.
        /// </summary>
        public int? CritByte;
        public int? AmountByte;
        public double Duration;

        public BuffSource Source;
        public string ExtraBytes;
    }
}
