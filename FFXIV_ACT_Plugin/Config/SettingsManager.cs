/*
 * Relays settings and exception messages to subscribers by raising the event that matches each
 * update. Only parse settings are also kept, in ParseSettings, for later reads. Each event is
 * raised null-conditionally, so with no subscribers an update has no effect except on the stored
 * parse settings. Timestamped messages are formatted first, then sent through the plain
 * AddExceptionMessage.
 */
namespace FFXIV_ACT_Plugin.Config
{
    using System;

    public class SettingsManager : ISettingsManager, ISettingsMediator
    {
        public ParseSettings ParseSettings { get; private set; } = new ParseSettings();

        public event EventHandler<ParseSettings> ParseSettingsChanged;
        public event EventHandler<MemoryScanSettings> MemoryScanSettingsChanged;
        public event EventHandler<OverlayConfig> OverlaySettingsChanged;
        public event EventHandler<string> ExceptionMessageAdded;

        public void UpdateMemoryScanSettings(MemoryScanSettings settings)
        {
            this.MemoryScanSettingsChanged?.Invoke(this, settings);
        }

        public void UpdateOverlaySettings(OverlayConfig settings)
        {
            this.OverlaySettingsChanged?.Invoke(this, settings);
        }

        public void UpdateParseSettings(ParseSettings settings)
        {
            // A null update stores a fresh default ParseSettings, so the property is never null,
            // but subscribers still receive the original null.
            this.ParseSettings = settings ?? new ParseSettings();
            this.ParseSettingsChanged?.Invoke(this, settings);
        }

        public void AddExceptionMessage(string message)
        {
            this.ExceptionMessageAdded?.Invoke(this, message);
        }

        /// <summary>
        /// The message goes out with the time of the line it concerns in front of it.
        /// </summary>
        public void AddExceptionMessage(DateTime timestamp, string message)
        {
            // HH gives 24-hour time and fff milliseconds, so 2:05:09.123 PM with message x becomes
            // "14:05:09.123 x" where the culture's time separator is a colon.
            this.AddExceptionMessage(timestamp.ToString("HH:mm:ss.fff") + " " + message);
        }

        public void ProcessException(DateTime timestamp, string message)
        {
            this.AddExceptionMessage(timestamp, message);
        }
    }
}
