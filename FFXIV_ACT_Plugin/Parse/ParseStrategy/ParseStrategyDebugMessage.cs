/*
 * Turns debug-type log lines into exception messages through the settings mediator. It skips lines
 * shorter than four segments and one known repeated decoder notice.
 */
using System.Linq;

namespace FFXIV_ACT_Plugin.Parse.ParseStrategy
{
    public class ParseStrategyDebugMessage : IParseStrategy
    {
        private readonly FFXIV_ACT_Plugin.Config.ISettingsMediator _settingsMediator;

        public ParseStrategyDebugMessage(FFXIV_ACT_Plugin.Config.ISettingsMediator settingsMediator)
        {
            _settingsMediator = settingsMediator;
        }

        public void Parse(EnvironmentState state, System.DateTime timestamp, string[] data)
        {
            if (data.Length < 4)
            {
                return;
            }

            // The first two segments and the last one are dropped and the rest are rejoined with
            // colons; for the five segments a,b,c,d,e the message is "c:d".
            var message = string.Join(":", data.Skip(2).Take(data.Length - 3));

            if (!message.Contains("TCPDecoder: packet data already processed"))
            {
                _settingsMediator?.ProcessException(timestamp, message);
            }
        }
    }
}
