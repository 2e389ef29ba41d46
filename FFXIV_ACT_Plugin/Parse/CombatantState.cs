/*
 * Per-combatant store of recent action effects, status effects, simulated damage state, deferred
 * ticks and casts, plus the identity fields used for naming and parse filtering. The lists are
 * exposed for callers to fill. Clean prunes each list by age relative to a caller-supplied
 * timestamp, and Reset empties them all. Expiry windows are in milliseconds: a 5 s grace for
 * statuses, simulated damage and deferred events, 35 s for action effects and 10 s for casts.
 * Expired deferred events are handed to the DoT simulator as they are removed.
 */
using FFXIV_ACT_Plugin.Config;
using FFXIV_ACT_Plugin.Resource.Definitions;
using System;
using System.Collections.Generic;

namespace FFXIV_ACT_Plugin.Parse
{
    public class CombatantState
    {
        private readonly ISettingsMediator _settingsMediator;
        private readonly IDoTSimulator _dotSimulator;
        private readonly int STATUS_TIMEOUT = 5 * 1000;
        private readonly int ACTION_TIMEOUT = 35 * 1000;
        private readonly int CAST_TIMEOUT = 10 * 1000;

        public List<ActionEffect> ActionEffects { get; } = new List<ActionEffect>();

        public List<StatusEffect> StatusEffects { get; } = new List<StatusEffect>();

        public List<SimulatedDamageState> SimulatedDamage { get; } = new List<SimulatedDamageState>();

        public List<DeferredEvent> DeferredEvents { get; } = new List<DeferredEvent>();

        public TrackingState Tracking { get; } = new TrackingState();

        public List<ActionCast> ActionCasts { get; } = new List<ActionCast>();

        public CombatantState(ISettingsMediator settingsMediator, IDoTSimulator dotSimulator)
        {
            _settingsMediator = settingsMediator;
            _dotSimulator = dotSimulator;
        }

        public void Reset()
        {
            ActionEffects.Clear();
            StatusEffects.Clear();
            SimulatedDamage.Clear();
            Tracking.Clear();
            DeferredEvents.Clear();
            ActionCasts.Clear();
        }

        /// <summary>
        /// Prunes every list against the given timestamp, which is the time of the current event
        /// and not the wall clock. Each loop walks backwards so RemoveAt does not shift entries
        /// still to be visited.
        /// </summary>
        public void Clean(EnvironmentState state, DateTime timestamp)
        {
            for (int i = StatusEffects.Count - 1; i >= 0; i--)
            {
                StatusEffect statusEffect = StatusEffects[i];
                // Statuses without a positive Duration are never expired here; only Reset clears
                // them.
                if (statusEffect.Duration > 0)
                {
                    // Removed once more than 5 s past its end: applied at t with Duration 30, it
                    // goes after t + 35 s.
                    if (timestamp.Subtract(statusEffect.Timestamp.AddSeconds(statusEffect.Duration)).TotalMilliseconds > STATUS_TIMEOUT)
                    {
                        StatusEffects.RemoveAt(i);
                    }
                }
            }

            for (int i = SimulatedDamage.Count - 1; i >= 0; i--)
            {
                SimulatedDamageState simulatedDamage = SimulatedDamage[i];
                // No tick seen yet, or an AoEFake or Encounter tick type: age is judged from the
                // application Timestamp alone, allowing 3 s per tick. With MaxTicks 10, the entry
                // is logged and removed after Timestamp + 30 s + 5 s.
                if (simulatedDamage.LastTickTimestamp == DateTime.MinValue || simulatedDamage.TickType == TimeProc.TickType.AoEFake || simulatedDamage.TickType == TimeProc.TickType.Encounter)
                {
                    if (timestamp.Subtract(simulatedDamage.Timestamp.AddSeconds(simulatedDamage.MaxTicks * 3)).TotalMilliseconds > STATUS_TIMEOUT)
                    {
                        _settingsMediator.AddExceptionMessage(timestamp, $"SimulatedDamage Timeout with no ticks/GroundAoE: Removing status {simulatedDamage.StatusId:X2} {simulatedDamage.ActionName} from {simulatedDamage.TargetId:X4}.");
                        SimulatedDamage.RemoveAt(i);
                    }
                }
                else if (simulatedDamage.UsedTicks >= simulatedDamage.MaxTicks)
                {
                    // Every expected tick is used up, so the entry is dropped at once.
                    SimulatedDamage.RemoveAt(i);
                }
                else if (timestamp.Subtract(simulatedDamage.LastTickTimestamp.AddSeconds((simulatedDamage.MaxTicks - simulatedDamage.UsedTicks) * 3)).TotalMilliseconds > STATUS_TIMEOUT)
                {
                    // Ticks have stalled: with 4 of 10 used and the last tick at T, removal comes
                    // after T + 18 s + 5 s.
                    SimulatedDamage.RemoveAt(i);
                }
            }

            for (int i = ActionEffects.Count - 1; i >= 0; i--)
            {
                ActionEffect actionEffect = ActionEffects[i];
                // Action effects live 35 s from their own timestamp.
                if (timestamp.Subtract(actionEffect.Timestamp).TotalMilliseconds > ACTION_TIMEOUT)
                {
                    ActionEffects.RemoveAt(i);
                }
            }

            for (int i = DeferredEvents.Count - 1; i >= 0; i--)
            {
                DeferredEvent deferredEvent = DeferredEvents[i];
                if (timestamp.Subtract(deferredEvent.Timestamp).TotalMilliseconds > STATUS_TIMEOUT)
                {
                    // The expired event is handed to the DoT simulator, together with the state
                    // and the current timestamp, before it leaves the list.
                    _dotSimulator.ProcessRemovedDeferredTick(state, timestamp, deferredEvent);
                    DeferredEvents.RemoveAt(i);
                }
            }

            for (int i = ActionCasts.Count - 1; i >= 0; i--)
            {
                ActionCast actionCast = ActionCasts[i];
                // Casts expire 10 s after their timestamp.
                if (timestamp.Subtract(actionCast.Timestamp).TotalMilliseconds > CAST_TIMEOUT)
                {
                    ActionCasts.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// ReportCombatData reads the identity fields below for display names, pet folding and
        /// parse filtering.
        /// </summary>
        public uint Id { get; set; }

        public uint ParentId { get; set; }

        public string Name { get; set; }

        public Job Job { get; set; }

        public byte Level { get; set; }

        public uint MaxHp { get; set; }

        public uint BNpcNameId { get; set; }

        public string WorldName { get; set; }

        public DateTime RemovedTimestamp { get; set; }
    }
}
