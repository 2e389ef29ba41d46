/*
 * Parses a death line's two hex ids and hands them to the combat data reporter without touching
 * state itself.
 */
namespace FFXIV_ACT_Plugin.Parse.ParseStrategy
{
    /// <summary>
    /// Reports a death; note that the target id comes before the source id in this line.
    /// </summary>
    public class ParseStrategyDeath : IParseStrategy
    {
        private readonly IReportCombatData _reportCombatData;

        public ParseStrategyDeath(IReportCombatData reportCombatData)
        {
            _reportCombatData = reportCombatData;
        }

        public void Parse(EnvironmentState state, System.DateTime timestamp, string[] data)
        {
            // Fields up to data[4] are read, but six segments are required.
            if (data.Length < 6)
            {
                throw new LineFormatException("Line too short.") { LineData = data, ExpectedSegmentCount = 6 };
            }

            if (!uint.TryParse(data[2], System.Globalization.NumberStyles.AllowHexSpecifier, null, out uint targetId))
            {
                throw new LineParseException("Cannot parse Target Id.") { LineData = data };
            }

            // Both ids must parse, and either failure throws before anything is reported.
            if (!uint.TryParse(data[4], System.Globalization.NumberStyles.AllowHexSpecifier, null, out uint sourceId))
            {
                throw new LineParseException("Cannot parse Source Id.") { LineData = data };
            }

            // The reporter takes the source before the target, the reverse of their order in the
            // line, so keep this order when changing the call.
            _reportCombatData.AddDeathEntry(state, timestamp, sourceId, targetId);
        }
    }
}
