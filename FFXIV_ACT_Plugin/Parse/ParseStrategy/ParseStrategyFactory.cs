/*
 * Maps each log message type to the strategy that handles it, resolving the strategy from the
 * injected IServiceProvider by its concrete type. Each strategy has to be registered under its own
 * class, because GetService returns null for an unregistered type and that null is passed back to
 * the caller. Known types with no handling go to ParseStrategyDoNothing, and debug-style types go
 * to ParseStrategyDebugMessage.
 */
namespace FFXIV_ACT_Plugin.Parse.ParseStrategy
{
    public class ParseStrategyFactory
    {
        private readonly System.IServiceProvider _serviceProvider;

        public ParseStrategyFactory(System.IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Whether a call yields a new or a shared instance depends on how the service provider
        /// registered the type, since this method asks for it on every call.
        /// </summary>
        public IParseStrategy GetParseStrategy(Logfile.LogMessageType messageType)
        {
            switch (messageType)
            {
                case Logfile.LogMessageType.ChangeZone: return _serviceProvider.GetService(typeof(ParseStrategyZoneId)) as IParseStrategy;

                case Logfile.LogMessageType.ChangePrimaryPlayer: return _serviceProvider.GetService(typeof(ParseStrategyCurrentPlayer)) as IParseStrategy;

                case Logfile.LogMessageType.AddCombatant: return _serviceProvider.GetService(typeof(ParseStrategyAddCombatant)) as IParseStrategy;

                case Logfile.LogMessageType.RemoveCombatant: return _serviceProvider.GetService(typeof(ParseStrategyRemoveCombatant)) as IParseStrategy;

                // Single-target and area action effects share one strategy.
                case Logfile.LogMessageType.ActionEffect:
                case Logfile.LogMessageType.AOEActionEffect: return _serviceProvider.GetService(typeof(ParseStrategyActionEffect)) as IParseStrategy;

                case Logfile.LogMessageType.Death: return _serviceProvider.GetService(typeof(ParseStrategyDeath)) as IParseStrategy;

                // StatusAdd and NetworkDoT lines work as a pair: NetworkDoT queues ticks on the
                // target, and StatusAdd replays them once the matching status is added.
                case Logfile.LogMessageType.StatusAdd: return _serviceProvider.GetService(typeof(ParseStrategyAddStatus)) as IParseStrategy;

                case Logfile.LogMessageType.StatusRemove: return _serviceProvider.GetService(typeof(ParseStrategyRemoveStatus)) as IParseStrategy;

                case Logfile.LogMessageType.NetworkDoT: return _serviceProvider.GetService(typeof(ParseStrategyDoT)) as IParseStrategy;

                case Logfile.LogMessageType.LogLine: return _serviceProvider.GetService(typeof(ParseStrategyLogLine)) as IParseStrategy;

                case Logfile.LogMessageType.CancelAbility: return _serviceProvider.GetService(typeof(ParseStrategyCancelAbility)) as IParseStrategy;

                case Logfile.LogMessageType.PartyList: return _serviceProvider.GetService(typeof(ParseStrategyParty)) as IParseStrategy;

                case Logfile.LogMessageType.StartsCasting: return _serviceProvider.GetService(typeof(ParseStrategyStartsCasting)) as IParseStrategy;

                // Things we don't do anything for
                case Logfile.LogMessageType.NetworkTargetIcon:
                case Logfile.LogMessageType.NetworkTargetMarker:
                case Logfile.LogMessageType.NetworkWaymarkMarker:
                case Logfile.LogMessageType.NetworkStatusList:
                case Logfile.LogMessageType.Directives:
                case Logfile.LogMessageType.Blacklist:
                case Logfile.LogMessageType.MapEffect:
                case Logfile.LogMessageType.FlyingText:
                case Logfile.LogMessageType.OutgoingAbility:
                case Logfile.LogMessageType.NetworkScreenCenter:
                case Logfile.LogMessageType.WaitingForFollowup:
                case Logfile.LogMessageType.NetworkTethers:
                case Logfile.LogMessageType.NetworkLimitBreak:
                case Logfile.LogMessageType.NetworkEffectResult:
                case Logfile.LogMessageType.NetworkActionSync:
                case Logfile.LogMessageType.NetworkUpdateHp:
                case Logfile.LogMessageType.Map:
                case Logfile.LogMessageType.SystemLogMessage:
                    return _serviceProvider.GetService(typeof(ParseStrategyDoNothing)) as IParseStrategy;

                // Debug Messages we make note of
                case Logfile.LogMessageType.Voice:
                case Logfile.LogMessageType.MachinaDebug:
                case Logfile.LogMessageType.EntityKill:
                case Logfile.LogMessageType.Unknown_251:
                case Logfile.LogMessageType.Debug:
                    return _serviceProvider.GetService(typeof(ParseStrategyDebugMessage)) as IParseStrategy;

                // Unlisted types fall back by enum value. Any value at or above Test is ignored,
                // and any other unlisted value throws NotImplementedException, so a new type below
                // Test needs its own case here.
                default:
                    if (messageType >= Logfile.LogMessageType.Test)
                    {
                        return _serviceProvider.GetService(typeof(ParseStrategyDoNothing)) as IParseStrategy;
                    }
                    throw new System.NotImplementedException(string.Format("Unsupported LogMessageType {0}.", messageType));
            }
        }
    }
}
