/*
 * Records the start of a cast. It appends an ActionCast to the source combatant's cast list,
 * holding the hex source, action and target ids from fields 2, 4 and 6 and the line timestamp.
 */
using System;
using System.Globalization;
using FFXIV_ACT_Plugin.Resource;

namespace FFXIV_ACT_Plugin.Parse.ParseStrategy
{
    public class ParseStrategyStartsCasting : IParseStrategy
    {
        public void Parse(EnvironmentState state, DateTime timestamp, String[] data)
        {
            if (data.Length < 7)
            {
                throw new LineFormatException("Line too short.") { LineData = data, ExpectedSegmentCount = 7 };
            }

            if (!uint.TryParse(data[2], NumberStyles.AllowHexSpecifier, null, out var sourceId))
            {
                throw new LineParseException("Cannot parse Source Id.") { LineData = data };
            }

            if (!uint.TryParse(data[4], NumberStyles.AllowHexSpecifier, null, out var actionId))
            {
                throw new LineParseException("Cannot parse Action Id.") { LineData = data };
            }

            if (!uint.TryParse(data[6], NumberStyles.AllowHexSpecifier, null, out var targetId))
            {
                throw new LineParseException("Cannot parse TargetId Id.") { LineData = data };
            }

            // A cast from a combatant not yet in state is dropped silently. This happens only
            // after all three ids have parsed, so a malformed id throws even then.
            if (state.Combatants.ContainsKey(sourceId))
            {
                state.Combatants[sourceId].ActionCasts.Add(new ActionCast
                {
                    ActionId = actionId,
                    TargetId = targetId,
                    SourceId = sourceId,
                    Timestamp = timestamp
                });
            }
        }
    }
}
