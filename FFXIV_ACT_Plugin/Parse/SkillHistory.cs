/*
 * Keeps recent skill log entries so later lines with the same timestamp can be matched back to the
 * skill that caused them. A second list holds heal lines whose skill grants a damage-shield buff,
 * looked up by target and actor ID. Every lookup filters on exact timestamp or IDs, skips entries
 * already marked applied, and prefers the highest TimeInterval. Callers trim both lists by age or
 * clear them together.
 */
using FFXIV_ACT_Plugin.Resource;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FFXIV_ACT_Plugin.Parse
{
	public class SkillHistory : ISkillHistory
	{
		private readonly IResourceData _resourceData;
		public SkillHistory(IResourceData resourceData)
		{
			_resourceData = resourceData;
		}

		private List<LogEntry> m_SkillHistory = new List<LogEntry>();
		private List<LogEntry> m_DamageShieldHealLines = new List<LogEntry>();
		public DateTime LastFlushEvent { get; set; }

		public void AddSkillEntry(LogEntry entry)
		{
			m_SkillHistory.Add(entry);
		}

		public void AddHealForDamageShield(LogEntry entry)
		{
			// A null skill makes the comparison false, so entries without a skill are never
			// stored.
			if (entry.skill?.buffs.Any(x => x.damageshield) == true)
			{
				m_DamageShieldHealLines.Add(entry);
			}
		}

		public void RemoveSkillEntriesByDuration(DateTime currentTimestamp, int seconds)
		{
			// ToList snapshots the matches first, since removing from a List while enumerating it
			// throws. With current 12:00:30 and seconds 10, entries before 12:00:20 go and one at
			// exactly 12:00:20 stays.
			foreach (LogEntry line in m_SkillHistory.Where(x => x.Timestamp < (currentTimestamp.AddSeconds(-seconds))).ToList())
			{
				m_SkillHistory.Remove(line);
			}
		}
		public void RemoveAllSkillEntries()
		{
			m_SkillHistory.Clear();
			m_DamageShieldHealLines.Clear();
			// Resetting to MinValue makes the next flush compare against the earliest possible
			// time.
			LastFlushEvent = DateTime.MinValue;
		}

		public void RemoveHealEntriesByDuration(DateTime currentTimestamp, int seconds)
		{
			// Drops heal lines whose timestamp plus five seconds is earlier than currentTimestamp.
			foreach (LogEntry line in m_DamageShieldHealLines.Where(x => (x.Timestamp).AddSeconds(5) < currentTimestamp).ToList())
			{
				m_DamageShieldHealLines.Remove(line);
			}
		}

		public IQueryable<LogEntry> GetSkillsForTimestamp(DateTime timestamp)
		{
			// Only entries with a skill and the exact timestamp, highest TimeInterval first,
			// returned as an in-memory queryable.
			return m_SkillHistory.Where(x => x.skill != null && x.Timestamp == timestamp).OrderByDescending(x => x.TimeInterval).AsQueryable();
		}

		public IList<LogEntry> GetCandidateHealSkills(DateTime timestamp, string actorname)
		{
			return m_SkillHistory.Where(x => !x.IsHealApplied && x.actor == actorname && x.Timestamp == timestamp).OrderByDescending(x => x.TimeInterval).ToList();
		}

		public LogEntry GetCandidateStunSkill(DateTime timestamp, string targetname)
		{
			// Looks for an unapplied damaging Ability at this timestamp whose actor is not the
			// named target; returns null when none matches.
			return m_SkillHistory.Where(x => x.skill != null && x.Timestamp == timestamp && !x.IsDmgApplied && x.swingtype == SwingTypeEnum.Ability && x.actor != targetname && x.skill.damage != null).OrderByDescending(x => x.TimeInterval).FirstOrDefault();
		}

		public LogEntry GetProcAutoattack(DateTime timestamp, string actorname, string targetname)
		{
			return m_SkillHistory.Where(x => x.Timestamp == timestamp && x.actor == actorname && x.target == targetname && !x.IsDmgApplied && x.swingtype == SwingTypeEnum.Autoattack).OrderByDescending(x => x.TimeInterval).FirstOrDefault();
		}

		public LogEntry GetHealEntryForDamageShield(uint TargetID, uint ActorID)
		{
			// Returns null when every matching heal line is already marked as applied.
			return m_DamageShieldHealLines.Where(x => x.TargetID == TargetID && x.ActorID == ActorID && !x.IsDamageShieldApplied).OrderByDescending(x => x.TimeInterval).FirstOrDefault();
		}
	}
}
