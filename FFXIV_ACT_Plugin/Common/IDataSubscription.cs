/*
 * Declares the delegate types and the event interface through which listeners receive raw network
 * traffic, combatant, player, zone, party and process changes, and both raw and parsed log lines.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace FFXIV_ACT_Plugin.Common
{
    /// <summary>
    /// Has the same shape as NetworkSent (connection, epoch value, message bytes), so one handler
    /// method can serve both events.
    /// </summary>
    public delegate void NetworkReceivedDelegate(string connection, long epoch, byte[] message);

    public delegate void NetworkSentDelegate(string connection, long epoch, byte[] message);

    /// <summary>
    /// Combatants and player stats arrive typed as object, so a listener must cast them to the type
    /// it expects.
    /// </summary>
    public delegate void CombatantAddedDelegate(object Combatant);

    public delegate void CombatantRemovedDelegate(object Combatant);

    public delegate void PrimaryPlayerDelegate();

    public delegate void ZoneChangedDelegate(uint ZoneID, string ZoneName);

    public delegate void PlayerStatsChangedDelegate(object playerStats);

    /// <summary>
    /// The party size is passed beside the id list rather than derived from it.
    /// </summary>
    public delegate void PartyListChangedDelegate(ReadOnlyCollection<uint> partyList, int partySize);

    public delegate void LogLineDelegate(uint EventType, uint Seconds, string logline);

    public delegate void ParsedLogLineDelegate(uint sequence, int messagetype, string message);

    public delegate void ProcessChangedDelegate(Process process);

    /// <summary>
    /// The events other plug-ins subscribe to. Each listener is called on a thread-pool thread.
    /// </summary>
    public interface IDataSubscription
    {
        event NetworkReceivedDelegate NetworkReceived;
        event NetworkSentDelegate NetworkSent;
        event CombatantAddedDelegate CombatantAdded;
        event CombatantRemovedDelegate CombatantRemoved;
        event PrimaryPlayerDelegate PrimaryPlayerChanged;
        event ZoneChangedDelegate ZoneChanged;
        event PlayerStatsChangedDelegate PlayerStatsChanged;
        event PartyListChangedDelegate PartyListChanged;
        event LogLineDelegate LogLine;
        event ParsedLogLineDelegate ParsedLogLine;
        event ProcessChangedDelegate ProcessChanged;
    }
}
