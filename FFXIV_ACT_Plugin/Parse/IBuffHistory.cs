/*
 * Declares the operations of a buff history that records BuffEntry items and answers lookups by
 * actor ID, target ID, buff ID and timestamp. Callers add and remove entries as buffs start and
 * end, and query active buffs, proc buffs, ground AOE buffs and DoT/HoT buffs for a moment in
 * time. Separate calls expire entries by grace period, purge by timestamp, or clear everything.
 */
using System;
using System.Collections.Generic;
using FFXIV_ACT_Plugin.Resource.Abilities;

namespace FFXIV_ACT_Plugin.Parse
{
	public interface IBuffHistory
	{
		List<BuffEntry> GetBuffForCombatant(uint ActorID, uint TargetID, DateTime timestamp, uint BuffID, int GracePeriod);
		void AddBuffWithIDs(BuffEntry entry);
		void RemoveBuffWithIDs(uint ActorID, uint TargetID, uint BuffID, DateTime timestamp);
		bool HasUntrackedEntry(uint ActorID, uint TargetID, uint BuffID, DateTime timestamp);
		List<BuffEntry> GetProcBuffsByIDs(DateTime currentTimestamp, uint ActorID, uint TargetID, bool bDamage);
		decimal GetPlayerCritBuffPercent(DateTime timestamp, uint TargetID);
		List<BuffEntry> GetEffectBuffsForCombatants(uint ActorID, uint TargetID, DateTime timestamp, int SecondsOffset);
		/// <summary>
		/// Read-write percentage kept on the history itself rather than on any single BuffEntry.
		/// </summary>
		decimal EchoBuffPercent { get; set; }
		List<BuffEntry> GetGroundAOEBuffs(DateTime currentTimestamp, uint BuffID, bool bHeal);
		BuffEntry GetSingleUntrackedBuff(uint BuffID, DateTime timestamp);
		List<BuffEntry> GetActiveProcBuffs(DateTime currentTimestamp, ProcType? procType, TriggerType triggerType);
		List<BuffEntry> GetDoTBuffOnTarget(uint CombatantID, DateTime timestamp, bool bHeal);
		List<BuffEntry> GetAllBuffsForCombatant(uint ActorID, uint TargetID, DateTime timestamp, int GracePeriod);
		void RemoveAllBuffs();
		void PurgeBuffEntries(DateTime timestamp);
		void RemoveExpiredBuffEntries(DateTime currentTimestamp, int GracePeriod);
	}
}
