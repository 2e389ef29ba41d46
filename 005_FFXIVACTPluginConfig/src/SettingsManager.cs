namespace FFXIV_ACT_Plugin.Config
{
    using System;

    /// <summary>
    /// Each Update method raises its event synchronously, and every handler receives the same
    /// object instance.
    /// </summary>
    public class SettingsManager : ISettingsManager
    {
        public event EventHandler<ParseSettings> ParseSettingsChanged;
        public event EventHandler<MemoryScanSettings> MemoryScanSettingsChanged;
        public event EventHandler<OverlayConfig> OverlaySettingsChanged;
        public event EventHandler<string> ExceptionMessageAdded;

        public void UpdateMemoryScanSettings(MemoryScanSettings settings)
        {
            // The null-conditional call makes an update with no subscribers do nothing rather than
            // throw.
            this.MemoryScanSettingsChanged?.Invoke(this, settings);
        }

        public void UpdateOverlaySettings(OverlayConfig settings)
        {
            this.OverlaySettingsChanged?.Invoke(this, settings);
        }

        public void UpdateParseSettings(ParseSettings settings)
        {
            this.ParseSettingsChanged?.Invoke(this, settings);
        }

        /// <summary>
        /// Error text goes out only through ExceptionMessageAdded, so it is lost when nobody
        /// subscribes.
        /// </summary>
        public void AddExceptionMessage(string message)
        {
            this.ExceptionMessageAdded?.Invoke(this, message);
        }
    }
}
