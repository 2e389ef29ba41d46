/*
 * Declares a short-lived store of skill log entries that later lines look up and match by
 * timestamp, actor and target names. Damage-shield heal lines are kept apart and looked up by
 * target and actor IDs; both sets can be trimmed by age or cleared.
 */
using System;
using System.Collections.Generic;

namespace FFXIV_ACT_Plugin.Parse
{
	public interface ISkillHistory
	{
		void AddHealForDamageShield(LogEntry entry);
		LogEntry GetHealEntryForDamageShield(uint TargetID, uint ActorID);
		void AddSkillEntry(LogEntry entry);
		LogEntry GetCandidateStunSkill(DateTime timestamp, string targetname);
		LogEntry GetProcAutoattack(DateTime timestamp, string actorname, string targetname);
		IList<LogEntry> GetCandidateHealSkills(DateTime timestamp, string actorname);
		void RemoveAllSkillEntries();
		void RemoveSkillEntriesByDuration(DateTime currentTimestamp, int seconds);
		void RemoveHealEntriesByDuration(DateTime currentTimestamp, int seconds);
		DateTime LastFlushEvent { get; set; }
	}
}
