using System;
using System.Collections.Generic;

namespace FFXIV_ACT_Plugin.Common
{
    /// <summary>
    /// The host tracker's encounter and combat action calls, as the parser reports combat data.
    /// </summary>
    public interface IActWrapper
    {
        /// <summary>
        /// Special damage values the host counts apart from an amount.
        /// </summary>
        long Miss { get; }
        long NoDamage { get; }
        long Death { get; }

        bool InCombat { get; }
        int GlobalTimeSorter { get; }
        string CharName { get; }

        bool SetEncounter(DateTime time, string attacker, string victim);
        void AddCombatAction(int swingType, bool critical, string special, long damage, DateTime time, int timeSorter, string attackType, string attacker, string damageType, string victim, Dictionary<string, object> tags);
        void ChangeZone(string zoneName);
        void EndCombat(bool export);
        void ActCommands(string command);
    }
}
