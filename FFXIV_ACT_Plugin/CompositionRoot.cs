/*
 * Builds the plug-in's dependency injection container in one call: services are registered by
 * area, then the provider is built and one resolution is made before it is returned. Almost every
 * service is a singleton. Where one class stands behind several interfaces, the interfaces are
 * registered as factories that fetch the class's own registration, so all the names share one
 * instance. Strategy and packet handler types are found by reflection over their assemblies'
 * public types, so a new public implementation is picked up without an entry here.
 */
using FFXIV_ACT_Plugin.Config;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Common;
using FFXIV_ACT_Plugin.Parse;
using FFXIV_ACT_Plugin.Parse.EffectEntryStrategy;
using FFXIV_ACT_Plugin.Parse.ParseStrategy;
using Microsoft.Extensions.DependencyInjection;
using System.Linq;

namespace FFXIV_ACT_Plugin
{
    /// <summary>
    /// The one place where the plug-in's services are created and joined. Each interface that
    /// several names stand for resolves to the same singleton.
    /// </summary>
    public static class CompositionRoot
    {
        /// <summary>
        /// The caller owns the returned provider; disposing it disposes the disposable singletons
        /// it has created.
        /// </summary>
        public static ServiceProvider Build()
        {
            var services = new ServiceCollection();

            services.AddSingleton<SettingsManager>();
            // Uses a factory that resolves SettingsManager rather than
            // AddSingleton<ISettingsManager, SettingsManager>. The latter would make a second,
            // separate instance whose events and settings the other names would not see.
            services.AddSingleton<ISettingsManager>(s => s.GetRequiredService<SettingsManager>());
            services.AddSingleton<ISettingsMediator>(s => s.GetRequiredService<SettingsManager>());

            services.AddSingleton<OverlaySettingsPropertyPage>();

            // Logfile: the log writer and the trace listener that feeds it.
            services.AddSingleton<LogOutput>();
            // Same forwarding pattern, so ILogOutput and LogOutput resolve to one writer.
            services.AddSingleton<ILogOutput>(s => s.GetRequiredService<LogOutput>());
            services.AddSingleton<ACTLogTraceListener>();

            // Parse: the mediator, its strategies under their concrete types (the factory and
            // the effect-entry mediator resolve them from the service provider), and their helpers.
            services.AddSingleton<IActWrapper, ActWrapper>();
            // Measure only runs the body, so wrapped work executes unchanged.
            services.AddSingleton<IBenchmarkRepository, BenchmarkRepository>();
            services.AddSingleton<ParseMediator>();
            services.AddSingleton<ParseStrategyFactory>();
            services.AddSingleton<ParseStrategyZoneId>();
            services.AddSingleton<ParseStrategyCurrentPlayer>();
            services.AddSingleton<ParseStrategyAddCombatant>();
            services.AddSingleton<ParseStrategyRemoveCombatant>();
            services.AddSingleton<ParseStrategyActionEffect>();
            services.AddSingleton<ParseStrategyDeath>();
            services.AddSingleton<ParseStrategyAddStatus>();
            services.AddSingleton<ParseStrategyRemoveStatus>();
            services.AddSingleton<ParseStrategyDoT>();
            services.AddSingleton<ParseStrategyLogLine>();
            services.AddSingleton<ParseStrategyCancelAbility>();
            services.AddSingleton<ParseStrategyParty>();
            services.AddSingleton<ParseStrategyStartsCasting>();
            services.AddSingleton<ParseStrategyDoNothing>();
            services.AddSingleton<ParseStrategyDebugMessage>();
            services.AddSingleton<IEffectEntryStrategyMediator, EffectEntryStrategyMediator>();
            // Every public type in the assembly that implements IEffectEntryStrategy is registered
            // as a singleton under its own type.
            foreach (var strategyType in typeof(IEffectEntryStrategy).Assembly.ExportedTypes.Where(x => x.GetInterfaces().Contains(typeof(IEffectEntryStrategy))))
            {
                services.AddSingleton(strategyType);
            }
            services.AddSingleton<IReportCombatData, ReportCombatData>();
            services.AddSingleton<IDoTSimulator, DoTSimulator>();
            services.AddSingleton<IDeferredEventProcessor, DeferredEventProcessor>();
            services.AddSingleton<IPotencyStatusApplication, PotencyStatusApplication>();
            services.AddSingleton<CritDhStatusApplication>();
            services.AddSingleton<DamageShieldSimulator>();
            // Transient, not singleton: each resolution builds a new CombatantState, so holders
            // never share one.
            services.AddTransient<CombatantState>();

            // Network: every packet handler as an IPacketHandler (the scanner takes them all),
            // the scanner, the buff and marker managers, and what the handlers write through.
            services.AddSingleton<Memory.DataSubscription>();
            // Listeners that subscribe through the interface attach to the same DataSubscription
            // object that internal code resolves by class, so events raised on it reach them.
            services.AddSingleton<Common.IDataSubscription>(s => s.GetRequiredService<Memory.DataSubscription>());
            services.AddSingleton<Memory.DataEvent>();
            services.AddSingleton<Memory.CombatantManager>();
            services.AddSingleton<Memory.ICombatantManager>(s => s.GetRequiredService<Memory.CombatantManager>());
            services.AddSingleton<ILogFormat, LogFormat>();
            services.AddSingleton<Network.INetworkBuffManager, Network.NetworkBuffManager>();
            services.AddSingleton<Network.NetworkMarkerManager>();
            services.AddSingleton<Network.INetworkMarkerManager>(s => s.GetRequiredService<Network.NetworkMarkerManager>());
            services.AddSingleton<Network.FirewallManager>();
            services.AddSingleton<Network.ScanPackets>();
            services.AddSingleton<Network.IScanPackets>(s => s.GetRequiredService<Network.ScanPackets>());
            // Only concrete public types qualify; abstract bases implementing the interface are
            // skipped, since they cannot be built.
            foreach (var handlerType in typeof(Network.PacketHandlers.IPacketHandler).Assembly.ExportedTypes.Where(x => !x.IsAbstract && x.GetInterfaces().Contains(typeof(Network.PacketHandlers.IPacketHandler))))
            {
                // Each type is registered only as IPacketHandler. Resolving
                // IEnumerable<IPacketHandler> yields one instance of each type, while resolving a
                // single IPacketHandler yields only the last one added. A handler cannot be
                // resolved by its own class.
                services.AddSingleton(typeof(Network.PacketHandlers.IPacketHandler), handlerType);
            }

            // Memory: the reader of the game client's memory and the scans that run on it.
            services.AddSingleton<Memory.ReadMemory>();
            services.AddSingleton<Memory.ScanCombatants>();
            services.AddSingleton<Memory.ScanLogBuffer>();
            services.AddSingleton<Memory.MemoryReader.IReadAntiVirus, Memory.MemoryReader.ReadAntiVirus>();

            // Resources: each list is one singleton under its class and its interfaces, and
            // is created before returning so it loads on the first ParseSettings push.
            services.AddSingleton<Resource.Abilities>();
            services.AddSingleton<Resource.IAbilityResource>(s => s.GetRequiredService<Resource.Abilities>());
            services.AddSingleton<Resource.IDefinitionRepository>(s => s.GetRequiredService<Resource.Abilities>());
            services.AddSingleton<Resource.SkillList>();
            services.AddSingleton<Resource.ISkillList>(s => s.GetRequiredService<Resource.SkillList>());
            services.AddSingleton<Resource.IActionList>(s => s.GetRequiredService<Resource.SkillList>());
            services.AddSingleton<Resource.BuffList>();
            services.AddSingleton<Resource.IBuffList>(s => s.GetRequiredService<Resource.BuffList>());
            services.AddSingleton<Resource.IStatusList>(s => s.GetRequiredService<Resource.BuffList>());
            services.AddSingleton<Resource.ZoneList>();
            services.AddSingleton<Resource.IZoneList>(s => s.GetRequiredService<Resource.ZoneList>());
            services.AddSingleton<Resource.ITerritoryList>(s => s.GetRequiredService<Resource.ZoneList>());
            services.AddSingleton<Resources.WorldList>();
            services.AddSingleton<Resource.IWorldList>(s => s.GetRequiredService<Resources.WorldList>());
            services.AddSingleton<Resource.NameList>();
            services.AddSingleton<Resource.INameResource>(s => s.GetRequiredService<Resource.NameList>());
            services.AddSingleton<Resource.ResourceData>();
            services.AddSingleton<Resource.IResourceData>(s => s.GetRequiredService<Resource.ResourceData>());

            // Building creates no singleton yet. Each is made on its first resolution, which is
            // also when a missing dependency or a cycle throws.
            var provider = services.BuildServiceProvider();
            // Resolving IResourceData forces ResourceData, and through its constructor any
            // services it takes, to be built now. The returned instance is dropped because the
            // provider keeps it.
            provider.GetRequiredService<Resource.IResourceData>();
            return provider;
        }
    }
}
