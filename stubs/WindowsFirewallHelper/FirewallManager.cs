// Stand-in for the Windows firewall library: the Windows firewall is not on this machine, so this
// keeps the members the plug-in's FirewallManager calls, with the rules held in memory.
using System;
using System.Collections.Generic;

namespace WindowsFirewallHelper
{
    [Flags]
    public enum FirewallProfiles
    {
        Domain = 1,
        Private = 2,
        Public = 4
    }

    public enum FirewallAction
    {
        Block,
        Allow
    }

    public interface IRule
    {
        string Name { get; }
    }

    public class FirewallManager
    {
        public static FirewallManager Instance { get; } = new FirewallManager();

        public ICollection<IRule> Rules { get; } = new List<IRule>();

        /// <summary>
        /// The Windows firewall exists only on Windows.
        /// </summary>
        public bool IsSupported => Environment.OSVersion.Platform == PlatformID.Win32NT;

        public IRule CreateApplicationRule(FirewallProfiles profiles, string name, FirewallAction action, string applicationName)
        {
            return new ApplicationRule { Name = name, Profiles = profiles, Action = action, ApplicationName = applicationName };
        }

        private class ApplicationRule : IRule
        {
            public string Name { get; set; }
            public FirewallProfiles Profiles { get; set; }
            public FirewallAction Action { get; set; }
            public string ApplicationName { get; set; }
        }
    }
}
