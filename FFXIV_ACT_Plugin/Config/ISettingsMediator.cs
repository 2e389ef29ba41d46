using System;

namespace FFXIV_ACT_Plugin.Config
{
    /// <summary>
    /// What the parser reads of the settings: the last ParseSettings pushed, and where it reports
    /// the lines it could not handle.
    /// </summary>
    public interface ISettingsMediator
    {
        /// <summary>
        /// The last ParseSettings pushed through UpdateParseSettings; never null.
        /// </summary>
        ParseSettings ParseSettings { get; }

        void AddExceptionMessage(DateTime timestamp, string message);

        void ProcessException(DateTime timestamp, string message);
    }
}
