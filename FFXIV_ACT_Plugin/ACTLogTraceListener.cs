/*
 * Forwards trace output into the plugin log as Debug entries stamped with the log's last
 * timestamp; Write without a line ending is dropped.
 */
using System.Diagnostics;

using FFXIV_ACT_Plugin.Logfile;

namespace FFXIV_ACT_Plugin
{
    public class ACTLogTraceListener : TraceListener
    {
        private LogOutput _logOutput;

        public ACTLogTraceListener(LogOutput logOutput) => _logOutput = logOutput;

        public override void Write(string message)
        {
        }

        public override void WriteLine(string message) 
            => _logOutput.WriteLine(LogMessageType.Debug, _logOutput.LastDateTime, message);
    }
}
