/*
 * Forwards each IActWrapper member to the host tracker. Calls go to the host's main window, the
 * Miss, NoDamage and Death values come from CombatAction's statics, and the character name comes
 * from the host globals.
 */
using System;
using System.Collections.Generic;
using Advanced_Combat_Tracker;

namespace FFXIV_ACT_Plugin.Common
{
    /// <summary>
    /// IActWrapper over the host's main window.
    /// </summary>
    public class ActWrapper : IActWrapper
    {
        /// <summary>
        /// Read from ActGlobals on every access rather than stored, so each call reaches whatever
        /// main window the host holds at that moment.
        /// </summary>
        private static FormActMain Host => ActGlobals.oFormActMain;

        public long Miss => CombatAction.Miss;
        public long NoDamage => CombatAction.NoDamage;
        public long Death => CombatAction.Death;

        public bool InCombat => Host.InCombat;
        public int GlobalTimeSorter => Host.GlobalTimeSorter;
        public string CharName => ActGlobals.charName;

        /// <summary>
        /// Returns the host's answer unchanged.
        /// </summary>
        public bool SetEncounter(DateTime time, string attacker, string victim) => Host.SetEncounter(time, attacker, victim);

        public void AddCombatAction(int swingType, bool critical, string special, long damage, DateTime time, int timeSorter, string attackType, string attacker, string damageType, string victim, Dictionary<string, object> tags)
            => Host.AddCombatAction(swingType, critical, special, damage, time, timeSorter, attackType, attacker, damageType, victim, tags);

        public void ChangeZone(string zoneName) => Host.ChangeZone(zoneName);

        public void EndCombat(bool export) => Host.EndCombat(export);

        public void ActCommands(string command) => Host.ActCommands(command);
    }
}
