/*
 * Stores the local player's id, read as hex from data[2], in the shared environment state. Each
 * such line overwrites the previous value.
 */
namespace FFXIV_ACT_Plugin.Parse.ParseStrategy
{
    /// <summary>
    /// Records which combatant is the local player; later lines rely on state.PlayerId.
    /// </summary>
    public class ParseStrategyCurrentPlayer : IParseStrategy
    {
        public void Parse(EnvironmentState state, System.DateTime timestamp, string[] data)
        {
            if (data.Length < 4)
            {
                throw new LineFormatException("Line too short.") { LineData = data, ExpectedSegmentCount = 4 };
            }

            if (!uint.TryParse(data[2], System.Globalization.NumberStyles.AllowHexSpecifier, null, out uint playerId))
            {
                throw new LineParseException("Cannot parse Player Id.") { LineData = data };
            }

            // Assigned only after a successful parse, so a malformed line leaves the previous
            // player id in place.
            state.PlayerId = playerId;
        }
    }
}
