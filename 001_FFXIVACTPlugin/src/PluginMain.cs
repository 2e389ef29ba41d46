using System.IO;
using System.Windows.Forms;
using Advanced_Combat_Tracker;
using FFXIV_ACT_Plugin.Config;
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

            pluginStatusText.Text = "FFXIV Plugin Started.";
        }

        public void DeInitPlugin()
        {
            _settingsPage.SaveSettings();
            _xmlSettings.Save(_settingsFile);
            _services.Dispose();
        }
    }
}
