/*
 * Defines the strategy contract, in which each strategy names the entry types it handles and an
 * Order, with lower values running first, along with the mediator that dispatches entries to them.
 */
using System;

namespace FFXIV_ACT_Plugin.Parse.EffectEntryStrategy
{
    public interface IEffectEntryStrategy
    {
        Type[] EffectEntryTypes { get; }
        int Order { get; }
        void Apply<T>(EnvironmentState state, ActionEffect actionEffect, T entry) where T : EffectEntry;
    }

    public interface IEffectEntryStrategyMediator
    {
        void ApplyStrategies<T>(EnvironmentState state, ActionEffect effect, T entry) where T : EffectEntry;
    }
}
