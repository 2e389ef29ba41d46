/*
 * Records buff applications in two lists guarded by locking each list: tracked entries, whose buff
 * has effects or a proc, and untracked entries, which have neither. A tracked entry is open while
 * BuffEnded is DateTime.MinValue; adding a same-key entry, RemoveBuffWithIDs or PurgeBuffEntries
 * close it by setting BuffEnded. RemoveExpiredBuffEntries later deletes closed tracked entries
 * after a grace period and ages out untracked ones by start time. Queries filter under the lock,
 * then outside it group by (BuffID, ActorID, TargetID) to return one entry per key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FFXIV_ACT_Plugin.Resource;
using FFXIV_ACT_Plugin.Resource.Abilities;

namespace FFXIV_ACT_Plugin.Parse
{
    public class BuffHistory : IBuffHistory
    {
        public decimal EchoBuffPercent { get; set; }
        private readonly IResourceData _resourceData;
        /// <summary>
        /// Entries are appended in arrival order, so LastOrDefault within a group picks the most
        /// recently added entry for that key.
        /// </summary>
        private List<BuffEntry> _TrackedBuffs = new List<BuffEntry>();
        /// <summary>
        /// Untracked entries are never closed; they are only dropped by age in
        /// RemoveExpiredBuffEntries or by RemoveAllBuffs.
        /// </summary>
        private List<BuffEntry> _UntrackedBuffs = new List<BuffEntry>();

        public BuffHistory(IResourceData resourceData)
        {
            _resourceData = resourceData;
        }

        public void AddBuffWithIDs(BuffEntry entry)
        {
            // Entries without a buff definition go into neither list.
            if (entry.buff == null)
                return;

            if (entry.buff.effects.Any() == false && entry.buff.proc == null)
            {
                lock (_UntrackedBuffs)
                {
                    _UntrackedBuffs.Add(entry);
                }
                return;
            }

            lock (_TrackedBuffs)
            {
                // Closes earlier open entries for the same actor, target and buff at the new
                // entry's time, so with nonzero IDs at most one entry per key stays open. If
                // BuffID or TargetID is zero, nothing is closed and several entries for a key can
                // stay open.
                if (entry.BuffID > 0 && entry.TargetID > 0)
                    foreach (var old in _TrackedBuffs.Where(x => x.TargetID == entry.TargetID && x.ActorID == entry.ActorID && x.BuffID == entry.BuffID && x.BuffEnded == DateTime.MinValue).ToList())
                        old.BuffEnded = entry.Timestamp;

                // Added after the closing loop so the new entry is not closed by it.
                _TrackedBuffs.Add(entry);
            }
        }

        /// <summary>
        /// Closes rather than deletes, so the entry stays visible to the grace-period queries until
        /// RemoveExpiredBuffEntries drops it.
        /// </summary>
        public void RemoveBuffWithIDs(uint ActorID, uint TargetID, uint BuffID, DateTime timestamp)
        {
            lock (_TrackedBuffs)
            {
                if (BuffID > 0 && TargetID > 0)
                    foreach (var old in _TrackedBuffs.Where(x => x.ActorID == ActorID && x.TargetID == TargetID && x.BuffID == BuffID && x.BuffEnded == DateTime.MinValue).ToList())
                        old.BuffEnded = timestamp;

            }
        }

        public void PurgeBuffEntries(DateTime timestamp)
        {
            lock (_TrackedBuffs)
            {
                // Closes open entries whose Duration plus 2.5 s has passed. Example: Duration 30,
                // started 10:00:00, purged at 10:00:33 gives 33 > 32.5, so it closes. Entries with
                // Duration 0 or less stay open until removed or replaced.
                foreach (var x in _TrackedBuffs.Where(x => x.Duration > 0 && x.BuffEnded == DateTime.MinValue && (timestamp.Subtract(x.Timestamp).TotalSeconds > x.Duration + 2.5)))
                    x.BuffEnded = timestamp;
            }
        }

        public void RemoveExpiredBuffEntries(DateTime currentTimestamp, int GracePeriod)
        {
            // MinValue is passed through rather than offset, since subtracting from it would fall
            // outside the DateTime range. Example: current 12:00:30, grace 10 gives 12:00:20, and
            // entries that ended before then are deleted.
            var compareDate = currentTimestamp == DateTime.MinValue ? DateTime.MinValue : currentTimestamp.AddSeconds(0 - GracePeriod);

            lock (_TrackedBuffs)
            {
                // ToList takes a snapshot so Remove does not change the list while it is being
                // enumerated.
                foreach (var old in _TrackedBuffs.Where(x => x.BuffEnded != DateTime.MinValue && x.BuffEnded < compareDate).ToList())
                    _TrackedBuffs.Remove(old);
            }

            lock (_UntrackedBuffs)
            {
                // Untracked entries without a duration last 5 s past compareDate; those with one
                // last Duration seconds. Example: Duration 15, grace 10, started 12:00:00: removed
                // once the current time passes 12:00:25.
                _UntrackedBuffs.RemoveAll(x => x.Duration <= 0 && compareDate.Subtract(x.Timestamp).TotalSeconds > 5);
                _UntrackedBuffs.RemoveAll(x => x.Duration > 0 && compareDate.Subtract(x.Timestamp).TotalSeconds > x.Duration);
            }
        }

        /// <summary>
        /// The two lists are cleared under separate locks, one after the other.
        /// </summary>
        public void RemoveAllBuffs()
        {
            lock (_TrackedBuffs)
            {
                _TrackedBuffs.Clear();
            }

            lock (_UntrackedBuffs)
            {
                _UntrackedBuffs.Clear();
            }
        }



        /// <summary>
        /// Matches open proc buffs, or ones whose end falls in the same whole second as
        /// currentTimestamp or later, since milliseconds are stripped from both. Example: ended
        /// 10:00:05.900, queried 10:00:05.950 still matches; queried 10:00:06.010 does not. The
        /// entry's TargetID may equal either the given target or the given actor. bDamage picks
        /// BonusDamage; otherwise BonusHealing or BonusDamageTaken.
        /// </summary>
        public List<BuffEntry> GetProcBuffsByIDs(DateTime currentTimestamp, uint ActorID, uint TargetID, bool bDamage)
        {
            List<BuffEntry> list;

            lock (_TrackedBuffs)
            {
                list = _TrackedBuffs.Where(x =>
                                        x.buff != null
                                        && x.buff.proc != null
                                        && (x.BuffEnded == DateTime.MinValue || x.BuffEnded.AddMilliseconds(0 - x.BuffEnded.Millisecond) >= currentTimestamp.AddMilliseconds(0 - currentTimestamp.Millisecond))
                                        && (x.TargetID == TargetID || x.TargetID == ActorID)
                                        && (x.buff.proc.triggertype == TriggerType.Auto || x.buff.proc.triggertype == TriggerType.OnSpellExecute || x.buff.proc.triggertype == TriggerType.pets_spsk)
                                        && (
                                            (bDamage && x.buff.proc.proctype == ProcType.BonusDamage)
                                            ||
                                            (bDamage == false && (x.buff.proc.proctype == ProcType.BonusHealing || x.buff.proc.proctype == ProcType.BonusDamageTaken))
                                           )
                                        ).ToList();
            }

            // get the last buff for each 
            return list.GroupBy(x => new { BuffID = x.BuffID, ActorID = x.ActorID, TargetID = x.TargetID }).Select(x => x.LastOrDefault()).ToList();
        }

        /// <summary>
        /// A closed entry still matches if its whole-second end equals the current second or the
        /// one before. Example: at 10:00:06.300, entries ended anywhere in 10:00:06 or 10:00:05
        /// match. A null procType accepts any proc type; the trigger type must match exactly, and
        /// Target must be set.
        /// </summary>
        public List<BuffEntry> GetActiveProcBuffs(DateTime currentTimestamp, ProcType? procType, TriggerType triggerType)
        {
            List<BuffEntry> list;

            lock (_TrackedBuffs)
            {
                list = _TrackedBuffs.Where(x =>
                                        x.buff != null
                                        && x.buff.proc != null
                                        && x.Target != null
                                        && (x.BuffEnded == DateTime.MinValue
                                            || x.BuffEnded.AddMilliseconds(0 - x.BuffEnded.Millisecond) == currentTimestamp.AddMilliseconds(0 - currentTimestamp.Millisecond)
                                            || x.BuffEnded.AddMilliseconds(0 - x.BuffEnded.Millisecond) == currentTimestamp.AddMilliseconds(0 - currentTimestamp.Millisecond - 1000))
                                        && (procType.HasValue == false || x.buff.proc.proctype == procType)
                                        && (x.buff.proc.triggertype == triggerType)
                                        ).ToList();
            }

            // get the last buff for each 
            return list.GroupBy(x => new { BuffID = x.BuffID, ActorID = x.ActorID, TargetID = x.TargetID }).Select(x => x.LastOrDefault()).ToList();
        }

        /// <summary>
        /// Returns only open GroundAOE entries, ungrouped and in insertion order. BuffID 0 matches
        /// any buff; the proc type is compared as the integer 2 when bHeal is set and 1 otherwise.
        /// </summary>
        public List<BuffEntry> GetGroundAOEBuffs(DateTime currentTimestamp, uint BuffID, bool bHeal)
        {
            List<BuffEntry> list;

            lock (_TrackedBuffs)
            {
                list = _TrackedBuffs.
                                Where(x => x.buff != null
                                    && x.buff.proc != null
                                    && x.buff.proc.triggertype == TriggerType.GroundAOE
                                    && x.BuffEnded == DateTime.MinValue
                                    && (BuffID == 0 || x.BuffID == BuffID)
                                    && (int)x.buff.proc.proctype == (bHeal ? 2 : 1)
                                    ).ToList();
            }

            return list;
        }

        public List<BuffEntry> GetBuffForCombatant(uint ActorID, uint TargetID, DateTime timestamp, uint BuffID, int GracePeriod)
        {
            // For these unsigned IDs, "<= 0" means zero.
            if (TargetID <= 0 || BuffID <= 0)
                return new List<BuffEntry>();

            List<BuffEntry> list;

            lock (_TrackedBuffs)
            {
                // ActorID 0 acts as a wildcard, but only for entries that started within 3 s
                // either side of timestamp. Closed entries match while BuffEnded plus GracePeriod
                // is after timestamp. Example: ended 10:00:00, grace 5: included at 10:00:04,
                // excluded at 10:00:05.
                list = _TrackedBuffs.Where(x =>
                                        x.buff != null &&
                                        x.BuffID == BuffID &&
                                        x.TargetID == TargetID &&
                                        (x.ActorID == ActorID || (ActorID == 0 && Math.Abs(x.Timestamp.Subtract(timestamp).TotalSeconds) < 3))
                                        && (x.BuffEnded == DateTime.MinValue || x.BuffEnded.AddSeconds(GracePeriod) > timestamp)
                                        ).ToList();
            }

            return list.GroupBy(x => new { BuffID = x.BuffID, ActorID = x.ActorID, TargetID = x.TargetID }).Select(x => x.LastOrDefault()).ToList();

        }

        /// <summary>
        /// Same rules as GetBuffForCombatant, but returns the newest entry for every buff on the
        /// target rather than for one BuffID.
        /// </summary>
        public List<BuffEntry> GetAllBuffsForCombatant(uint ActorID, uint TargetID, DateTime timestamp, int GracePeriod)
        {
            if (TargetID <= 0)
                return new List<BuffEntry>();

            List<BuffEntry> list;

            lock (_TrackedBuffs)
            {
                list = _TrackedBuffs.Where(x =>
                                        x.buff != null &&
                                        x.TargetID == TargetID &&
                                        (x.ActorID == ActorID || (ActorID == 0 && Math.Abs(x.Timestamp.Subtract(timestamp).TotalSeconds) < 3))
                                        && (x.BuffEnded == DateTime.MinValue || x.BuffEnded.AddSeconds(GracePeriod) > timestamp)
                                        ).ToList();
            }

            return list.GroupBy(x => new { BuffID = x.BuffID, ActorID = x.ActorID, TargetID = x.TargetID }).Select(x => x.LastOrDefault()).ToList();
        }

        public List<BuffEntry> GetDoTBuffOnTarget(uint CombatantID, DateTime timestamp, bool bHeal)
        {
            List<BuffEntry> list;

            lock (_TrackedBuffs)
            {
                // Keeps DoT or HoT entries on the combatant that started at or before timestamp
                // and are open or ended at most 1.5 s earlier. They must also have ticks left and
                // a last tick more than 2.5 s before timestamp. bHeal selects OnSpellPerform (HoT)
                // over DoT.
                list = _TrackedBuffs.Where(x =>
                                        x.buff != null
                                        && x.TargetID == CombatantID
                                        && x.Timestamp <= timestamp
                                        && (x.BuffEnded == DateTime.MinValue || x.BuffEnded.AddSeconds(1.5) >= timestamp)
                                        && x.dot != null && x.dot.max_tick_count > x.dot.tick_count && x.dot.lastticktime.AddMilliseconds(2500) < timestamp
                                        && ((x.buff.proc.triggertype == TriggerType.OnSpellPerform && bHeal) || (x.buff.proc.triggertype == TriggerType.DoT && !bHeal)) // DoT tick or HoT tick
                                        ).ToList();
            }

            return list.GroupBy(x => new { BuffID = x.BuffID, ActorID = x.ActorID, TargetID = x.TargetID }).Select(x => x.LastOrDefault()).ToList();
        }

        public bool HasUntrackedEntry(uint ActorID, uint TargetID, uint BuffID, DateTime timestamp)
        {
            // Zero in any ID gives false without searching the list.
            if (ActorID <= 0 || TargetID <= 0 || BuffID <= 0)
                return false;

            lock (_UntrackedBuffs)
            {
                return _UntrackedBuffs.Any(x => x.buff != null && x.BuffID == BuffID && x.ActorID == ActorID && x.TargetID == TargetID);
            }
        }

        public BuffEntry GetSingleUntrackedBuff(uint BuffID, DateTime timestamp)
        {
            // Only BuffID is matched; actor and target are not considered.
            if (BuffID <= 0)
                return null;

            BuffEntry result = null;

            lock (_UntrackedBuffs)
            {
                // Null when there is no match; with two or more entries with this BuffID the
                // newest is returned.
                result = _UntrackedBuffs.Where(x => x.BuffID == BuffID).LastOrDefault();
            }

            return result;
        }

        public List<BuffEntry> GetEffectBuffsForCombatants(uint ActorID, uint TargetID, DateTime timestamp, int SecondsOffset)
        {
            // A zero ID disables its half of the match; both zero returns an empty list.
            if (ActorID <= 0 && TargetID <= 0)
                return new List<BuffEntry>();

            List<BuffEntry> list;

            lock (_TrackedBuffs)
            {
                // Skips Ability-sourced entries and keeps effect buffs where either given ID
                // appears as actor or target. They must have started strictly before timestamp,
                // and a closed one counts if it ended at or after timestamp plus SecondsOffset, so
                // a negative offset reaches back in time.
                list = _TrackedBuffs.Where(x =>
                                        x.Source != BuffEntry.BuffSource.Ability
                                        && x.buff != null
                                        && x.buff.effects.Any()
                                        && ((ActorID > 0 && (x.TargetID == ActorID || x.ActorID == ActorID )) || (TargetID > 0 && (x.TargetID == TargetID || x.ActorID == TargetID)))
                                        && x.Timestamp < timestamp
                                        && (x.BuffEnded == DateTime.MinValue || x.BuffEnded >= (timestamp.AddSeconds(SecondsOffset)))
                                        ).ToList();
            }

            // FirstOrDefault keeps the oldest entry per key, unlike the other queries.
            return list.GroupBy(x => new { BuffID = x.BuffID, ActorID = x.ActorID, TargetID = x.TargetID }).Select(x => x.FirstOrDefault()).ToList();
        }

        public decimal GetPlayerCritBuffPercent(DateTime timestamp, uint TargetID)
        {
            IList<BuffEntry> list;

            lock (_TrackedBuffs)
            {
                // Active here means started strictly before timestamp and either open or ended
                // strictly after it.
                list = _TrackedBuffs.Where(x =>
                                        x.buff != null
                                        && x.buff.effects.Any(y => y.type == EffectType.CriticalHitRate)
                                        && x.TargetID == TargetID
                                        && x.Timestamp < timestamp
                                        && (x.BuffEnded == DateTime.MinValue || x.BuffEnded > timestamp)
                                        ).ToList();
            }

            list = list.GroupBy(x => new { BuffID = x.BuffID, ActorID = x.ActorID, TargetID = x.TargetID }).Select(x => x.LastOrDefault()).ToList();

            decimal result = 0;

            foreach (var x in list)
            {
                foreach (var effect in x.buff.effects.Where(effect => effect.type == EffectType.CriticalHitRate))
                {
                    // For BuffID 100 on a Target with jobid 20 or 2, each crit effect adds a fixed
                    // 30 in place of its own amount.
                    if (x.BuffID == 100 && x.Target != null && (x.Target.jobid == 20 || x.Target.jobid == 2))
                        result += 30;
                    else
                        result += effect.amount;
                }
            }

            // Percent points become a fraction: amounts 10 and 20 sum to 30 and return 0.3; no
            // matching buffs return 0.
            return result / 100;
        }
    }
}
