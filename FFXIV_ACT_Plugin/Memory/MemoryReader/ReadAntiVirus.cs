/*
 * Collects the display names of antivirus products registered with Windows Security Center by
 * reading the local machine registry, and returns them as an array that is empty if reading fails.
 */
namespace FFXIV_ACT_Plugin.Memory.MemoryReader
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using Microsoft.Win32;

    public class ReadAntiVirus : IReadAntiVirus
    {
        public string[] Read()
        {
            List<string> list = new List<string>();

            try
            {
                using (RegistryKey regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
                using (RegistryKey regKeyAntiVirus =
                    regKey.OpenSubKey(@"SOFTWARE\Microsoft\Security Center\Provider\Av"))
                {
                    // If the Av key is absent, OpenSubKey returns null and this line throws, which
                    // the catch below turns into an empty result.
                    foreach (string keyName in regKeyAntiVirus.GetSubKeyNames())
                    using (RegistryKey regKeySoftware = regKeyAntiVirus.OpenSubKey(keyName))
                    {
                        if (regKeySoftware != null)
                        {
                            // A provider without a DISPLAYNAME names no product and is skipped.
                            string displayName = regKeySoftware.GetValue("DISPLAYNAME")?.ToString();
                            if (displayName != null)
                                list.Add(displayName);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any registry error is only traced, and the names gathered before it are still
                // returned.
                Trace.WriteLine(string.Format("Error when reading registry: {0}", ex), "FFXIV_ACT_Plugin");
            }

            return list.ToArray();
        }
    }
}
