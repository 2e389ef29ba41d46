using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Advanced_Combat_Tracker;
using FFXIV_ACT_Plugin.Config;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Parse;
using Microsoft.Extensions.DependencyInjection;

namespace FFXIV_ACT_Plugin
{
    /// <summary>
    /// The class the host loads: builds the services, puts the settings screen into the plug-in's
    /// tab and keeps its settings in the host's settings folder.
    /// </summary>
    public class PluginMain : IActPluginV1
    {
        private ServiceProvider _services;
        private OverlaySettingsPropertyPage _settingsPage;
        private SettingsSerializer _xmlSettings;
        private string _settingsFile;
        private ParseMediator _parseMediator;
        private ACTLogTraceListener _traceListener;
        private Network.IScanPackets _scanPackets;
        private SubsystemBase[] _memorySubsystems;
        private ThreadHelper[] _memoryThreads;

        /// <summary>
        /// The events other plug-ins subscribe to: network messages, parsed log lines, ...
        /// </summary>
        public Common.IDataSubscription DataSubscription { get; private set; }

        public void InitPlugin(TabPage pluginScreenSpace, Label pluginStatusText)
        {
            _services = CompositionRoot.Build();

            _settingsPage = _services.GetRequiredService<OverlaySettingsPropertyPage>();
            _settingsPage.Dock = DockStyle.Fill;
            pluginScreenSpace.Controls.Add(_settingsPage);

            _settingsFile = Path.Combine(ActGlobals.oFormActMain.AppDataFolder.FullName, "Config", "FFXIV_ACT_Plugin.config.xml");
            _xmlSettings = _settingsPage.InitializeSettingsSerializer(new SettingsSerializer(this));
            if (File.Exists(_settingsFile))
            {
                _xmlSettings.Load(_settingsFile);
            }
            _settingsPage.LoadSettings();

            _services.GetRequiredService<ISettingsManager>().UpdateParseSettings(new ParseSettings());
            // No screen lists the parser's exception messages yet, so they go to the error stream.
            _services.GetRequiredService<ISettingsManager>().ExceptionMessageAdded += (sender, message) => Console.Error.WriteLine(message);

            // The parser reads the host's log lines; the host reads the file the log writer writes.
            _parseMediator = _services.GetRequiredService<ParseMediator>();
            _traceListener = _services.GetRequiredService<ACTLogTraceListener>();
            Trace.Listeners.Add(_traceListener);
            ActGlobals.oFormActMain.BeforeLogLineRead += OnBeforeLogLineRead;
            ActGlobals.oFormActMain.OnClear += _parseMediator.OnClear;
            ActGlobals.oFormActMain.LogFileChanged += OnLogFileChanged;
            ActGlobals.oFormActMain.LogFilePath = _services.GetRequiredService<LogOutput>().GetLogFileName(DateTime.Now);

            // Network and memory: the capture monitor reads the game messages added to
            // a file, the memory subsystems the game client's memory image, both in the host's
            // folder on this machine. Each subscribes to the settings before they are pushed.
            DataSubscription = _services.GetRequiredService<Common.IDataSubscription>();
            _scanPackets = _services.GetRequiredService<Network.IScanPackets>();
            _memorySubsystems = new SubsystemBase[] { _services.GetRequiredService<Memory.ReadMemory>(), _services.GetRequiredService<Memory.ScanCombatants>(), _services.GetRequiredService<Memory.ScanLogBuffer>() };
            var memoryScanSettings = new MemoryScanSettings
            {
                NetworkMessageFile = Path.Combine(ActGlobals.oFormActMain.AppDataFolder.FullName, "FFXIVNetwork.messages"),
                MemoryImageFile = Path.Combine(ActGlobals.oFormActMain.AppDataFolder.FullName, "FFXIVMemory.image"),
            };
            _services.GetRequiredService<ISettingsManager>().UpdateMemoryScanSettings(memoryScanSettings);
            if (!memoryScanSettings.DisableNetworkScan)
            {
                _scanPackets.StartScan();
            }

            // The memory subsystems run on threads of their own.
            _memoryThreads = new ThreadHelper[_memorySubsystems.Length];
            for (int i = 0; i < _memorySubsystems.Length; i++)
            {
                _memorySubsystems[i].Initialize(this, memoryScanSettings);
                _memoryThreads[i] = new ThreadHelper();
                _memoryThreads[i].Initialize(_memorySubsystems[i], null);
            }

            pluginStatusText.Text = "FFXIV Plugin Started.";
        }

        private void OnBeforeLogLineRead(bool isImport, LogLineEventArgs logInfo)
        {
            var (line, type) = _parseMediator.BeforeLogLineRead(isImport, _parseMediator.ParseLogDateTime(logInfo.LogLine), logInfo.LogLine);
            logInfo.LogLine = line;
            logInfo.DetectedType = type;
        }

        private void OnLogFileChanged(bool isImport, string newLogFileName) => _parseMediator.LogFileChanged(isImport);

        public void DeInitPlugin()
        {
            for (int i = 0; i < _memorySubsystems.Length; i++)
            {
                _memoryThreads[i].Uninitialize();
                _memorySubsystems[i].Uninitialize();
            }
            _scanPackets.StopScan();
            ActGlobals.oFormActMain.BeforeLogLineRead -= OnBeforeLogLineRead;
            ActGlobals.oFormActMain.OnClear -= _parseMediator.OnClear;
            ActGlobals.oFormActMain.LogFileChanged -= OnLogFileChanged;
            Trace.Listeners.Remove(_traceListener);
            _settingsPage.SaveSettings();
            _xmlSettings.Save(_settingsFile);
            _services.Dispose();
        }
    }
}
