/*
 * Raises network, combatant, zone, player-stats, party and effect events to the delegates assigned
 * to its public fields. Each internal On method starts its delegate with BeginInvoke, so the
 * delegate runs on a thread-pool thread and the raising code does not wait for it. Every such call
 * finishes in the shared DelegateCallback, which ends it through reflection and traces any
 * exception the delegate threw. Because the calls are asynchronous, two events raised one after
 * the other may be handled concurrently and in either order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;

namespace FFXIV_ACT_Plugin.Memory
{
    public class DataSubscriptions
    {
        public enum SubscriptionType
        { 
            BuffAdded = 0x8,
            BuffRemoved = 0x9,
        }

        public delegate void NetworkReceivedDelegate(string connection, long epoch, byte[] message);
        /// <summary>
        /// These are public fields, so subscribers assign them directly; a null field means no
        /// subscriber, and the matching On method then does nothing.
        /// </summary>
        public NetworkReceivedDelegate NetworkReceived;

        public delegate void NetworkSentDelegate(string connection, long epoch, byte[] message);
        public NetworkSentDelegate NetworkSent;
        
        public delegate void CombatantAddedDelegate(object Combatant);
        public CombatantAddedDelegate CombatantAdded;

        public delegate void CombatantRemovedDelegate(object Combatant);
        public CombatantRemovedDelegate CombatantRemoved;

        public delegate void ZoneChangedDelegate(int ZoneID, string ZoneName);
        public ZoneChangedDelegate ZoneChanged;
        
        public delegate void PlayerStatsChangedDelegate(object playerStats);
        public PlayerStatsChangedDelegate PlayerStatsChanged;

        public delegate void PartyListChangedDelegate(List<uint> partyList);
        public PartyListChangedDelegate PartyListChanged;

        public delegate void EffectAddedDelegate(object effect);
        public EffectAddedDelegate EffectAdded;

        public delegate void EffectRemovedDelegate(object effect);
        public EffectRemovedDelegate EffectRemoved;

        /// <summary>
        /// The ?. operator reads the field once, so clearing it between the check and the call
        /// cannot cause a null call; the delegate gets the same array reference, not a copy.
        /// </summary>
        internal void OnNetworkReceived(string connection, long epoch, byte[] message) 
            => NetworkReceived?.BeginInvoke(connection, epoch, message, DelegateCallback, null);

        internal void OnNetworkSent(string connection, long epoch, byte[] message) 
            => NetworkSent?.BeginInvoke(connection, epoch, message, DelegateCallback, null);
        
        internal void OnCombatantAdded(object Combatant) 
            => CombatantAdded?.BeginInvoke(Combatant, DelegateCallback, null);

        internal void OnCombatantRemoved(object Combatant) 
            => CombatantRemoved?.BeginInvoke(Combatant, DelegateCallback, null);

        internal void OnZoneChanged(int ZoneID, string ZoneName) 
            => ZoneChanged?.BeginInvoke(ZoneID, ZoneName, DelegateCallback, null);
        
        internal void OnPlayerStatsChanged(object playerStats) 
            => PlayerStatsChanged?.BeginInvoke(playerStats, DelegateCallback, null);
        
        /// <summary>
        /// The list is passed by reference and the delegate runs later on another thread, so the
        /// delegate sees the list as it is when the delegate runs.
        /// </summary>
        internal void OnPartyListChanged(List<uint> partyList) 
            => PartyListChanged?.BeginInvoke(partyList, DelegateCallback, null);
        
        internal void OnEffectAdded(object effect)
            => EffectAdded?.BeginInvoke(effect, DelegateCallback, null);

        internal void OnEffectRemoved(object effect)
            => EffectRemoved?.BeginInvoke(effect, DelegateCallback, null);
        
        /// <summary>
        /// Every BeginInvoke must be paired with an EndInvoke to complete the call. Reflection is
        /// used because one callback serves all delegate types. A handler's exception surfaces
        /// here, wrapped by Invoke, and is traced rather than rethrown on the pool thread.
        /// </summary>
        private void DelegateCallback(IAsyncResult ar)
        {
            // The cast relies on the IAsyncResult coming from a delegate's BeginInvoke, which
            // yields an AsyncResult that carries the delegate that was called.
            Object d = (ar as AsyncResult).AsyncDelegate;
            try
            {
                // EndInvoke takes any ref or out arguments before the IAsyncResult; none of these
                // delegates have any, so a one-element array matches.
                d.GetType().GetMethod("EndInvoke").Invoke(d, new object[] { ar });
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception in DataSubscriptions: " + ex, "FFXIV_ACT_Plugin");
            }
        }
    }
}
