/*
 * Turns each raw pipe-delimited log line into parsed state changes and a display line.
 * ParseLogDateTime reads the timestamp from the second field. BeforeLogLineRead then checks the
 * type and timestamp and picks the live or import EnvironmentState. It cleans that state, runs
 * deferred events once per new timestamp, hands the fields to the parse strategy for the type, and
 * rebuilds the line as text. OnClear and LogFileChanged reset the two states so imported logs stay
 * apart from live parsing.
 */
using System;
using System.Linq;
using FFXIV_ACT_Plugin.Common;
using FFXIV_ACT_Plugin.Config;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Parse.ParseStrategy;

namespace FFXIV_ACT_Plugin.Parse
{
    public class ParseMediator
    {
        /// <summary>
        /// Live and import lines keep separate state, chosen per line by the isImport flag in
        /// BeforeLogLineRead.
        /// </summary>
        private readonly EnvironmentState _liveEnvironmentState = new EnvironmentState();
        private readonly EnvironmentState _importEnvironmentState = new EnvironmentState();
        private readonly ISettingsMediator _settingsMediator;
        private readonly IBenchmarkRepository _benchmarkRepository;
        private readonly ParseStrategyFactory _parseStrategyFactory;
        private readonly IDeferredEventProcessor _deferredEventProcessor;

        public ParseMediator(ParseStrategyFactory parseStrategyFactory, ISettingsMediator settingsMediator, IBenchmarkRepository benchmarkRepository, IDeferredEventProcessor deferredEventProcessor)
        {
            _parseStrategyFactory = parseStrategyFactory;
            _settingsMediator = settingsMediator;
            _benchmarkRepository = benchmarkRepository;
            _deferredEventProcessor = deferredEventProcessor;
        }

        public void OnClear(object sender, EventArgs e)
        {
            _liveEnvironmentState.Reset(false);
            _importEnvironmentState.Reset(true);
        }

        public void LogFileChanged(bool isImport)
        {
            // Only the import state is reset on a file change; the live state carries on across
            // it.
            if (isImport)
            {
                _importEnvironmentState.Reset(true);
            }
        }

        public (string line, int type) BeforeLogLineRead(bool isImport, DateTime timestamp, string logLine)
        {
            // Each early return hands back the raw line untouched and skips every state update;
            // type 0 is returned when no type could be read.
            if (!logLine.Contains('|'))
            {
                _settingsMediator.AddExceptionMessage(DateTime.Now, $"missing field delimieter. Line={logLine}");
                return (line: logLine, type: 0);
            }

            var data = logLine.Split('|');

            if (!Enum.TryParse(data[0], out LogMessageType type))
            {
                _settingsMediator.AddExceptionMessage(DateTime.Now, $"Bad LogMessageType: {logLine}");
                return (line: logLine, type: 0);
            }

            // MinValue is what ParseLogDateTime returns for an unreadable or out-of-range date, so
            // such lines keep their parsed type but never reach the state.
            if (timestamp == DateTime.MinValue)
            {
                _settingsMediator.AddExceptionMessage(DateTime.Now, $"Bad Timestamp: {logLine}");
                return (line: logLine, type: (int)type);
            }

            var environmentState = isImport ? _importEnvironmentState : _liveEnvironmentState;

            // Cleaning runs before deferred events. Deferred events run only when the timestamp
            // moves on, so several lines sharing one timestamp trigger them once, on the first of
            // them.
            _benchmarkRepository.Measure("ParseEnvironmentStateClean", () => environmentState.Clean(timestamp));
            if(environmentState.LastLineTimestamp != timestamp)
            {
                _benchmarkRepository.Measure("ProcessDeferredEvents", () => _deferredEventProcessor.Process(environmentState, timestamp));
                environmentState.LastLineTimestamp = timestamp;
            }

            // Parse failures are logged against the line's timestamp and swallowed, so the line is
            // still formatted and returned below.
            try
            {
                var strategy = _parseStrategyFactory.GetParseStrategy(type);
                _benchmarkRepository.Measure($"Parse{type}", () => strategy.Parse(environmentState, timestamp, data));
            }
            catch (LineParseException exception)
            {
                _settingsMediator.AddExceptionMessage(timestamp, $"LineParse error in {exception.TargetSite?.Name}(): {exception.Message}");
            }
            catch (LineFormatException exception)
            {
                _settingsMediator.AddExceptionMessage(timestamp, $"LineFormat error in {exception.TargetSite?.Name}(): {exception.Message}");
            }
            catch (LookupException exception)
            {
                _settingsMediator.AddExceptionMessage(timestamp, $"Lookup error in {exception.TargetSite?.Name}(): {exception.Message}");
            }
            catch (Exception exception)
            {
                _settingsMediator.AddExceptionMessage(timestamp, $"Exception: {exception}");
            }

            if (type == LogMessageType.PacketDump)
            { 
                logLine = "";
            }
            else if (type == LogMessageType.LogLine && data.Length > 4)
            {
                data[4] = CleanChatlog(data[4]);
                logLine = $"[{timestamp:HH:mm:ss.fff}] {type} {(int)type:X2}:{string.Join(":", data, 2, data.Length - 3)}";
            }
            else
                logLine = $"[{timestamp:HH:mm:ss.fff}] {type} {(int)type:X2}:{string.Join(":", data, 2, data.Length - 3)}";

            return (line: logLine, type: (int)type);
        }

        private string CleanChatlog(string data)
        {
            string cleanData = data.Replace("\uE06F", "⇒");
            while (cleanData.IndexOf('\u0002') < cleanData.IndexOf('\u0003') && cleanData.IndexOf('\u0002') >= 0)
            {
                cleanData = (cleanData.IndexOf('\u0002') > 0 ? cleanData.Substring(0, cleanData.IndexOf('\u0002')) : "") + cleanData.Substring(cleanData.IndexOf('\u0003') + 1);
            }
            if (cleanData.Length > 0 && cleanData.Last() == '\u0002')
            {
                cleanData = cleanData.Substring(0, cleanData.Length - 1);
            }
            cleanData = cleanData.Replace("\uE0BB\uE05B", "");
            cleanData = cleanData.Replace("\uE0BB\uE05C", "");
            cleanData = cleanData.Trim();
            cleanData = cleanData.Replace('\x0', ' ');
            return cleanData;
        }

        /// <summary>
        /// With fewer than two pipes no parse is attempted, so dt stays MinValue and that is
        /// returned.
        /// </summary>
        public DateTime ParseLogDateTime(string logLine)
        {
            DateTime dt = DateTime.MinValue;
            if (logLine == null) return dt;

            var pipeIdx = logLine.IndexOf('|');
            var dtIdx = logLine.IndexOf('|', pipeIdx + 1);
            if(pipeIdx < dtIdx && !DateTime.TryParse(logLine.Substring(pipeIdx + 1, dtIdx - pipeIdx - 1), out dt))
            {
                return DateTime.MinValue;
            }

            // 9999-12-31t23:59:59 is defined as DateTime.MaxValue.  The log file contains only a two digit year and no timezone information.  In order for DateTime.Parse to convert
            // either of these formats to a valid date, it just tacks on 20 to the year, which if you are okay with 2017 -> 2099, whatever, but the datetime values being provided are DateTime.MaxValue which gets converted to 2099-12-31t23:59:59 but offset to
            // whatever local timezone they are using and so the edge case is that 2099-12-31t23:59:59 + local timezone offset is < DateTime.MaxValue which renders the log line unable to be parsed.
            if (dt.Year > 2100)
            {
                return DateTime.MinValue;
            }

            return dt;
        }
    }
}
