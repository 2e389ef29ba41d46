/*
 * Parses a HoT/DoT tick line and queues it as a DeferredEvent on the target combatant rather than
 * applying it. ParseStrategyAddStatus replays the queued event once a HOT or DOT status with the
 * same id is added. Ticks for a target that is not in state.Combatants are dropped after an
 * exception message.
 */
namespace FFXIV_ACT_Plugin.Parse.ParseStrategy
{
    public class ParseStrategyDoT : IParseStrategy
    {
        private readonly FFXIV_ACT_Plugin.Config.ISettingsMediator _settingsMediator;

        public ParseStrategyDoT(FFXIV_ACT_Plugin.Config.ISettingsMediator settingsMediator)
        {
            _settingsMediator = settingsMediator;
        }

        public void Parse(EnvironmentState state, System.DateTime timestamp, string[] data)
        {
            // Fields up to data[8] are read, so fewer than 9 segments is a format error.
            if (data.Length < 9)
            {
                throw new LineFormatException("Line too short.") { LineData = data, ExpectedSegmentCount = 9 };
            }

            if (!uint.TryParse(data[2], System.Globalization.NumberStyles.AllowHexSpecifier, null, out uint targetId))
            {
                throw new LineParseException("Cannot parse Target Id.") { LineData = data };
            }

            if (!uint.TryParse(data[5], System.Globalization.NumberStyles.AllowHexSpecifier, null, out uint statusId))
            {
                throw new LineParseException("Cannot parse Status Id.") { LineData = data };
            }

            if (!uint.TryParse(data[6], System.Globalization.NumberStyles.AllowHexSpecifier, null, out uint amount))
            {
                throw new LineParseException("Cannot parse Amount.") { LineData = data };
            }

            // Current and max HP are read as decimal, unlike the hex ids. A failed parse is not an
            // error: the value is left at 0.
            uint.TryParse(data[7], out uint targetCurAmount);
            uint.TryParse(data[8], out uint targetMaxAmount);

            // Any type text other than "hot", in any casing, is treated as a DoT tick.
            bool isHot = data[4].ToLower(System.Globalization.CultureInfo.InvariantCulture) == "hot";

            uint sourceId = 0;
            // The source id is optional. It is read from data[17] only when the line has at least
            // 18 segments, and a missing or unparsable value leaves 0.
            if (data.Length > 17)
            {
                uint.TryParse(data[17], System.Globalization.NumberStyles.AllowHexSpecifier, null, out sourceId);
            }

            var defEvent = new DeferredEvent()
            {
                Amount = amount,
                StatusId = statusId,
                TargetId = targetId,
                Timestamp = timestamp,
                Type = (isHot ? DeferredEvent.EventType.HoT : DeferredEvent.EventType.DoT),
                TargetCurrentHp = targetCurAmount,
                TargetMaxHp = targetMaxAmount,
                SourceId = sourceId,
            };

            // Ticks are only stored here. Nothing reaches the DoT simulator until a matching
            // status is added.
            if (state.Combatants.ContainsKey(targetId))
            {
                state.Combatants[targetId].DeferredEvents.Add(defEvent);
            }
            else
            {
                _settingsMediator.AddExceptionMessage(timestamp, string.Format("Status Id {0:X2} tick on target {1:X4} for {2} but target not loaded.", statusId, targetId, amount));
            }
        }
    }
}
