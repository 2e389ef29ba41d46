// Stand-in for the host tracker (Advanced Combat Tracker), which is not on these machines: only the
// members that the plug-in calls, and a small host window to run it in. See README.
using System.Windows.Forms;

namespace Advanced_Combat_Tracker
{
    /// <summary>
    /// The class the host loads from a plug-in assembly: InitPlugin when the plug-in is started,
    /// with its own tab and status label, DeInitPlugin when it is stopped or the host closes.
    /// </summary>
    public interface IActPluginV1
    {
        void InitPlugin(TabPage pluginScreenSpace, Label pluginStatusText);

        void DeInitPlugin();
    }
}
