/*
 * Hands each event to every subscriber on its own asynchronous call, so handlers never run on the
 * caller's thread and never wait for each other. Each On method reads the event's invocation list
 * and starts each handler separately with BeginInvoke, passing DelegateCallback as the completion
 * callback. Combatant and player arguments go through Clone once, and the party list is copied
 * once, before dispatch, and that one result is shared by all handlers of the call.
 * DelegateCallback ends every call and writes any handler exception to Trace.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace FFXIV_ACT_Plugin.Memory
{
    public class DataSubscription : Common.IDataSubscription
    {
        public event Common.NetworkReceivedDelegate NetworkReceived;
        public void OnNetworkReceived(string connection, long epoch, byte[] message)
        {
            // A null event field means no subscribers, so nothing is started. Each handler is
            // taken from the invocation list because BeginInvoke throws on a delegate with more
            // than one target.
            if (NetworkReceived != null)
                foreach (Delegate del in NetworkReceived.GetInvocationList())
                {
                    // Any list entry that is not this delegate type is skipped instead of stopping
                    // the loop.
                    var c = del as Common.NetworkReceivedDelegate;
                    if (c == null)
                        continue;
                    // The message array goes to every handler as it is, so all handlers and the
                    // caller share the same byte array while the calls run.
                    c.BeginInvoke(connection, epoch, message, DelegateCallback, null);
                }
        }

        public event Common.NetworkSentDelegate NetworkSent;
        public void OnNetworkSent(string connection, long epoch, byte[] message)
        {
            if (NetworkSent != null)
                foreach (Delegate del in NetworkSent.GetInvocationList())
                {
                    var c = del as Common.NetworkSentDelegate;
                    if (c == null)
                        continue;
                    c.BeginInvoke(connection, epoch, message, DelegateCallback, null);
                }
        }

        public event Common.CombatantAddedDelegate CombatantAdded;
        public void OnCombatantAdded(object Combatant)
        {
            if (CombatantAdded != null)
            {
                // Clone runs once, before any handler starts, and its result goes to all handlers
                // of this call. A null argument or one that is not a Combatant throws here, in the
                // caller, and no handler is started.
                Common.Models.Combatant c = ((Common.Models.Combatant)Combatant).Clone();
                foreach (Delegate del in CombatantAdded.GetInvocationList())
                {
                    var d = del as Common.CombatantAddedDelegate;
                    if (d == null)
                        continue;
                    d.BeginInvoke(c, DelegateCallback, null);
                }
            }
        }
        
        public event Common.CombatantRemovedDelegate CombatantRemoved;
        public void OnCombatantRemoved(object Combatant)
        {
            if (CombatantRemoved != null)
            {
                // Works as in OnCombatantAdded: one Clone result shared by every handler, and a
                // bad argument throws before any dispatch.
                Common.Models.Combatant c = ((Common.Models.Combatant)Combatant).Clone();
                foreach (Delegate del in CombatantRemoved.GetInvocationList())
                {
                    var d = del as Common.CombatantRemovedDelegate;
                    if (d == null)
                        continue;
                    d.BeginInvoke(c, DelegateCallback, null);
                }
            }
        }
        
        public event Common.PrimaryPlayerDelegate PrimaryPlayerChanged;
        public void OnPrimaryPlayerChanged()
        {
            if (PrimaryPlayerChanged != null)
                foreach (Delegate del in PrimaryPlayerChanged.GetInvocationList())
                {
                    var c = del as Common.PrimaryPlayerDelegate;
                    if (c == null)
                        continue;
                    // With no arguments, BeginInvoke takes only the callback and its state object.
                    c.BeginInvoke(DelegateCallback, null);
                }
        }

        public event Common.ZoneChangedDelegate ZoneChanged;
        public void OnZoneChanged(uint ZoneID, string ZoneName)
        {
            if (ZoneChanged != null)
                foreach (Delegate del in ZoneChanged.GetInvocationList())
                {
                    var c = del as Common.ZoneChangedDelegate;
                    if (c == null)
                        continue;
                    c.BeginInvoke(ZoneID, ZoneName, DelegateCallback, null);
                }
        }

        public event Common.PlayerStatsChangedDelegate PlayerStatsChanged;
        public void OnPlayerStatsChanged(object playerStats)
        {
            if (PlayerStatsChanged != null)
            {
                // A null argument or one that is not a Player throws here, before any handler
                // runs.
                Common.Models.Player p = ((Common.Models.Player)playerStats).Clone();
                foreach (Delegate del in PlayerStatsChanged.GetInvocationList())
                {
                    var d = del as Common.PlayerStatsChangedDelegate;
                    if (d == null)
                        continue;
                    d.BeginInvoke(p, DelegateCallback, null);
                }
            }
        }

        public event Common.PartyListChangedDelegate PartyListChanged;
        public void OnPartyListChanged(System.Collections.ObjectModel.ReadOnlyCollection<uint> partyList, int partySize)
        {
            if (PartyListChanged != null)
            {
                // ToList copies the ids into a new list, so later changes to the collection behind
                // partyList do not reach handlers. A null partyList throws ArgumentNullException
                // here.
                System.Collections.ObjectModel.ReadOnlyCollection<uint> p = Enumerable.ToList(partyList).AsReadOnly();
                foreach (Delegate del in PartyListChanged.GetInvocationList())
                {
                    var d = del as Common.PartyListChangedDelegate;
                    if (d == null)
                        continue;
                    d.BeginInvoke(p, partySize, DelegateCallback, null);
                }
            }
        }
        
        public event Common.LogLineDelegate LogLine;
        public void OnLogLine(uint EventType, uint Seconds, string logline)
        {
            if (LogLine != null)
                foreach (Delegate del in LogLine.GetInvocationList())
                {
                    var c = del as Common.LogLineDelegate;
                    if (c == null)
                        continue;
                    c.BeginInvoke(EventType, Seconds, logline, DelegateCallback, null);
                }
        }
        
        public event Common.ParsedLogLineDelegate ParsedLogLine;
        public void OnParsedLogLine(uint sequence, int eventType, string message)
        {
            if (ParsedLogLine != null)
                foreach (Delegate del in ParsedLogLine.GetInvocationList())
                {
                    var c = del as Common.ParsedLogLineDelegate;
                    if (c == null)
                        continue;
                    c.BeginInvoke(sequence, eventType, message, DelegateCallback, null);
                }
        }

        public event Common.ProcessChangedDelegate ProcessChanged;
        public void OnProcessChanged(Process process)
        {
            if (ProcessChanged != null)
                foreach (Delegate del in ProcessChanged.GetInvocationList())
                {
                    var c = del as Common.ProcessChangedDelegate;
                    if (c == null)
                        continue;
                    // The Process object is passed without copying, so all handlers share it.
                    c.BeginInvoke(process, DelegateCallback, null);
                }
        }

        /// <summary>
        /// Runs on a thread-pool thread as each handler finishes. Exceptions must not leave this
        /// method, because an unhandled exception on a thread-pool thread ends the process.
        /// </summary>
        private void DelegateCallback(IAsyncResult ar)
        {
            // AsyncResult holds the single-target delegate that BeginInvoke was called on. That
            // delegate is needed to call its matching EndInvoke.
            var del = ((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate;
            try
            {
                // EndInvoke is found by reflection so this one callback serves every delegate
                // type. It completes the call and rethrows any exception the handler threw,
                // wrapped in a TargetInvocationException.
                del.GetType().GetMethod("EndInvoke").Invoke(del, new object[] { ar });
            }
            catch (Exception ex)
            {
                // Newlines in the exception text are replaced with spaces so each failure is
                // written as a single trace line.
                Trace.WriteLine("Exception in DataSubscription.  Caller Type: [" +
                    del.GetType().FullName +
                    "].  Please pass this error to the plugin authors: " +
                    ex.ToString().Replace(Environment.NewLine, " "));
            }
        }
    }
}
