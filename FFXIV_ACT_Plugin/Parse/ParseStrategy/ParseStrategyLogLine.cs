/*
 * Reads chat log lines with two message ids. Echo commands are passed to
 * IReportCombatData.EchoCommand, and echo responses are scanned for a buff percentage that is
 * stored in state.EchoBuff. The patterns are static, so they are compiled once and shared by all
 * instances.
 */
using System;

namespace FFXIV_ACT_Plugin.Parse.ParseStrategy
{
    public class ParseStrategyLogLine : IParseStrategy
    {
        private static readonly string _echoBuffEnglish = @"Maximum HP, damage dealt, and spell-based HP restoration have been increased by (?<amount>[\d]+)\%\.";
        private static readonly string _echoBuffKorean = @"'초월하는 힘'을 발휘하여 공격력, HP 회복 효과, 최대 HP가 (?<amount>[\d]+)\% 상승했습니다.";
        private static readonly System.Text.RegularExpressions.Regex _regexEchoBuffEnglish = new System.Text.RegularExpressions.Regex(_echoBuffEnglish, System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        private static readonly System.Text.RegularExpressions.Regex _regexEchoBuffKorean = new System.Text.RegularExpressions.Regex(_echoBuffKorean, System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        private readonly IReportCombatData _reportCombatData;

        public ParseStrategyLogLine(IReportCombatData reportCombatData)
        {
            _reportCombatData = reportCombatData;
        }

        public void Parse(EnvironmentState state, DateTime timestamp, string[] data)
        {
            // The message id in data[2] is hex, and Convert.ToInt32 throws on text that is not
            // hex. There is no length check, so data[2] and data[4] must exist.
            Int32 messageId = Convert.ToInt32(data[2], 16);

            if (messageId == 0x38) // Echo
            {
                // The text is lowercased with the invariant culture and trimmed before EchoCommand
                // sees it, so " End " arrives as "end".
                var lowerString = data[4]?.ToLowerInvariant()?.Trim();

                _reportCombatData.EchoCommand(lowerString);
            }

            if (messageId == 0x39) // Echo response
            {
                // The English pattern is tried first, and the second pattern only when the first
                // fails. Both capture the percentage as the amount group.
                var regexTest = _regexEchoBuffEnglish.Match(data[4]);

                if (!regexTest.Success)
                {
                    regexTest = _regexEchoBuffKorean.Match(data[4]);
                }

                // The amount must fit in a byte and be above zero: "25" stores 25, while "0" or
                // "300" leave EchoBuff at its previous value.
                if (regexTest.Success && regexTest.Groups["amount"].Success
                    && byte.TryParse(regexTest.Groups["amount"].Value, out byte amount) && amount > 0)
                {
                    state.EchoBuff = amount;
                }
            }
        }
    }
}
