using System;
using System.Windows.Forms;

using Advanced_Combat_Tracker;

namespace FFXIV_ACT_Plugin.Memory
{
    public class Memory
    {
        bool _Initialized;
        internal MemoryScanSettings _config;
        PluginMain _plugin;
        public static DateTime Date1970;
        public static int MaxDate;

        static Memory()
        {
            // DateTime.MinValue is 0001-01-01, so adding 1969 years gives the Unix epoch,
            // 1970-01-01.
            Date1970 = DateTime.MinValue.AddYears(1969);
            // Seconds from the epoch to ten years after today. It is set once, when the type first
            // loads, and does not advance while the process runs.
            MaxDate = Convert.ToInt32((DateTime.Today.AddYears(10) - Date1970).TotalSeconds);
        }

        internal void Initialize(PluginMain plugin, MemoryScanSettings config)
        {
            // Re-initializing stops the running subsystems first, so they are not left running
            // beside the new ones.
            if (_Initialized)
                Uninitialize();

            _config = config;
            _plugin = plugin;

            _config.LogOutput = new LogOutput();
            _config.LogOutput.Initialize(_plugin, _config);

            ReadMemory.Instance.Initialize(_plugin, config);

            _config.ScanCombatants = new ScanCombatants();
            _config.ScanCombatants.Initialize(_plugin, config);

            // Abilities are read from memory only when all memory data is logged or the network
            // scan is off.
            if (_config.LogAllMemoryData || _config.DisableNetworkScan)
            {
                _config.ScanAbilities = new ScanAbilities();
                _config.ScanAbilities.Initialize(_plugin, config);
            }

            _config.ScanLogBuffer = new ScanLogBuffer();
            _config.ScanLogBuffer.Initialize(_plugin, config);

            if (!_config.DisableNetworkScan)
            {
                _config.ScanPackets = new ScanPackets();
                _config.ScanPackets.Initialize(_plugin, config);
            }

            if (_config.EnableScanHPPercent)
            {
                _config.ScanHPPercent = new ScanHPPercent();
                _config.ScanHPPercent.Initialize(_plugin, config);
            }

            _Initialized = true;
        }

        /// <summary>
        /// Teardown roughly reverses setup. LogOutput is created first and stopped last.
        /// </summary>
        internal void Uninitialize()
        {
            if (!_Initialized)
                return;

            if (_config.ScanHPPercent != null)
                _config.ScanHPPercent.Uninitialize();

            if (_config.ScanAbilities != null)
                _config.ScanAbilities.Uninitialize();

            if (_config.ScanLogBuffer != null)
                _config.ScanLogBuffer.Uninitialize();

            if (_config.ScanPackets != null)
                _config.ScanPackets.Uninitialize();

            if (_config.ScanCombatants != null)
                _config.ScanCombatants.Uninitialize();

            if (_config.LogOutput != null)
                _config.LogOutput.Uninitialize();

            // Clearing these makes any optional subsystem that the next settings don't create read
            // as null.
            _config.ScanHPPercent = null;
            _config.ScanAbilities = null;
            _config.ScanLogBuffer = null;
            _config.ScanPackets = null;
            _config.ScanCombatants = null;
            _config.LogOutput = null;
            _plugin = null;

            _Initialized = false;
        }

        public void OnMemoryScanSettingsChanged(object sender, MemoryScanSettings settings)
        {
            // Keeps the stored plugin and restarts every subsystem under the new settings.
            Initialize(_plugin, settings);
        }
    }
}
