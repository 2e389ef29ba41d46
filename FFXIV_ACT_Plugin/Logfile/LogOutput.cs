using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using FFXIV_ACT_Plugin.Config;

namespace FFXIV_ACT_Plugin.Logfile
{
    /// <summary>
    /// Appends lines as type|timestamp|fields|hash to the day's file under
    /// MemoryScanSettings.LogFileFolder; the hash is a last field that the parser drops.
    /// </summary>
    public class LogOutput : ILogOutput
    {
        private readonly object _lock = new object();
        private string _logFileFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Advanced Combat Tracker", "FFXIVLogs");

        public LogOutput(ISettingsManager settingsManager)
        {
            settingsManager.MemoryScanSettingsChanged += (sender, settings) =>
            {
                if (!string.IsNullOrEmpty(settings.LogFileFolder))
                {
                    _logFileFolder = settings.LogFileFolder;
                }
            };
        }

        /// <summary>
        /// The time of the last line written, used for lines that carry no time of their own.
        /// </summary>
        public DateTime LastDateTime { get; private set; } = DateTime.Now;

        /// <summary>
        /// The file that lines of the given day go to.
        /// </summary>
        public string GetLogFileName(DateTime day) => Path.Combine(_logFileFolder, $"Network_{day:yyyyMMdd}.log");

        public void WriteLine(LogMessageType messageType, DateTime timestamp, string line)
        {
            string text = $"{(int)messageType}|{timestamp:yyyy-MM-ddTHH:mm:ss.fffzzz}|{line}";
            using (var md5 = MD5.Create())
            {
                text += "|" + BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text)), 0, 8).Replace("-", "").ToLowerInvariant();
            }

            lock (_lock)
            {
                LastDateTime = timestamp;
                string fileName = GetLogFileName(timestamp);
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                File.AppendAllText(fileName, text + "\n");
            }
        }
    }
}
