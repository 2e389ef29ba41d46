/*
 * Handles a zone line. When the hex zone id in field 2 differs from the current one, it resets the
 * state, stores the new id, stops the combat report and reports the new territory's name.
 */
using System;
using System.Globalization;
using FFXIV_ACT_Plugin.Resource;

namespace FFXIV_ACT_Plugin.Parse.ParseStrategy
{
    public class ParseStrategyZoneId : IParseStrategy
    {
        private readonly ITerritoryList _territoryList;
        private readonly IReportCombatData _reportCombatData;

        public ParseStrategyZoneId(IReportCombatData reportCombatData, ITerritoryList territoryList)
        {
            _reportCombatData = reportCombatData;
            _territoryList = territoryList;
        }

        public void Parse(EnvironmentState state, DateTime timestamp, String[] data)
        {
            if (data.Length < 3)
            {
                throw new LineFormatException("Line too short.") { LineData = data, ExpectedSegmentCount = 3 };
            }

            if (!uint.TryParse(data[2], NumberStyles.AllowHexSpecifier, null, out var zoneId))
            {
                throw new LineParseException("Cannot parse Zone Id.") { LineData = data };
            }

            // A repeated line for the current zone does nothing, so combat is not interrupted.
            if (state.ZoneId != zoneId)
            {
                // Cleanup the state
                state.Reset(true);

                // Assigned after Reset, so the new id is kept whatever Reset clears.
                state.ZoneId = zoneId;

                var newZoneName = _territoryList.GetTerritoryNameById(zoneId);

                // Combat is stopped before the territory change is reported.
                _reportCombatData.StopCombat(false);
                _reportCombatData.ChangeTerritory(newZoneName);
            }
        }
    }
}
