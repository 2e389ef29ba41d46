/*
 * Declares a settings hub where each Update or Add method has a matching event carrying the same
 * type, for parse, memory-scan and overlay settings and exception text.
 */
using System;

namespace FFXIV_ACT_Plugin.Config
{
    public interface ISettingsManager
    {
        void UpdateParseSettings(ParseSettings settings);

        void UpdateMemoryScanSettings(MemoryScanSettings settings);

        void UpdateOverlaySettings(OverlayConfig settings);

        event EventHandler<ParseSettings> ParseSettingsChanged;

        event EventHandler<MemoryScanSettings> MemoryScanSettingsChanged;

        event EventHandler<OverlayConfig> OverlaySettingsChanged;

        void AddExceptionMessage(string message);

        event EventHandler<string> ExceptionMessageAdded;
    }
}
