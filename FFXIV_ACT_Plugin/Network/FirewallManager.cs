/*
 * Keeps one Windows Firewall allow rule for the running executable, using the
 * WindowsFirewallHelper library's shared instance. FixFirewallRules deletes every rule carrying
 * the fixed name, then adds one rule for the current process path. IsFirewallEnabled passes
 * through the library's support flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Security.Principal;
using FFXIV_ACT_Plugin.Resource;
using FFXIV_ACT_Plugin.Logfile;

namespace FFXIV_ACT_Plugin.Network
{
    /// <summary>
    /// Numbering starts at 1, so OK is 1 and OtherError is 6.
    /// </summary>
    public enum FirewallValidateStatus : byte
    {
        OK = 1,
        FirewallRule,
        FirewallPermission,
        NotAdministrator,
        Disabled,
        OtherError,
    }

    public class FirewallManager
    {
        private const string appName = "Advanced Combat Tracker";

        public FirewallManager()
        {
        }

        public void FixFirewallRules()
        {
            try
            {
                string sExecutableName = Process.GetCurrentProcess().MainModule.FileName;

                // ToList takes a snapshot, so removing from the live rule collection below does
                // not disturb this enumeration; duplicates with the same name are all removed.
                List<WindowsFirewallHelper.IRule> oldFirewallRules = WindowsFirewallHelper.FirewallManager.Instance.Rules.Where(x => x.Name == appName).ToList();
                for (int i = oldFirewallRules.Count-1; i >= 0; i--)
                {
                    WindowsFirewallHelper.FirewallManager.Instance.Rules.Remove(oldFirewallRules[i]);
                }

                // The rule covers the Domain, Private and Public profiles together.
                WindowsFirewallHelper.IRule firewallRule = WindowsFirewallHelper.FirewallManager.Instance.CreateApplicationRule(
                    WindowsFirewallHelper.FirewallProfiles.Domain | WindowsFirewallHelper.FirewallProfiles.Private | WindowsFirewallHelper.FirewallProfiles.Public,
                    appName, WindowsFirewallHelper.FirewallAction.Allow, sExecutableName);

                WindowsFirewallHelper.FirewallManager.Instance.Rules.Add(firewallRule);
            }
            catch (Exception ex)
            {
                // Any failure is only logged, flattened to one line, so callers never see an
                // exception.
                Trace.WriteLine("Error updating firewall.  " + ex.ToString().Replace(Environment.NewLine, " "), "FFXIV_ACT_Plugin");
            }
        }

        public bool? IsFirewallEnabled()
        {
            return WindowsFirewallHelper.FirewallManager.Instance.IsSupported;
        }
    }
}
