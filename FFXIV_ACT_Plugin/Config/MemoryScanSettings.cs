namespace FFXIV_ACT_Plugin.Config
{
    using System;

    /// <summary>
    /// Derives from EventArgs so one instance can be passed as the payload of
    /// MemoryScanSettingsChanged.
    /// </summary>
    public class MemoryScanSettings : EventArgs
    {
        public int ProcessID;
        public string LogFileFolder;
        public bool DisableNetworkScan;
        public bool EnableScanHPPercent;
        public bool LogAllNetworkData;
        public bool DisableCombatLog;
        public string NetworkIP;
        public bool UseWinPCap;
        public bool UseSocketFilter;
        /// <summary>
        /// The file on this machine the capture monitor reads game messages from.
        /// </summary>
        public string NetworkMessageFile;
        /// <summary>
        /// The memory image file on this machine that stands in for the game client's memory.
        /// </summary>
        public string MemoryImageFile;
    }
}
