/*
 * Handles a combatant removal line by resetting the combatant whose hex id is in field 2. Unknown
 * ids are ignored.
 */
using System;
using System.Globalization;
using FFXIV_ACT_Plugin.Resource;

namespace FFXIV_ACT_Plugin.Parse.ParseStrategy
{
    public class ParseStrategyRemoveCombatant : IParseStrategy
    {
        public void Parse(EnvironmentState state, DateTime timestamp, String[] data)
        {
            if (data.Length < 7)
            {
                throw new LineFormatException("Line too short.") { LineData = data, ExpectedSegmentCount = 7 };
            }

            if (!uint.TryParse(data[2], NumberStyles.AllowHexSpecifier, null, out var id))
            {
                throw new LineParseException("Cannot parse Combatant Id.") { LineData = data };
            }

            if (state.Combatants.ContainsKey(id))
            {
                state.Combatants[id].Reset();
                // Both kinds of id are reset, but only ids with this bit clear get a removal
                // timestamp.
                if ((id & 0x10000000u) == 0)
                {
                    state.Combatants[id].RemovedTimestamp = timestamp;
                }
            }
        }
    }
}
