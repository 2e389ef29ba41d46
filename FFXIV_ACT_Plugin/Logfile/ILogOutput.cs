using System;

namespace FFXIV_ACT_Plugin.Logfile
{
    /// <summary>
    /// Writes one line of the given type and time to the plug-in's log file.
    /// </summary>
    public interface ILogOutput
    {
        void WriteLine(LogMessageType messageType, DateTime timestamp, string line);
    }
}
