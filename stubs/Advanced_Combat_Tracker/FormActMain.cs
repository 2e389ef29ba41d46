// Stand-in for the host tracker's main window (see IActPluginV1.cs): a tab for the plug-in and a
// status label; starts the plug-in when shown and stops it when closed.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Advanced_Combat_Tracker
{
    public static class ActGlobals
    {
        public static FormActMain oFormActMain;
    }

    public class FormActMain : Form
    {
        public FormActMain()
        {
            ActGlobals.oFormActMain = this;
            Text = "Advanced Combat Tracker (stand-in)";
            Width = 900;
            Height = 700;
            PluginTab = new TabPage("Plugin");
            PluginStatus = new Label { Dock = DockStyle.Bottom, Height = 20 };
            var tabs = new TabControl { Dock = DockStyle.Fill };
            tabs.TabPages.Add(PluginTab);
            Controls.Add(tabs);
            Controls.Add(PluginStatus);
        }

        /// <summary>
        /// Where the host and its plug-ins keep their settings.
        /// </summary>
        public DirectoryInfo AppDataFolder { get; set; } = new DirectoryInfo(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Advanced Combat Tracker"));

        public TabPage PluginTab { get; }

        public Label PluginStatus { get; }

        public IActPluginV1 Plugin { get; private set; }

        public void StartPlugin(IActPluginV1 plugin)
        {
            Plugin = plugin;
            PluginTab.Text = plugin.GetType().Assembly.GetName().Name + ".dll";
            plugin.InitPlugin(PluginTab, PluginStatus);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            Plugin?.DeInitPlugin();
            Plugin = null;
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Usage: Advanced_Combat_Tracker.exe [plug-in.dll]; the default plug-in is
        /// FFXIV_ACT_Plugin.dll beside the exe.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            string pluginFile = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FFXIV_ACT_Plugin.dll");
            Type pluginType = Assembly.LoadFrom(pluginFile).GetTypes()
                .First(t => typeof(IActPluginV1).IsAssignableFrom(t) && !t.IsAbstract);
            Application.EnableVisualStyles();
            var form = new FormActMain();
            form.Shown += (s, e) => form.StartPlugin((IActPluginV1)Activator.CreateInstance(pluginType));
            Application.Run(form);
        }
    }
}
