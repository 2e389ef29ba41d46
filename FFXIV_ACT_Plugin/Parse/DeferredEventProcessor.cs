/*
 * Passes queued HoT and DoT tick events for each combatant to the DoT simulator and removes each
 * one from its combatant's queue once it has been simulated. Process sweeps every combatant for
 * events older than a cutoff relative to the given time. ProcessEvent handles a single event right
 * away.
 */
using FFXIV_ACT_Plugin.Logfile;
using System;

namespace FFXIV_ACT_Plugin.Parse
{
    public class DeferredEventProcessor : IDeferredEventProcessor
    {
        private readonly IDoTSimulator _dotSimulator;

        public DeferredEventProcessor(IDoTSimulator dotSimulator)
        {
            _dotSimulator = dotSimulator;
        }

        public void Process(EnvironmentState state, DateTime timestamp)
        {
            foreach (var combatant in state.Combatants.Values)
            {
                // The loop walks backwards so that RemoveAt does not shift events that have not
                // been visited yet.
                for (int x = combatant.DeferredEvents.Count - 1; x >= 0; x--)
                {
                    var evt = combatant.DeferredEvents[x];
                    // An event must be more than 10 ms older than the given timestamp, so one
                    // exactly 10 ms old waits for a later call. Events of other types are never
                    // removed here.
                    if (timestamp.Subtract(evt.Timestamp).TotalMilliseconds > 10)
                    {
                        if (evt.Type == DeferredEvent.EventType.HoT || evt.Type == DeferredEvent.EventType.DoT)
                        {
                            // The tick is simulated at the event's own timestamp, not at the
                            // processing time.
                            _dotSimulator.ProcessTick(state, evt.Timestamp, evt.Type == DeferredEvent.EventType.HoT,
                                                     evt.TargetId, evt.StatusId, evt.Amount,
                                                     evt.TargetCurrentHp, evt.TargetMaxHp,
                                                     evt.SourceId);
                            combatant.DeferredEvents.RemoveAt(x);
                        }
                    }
                }
            }
        }

        public void ProcessEvent(EnvironmentState state, CombatantState combatant, DeferredEvent evt)
        {
            if (evt.Type == DeferredEvent.EventType.HoT || evt.Type == DeferredEvent.EventType.DoT)
            {
                _dotSimulator.ProcessTick(state, evt.Timestamp, evt.Type == DeferredEvent.EventType.HoT, evt.TargetId, evt.StatusId, evt.Amount,
                                             evt.TargetCurrentHp, evt.TargetMaxHp,
                                             evt.SourceId);
                // Removes only this event, so the same tick is not simulated again later while
                // other ticks of equal amount stay queued.
                combatant.DeferredEvents.Remove(evt);
            }
        }
    }
}
