/*
 * Builds, once at construction, a lookup from effect-entry type to the strategies that handle it,
 * then runs those strategies in order on each entry passed in. LoadStrategies scans the exported
 * types of the running assembly for implementations of IEffectEntryStrategy. It asks the service
 * provider for an instance of each and files it under every type listed in its EffectEntryTypes,
 * so one strategy can serve several entry types. Each list is then sorted by Order, so
 * ApplyStrategies only has to walk it. Every call is wrapped in a benchmark measurement.
 */
using FFXIV_ACT_Plugin.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FFXIV_ACT_Plugin.Parse.EffectEntryStrategy
{
    public class EffectEntryStrategyMediator : IEffectEntryStrategyMediator
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly IBenchmarkRepository _benchmarkRepository;

        /// <summary>
        /// Keyed by the exact entry type, and ApplyStrategies looks up typeof(T), the static type
        /// argument, so an entry passed as its base type finds no strategies even when its runtime
        /// type is registered.
        /// </summary>
        private readonly Dictionary<Type, List<IEffectEntryStrategy>> _strategies = new Dictionary<Type, List<IEffectEntryStrategy>>();

        public EffectEntryStrategyMediator(IServiceProvider serviceProvider, IBenchmarkRepository benchmarkRepository)
        {
            _serviceProvider = serviceProvider;
            _benchmarkRepository = benchmarkRepository;
            // Strategies are resolved here, so every strategy type must already be registered with
            // the service provider before this mediator is built; an unregistered one comes back
            // null and the loop reading EffectEntryTypes throws.
            LoadStrategies();
        }

        private void LoadStrategies()
        {
            foreach (Type strategyType in Assembly.GetExecutingAssembly().ExportedTypes.Where(x => x.GetInterfaces().Contains(typeof(IEffectEntryStrategy))))
            {
                IEffectEntryStrategy strategy = _serviceProvider.GetService(strategyType) as IEffectEntryStrategy;

                foreach (Type entryType in strategy.EffectEntryTypes)
                {
                    if (!_strategies.ContainsKey(entryType))
                    {
                        _strategies.Add(entryType, new List<IEffectEntryStrategy>());
                    }

                    _strategies[entryType].Add(strategy);
                }
            }

            foreach (Type entryType in _strategies.Keys.ToList())
            {
                // OrderBy is stable, so strategies with equal Order keep scan order; for
                // DamageEffectEntry that gives SmnFesterPotency (1), SourceDirectHit (2),
                // PotencyMultiplierDamage (3), then SourcePotencyDamage and UnknownDamage (both 4)
                // in the order found.
                _strategies[entryType] = _strategies[entryType].OrderBy(x => x.Order).ToList();
            }
        }

        public void ApplyStrategies<T>(EnvironmentState state, ActionEffect effect, T entry) where T : EffectEntry
        {
            // Entry types with no registered strategy are a silent no-op.
            if (!_strategies.ContainsKey(typeof(T)))
            {
                return;
            }

            foreach (IEffectEntryStrategy strategy in _strategies[typeof(T)])
            {
                // The benchmark key is "ParseStrategy" plus the class name, for example
                // "ParseStrategySourceDirectHit", so each strategy is timed separately.
                _benchmarkRepository.Measure("ParseStrategy" + strategy.GetType().Name, () => { strategy.Apply(state, effect, entry); });
            }
        }
    }
}
