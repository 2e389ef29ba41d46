using System;
using System.Collections.Generic;
using System.Linq;

namespace FFXIV_ACT_Plugin.Parse
{
    public class ItemHistory : SubsystemBase
    {
        /// <summary>
        /// Holds recent item-use log entries, at most one per actor, target and skill.
        /// </summary>
        private List<LogEntry> m_ItemEntry = new List<LogEntry>();

        public void PurgeItemEntries(DateTime currentTimestamp)
        {
            // An entry stamped at time t is removed only once currentTimestamp is later than t
            // plus 60 seconds; at exactly 60 seconds it stays.
            m_ItemEntry.RemoveAll(x => x.Timestamp.AddSeconds(60) < currentTimestamp);
        }

        public void AddItemEntry(LogEntry entry)
        {
            if ((entry.SkillID > 0) && (entry.TargetID > 0) && (entry.ActorID > 0))
            {
                // Any earlier entry with the same actor, target and skill is removed, so the new
                // one replaces it.
                m_ItemEntry.RemoveAll(x => { return x.ActorID == entry.ActorID && x.TargetID == entry.TargetID && x.SkillID == entry.SkillID; });
                m_ItemEntry.Add(entry);
            }
        }

        public LogEntry GetItemUsageEntry(uint ActorID, uint TargetID, int BuffID)
        {
            // Returns the newest matching entry whose skill lists BuffID among its buffs, or null
            // if none match.
            return m_ItemEntry.Where(x => x.ActorID == ActorID && x.TargetID == TargetID && x.skill != null && x.skill.buffs.Any(y => y.id == BuffID))
                              .OrderByDescending(x => x.Timestamp)
                              .FirstOrDefault();
        }

    }
}
