/*
 * Declares a combatant registry that maps IDs and names to Combatant objects and tracks the
 * current zone, the current player and the party list. It also exposes potency math that scales a
 * base potency by buffs active on actor and target. Live and import parsing are kept apart through
 * separate zone IDs and bImport/isImport flags.
 */
using System;
using System.Collections.Generic;
using FFXIV_ACT_Plugin.Resource.Abilities;

namespace FFXIV_ACT_Plugin.Parse
{
	public interface ICombatantHistory
	{
		Combatant GetCombatant(uint CombatantID);
		/// <summary>
		/// Returns the adjusted potency as a decimal; the out parameter carries a text description
		/// of the effects applied alongside it.
		/// </summary>
		decimal CalculatePotencyBuffEffect(decimal basePotency,
				Combatant actor,
				Combatant target,
				string skillname,
				Ability skill,
				Proc proc,
				DateTime timestamp,
				int SecondsOffset,
				SwingTypeEnum swingtype, 
				uint zoneid, 
				out string effects);

		void RecalculateCombatantPotency(LogEntry entry);
		string GetCurrentPlayerName(bool bImport);
		Combatant GetFullCombatant(string name);
		decimal GetBaseAmountDamage(LogEntry entry);
		Combatant GetCombatant(string name);
		bool CheckParseFilter(LogEntry entry);
		void ResetPotencyData(bool isImport);

		uint CurrentZoneID { get; set; }
		uint ImportZoneID { get; set; }
		void SetCurrentPlayer(bool bImport, uint PlayerID, string Name);
		void AddCombatant(uint id, string name, byte jobid, byte level, uint max_hp, uint max_mp, uint owner_id, string worldname);
		void RemoveCombatant(uint id);
		void SetCurrentPartyList(int newPartyCount, List<uint> newPartyList);
	}
}
