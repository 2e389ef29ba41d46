// Stand-in for the host tracker's combat records and log-line events (see IActPluginV1.cs): only
// the members the plug-in calls, encounters and combat actions kept in memory.
using System;
using System.Collections.Generic;

namespace Advanced_Combat_Tracker
{
    /// <summary>
    /// One log line handed to the plug-ins; a plug-in may replace the line shown and set its type.
    /// </summary>
    public class LogLineEventArgs : EventArgs
    {
        public LogLineEventArgs(string logLine)
        {
            LogLine = logLine;
        }

        public string LogLine { get; set; }

        public int DetectedType { get; set; }
    }

    public delegate void LogLineEventDelegate(bool isImport, LogLineEventArgs logInfo);

    public delegate void LogFileChangedDelegate(bool isImport, string newLogFileName);

    /// <summary>
    /// One recorded swing. The damage field holds the amount or one of the special values below.
    /// </summary>
    public class CombatAction
    {
        public const long Miss = -1;
        public const long NoDamage = -2;
        public const long Death = -3;

        public int SwingType;
        public bool Critical;
        public string Special;
        public long Damage;
        public DateTime Time;
        public int TimeSorter;
        public string AttackType;
        public string Attacker;
        public string DamageType;
        public string Victim;
        public Dictionary<string, object> Tags;
    }

    public class EncounterData
    {
        public string ZoneName;
        public DateTime StartTime;
        public DateTime EndTime;
        public List<CombatAction> Actions { get; } = new List<CombatAction>();
    }
}
