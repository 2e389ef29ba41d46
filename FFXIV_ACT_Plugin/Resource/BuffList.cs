/*
 * Maps status IDs to names in the language set in the parse settings. The table is built only when
 * the settings manager raises ParseSettingsChanged. The handler then reads an embedded text
 * resource of "hexID|name" lines into a sorted dictionary. Until that first event, lookups return
 * an empty string. Dispose unhooks the handler.
 */
using FFXIV_ACT_Plugin.Config;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace FFXIV_ACT_Plugin.Resource
{
    public class BuffList : IBuffList, IStatusList, IDisposable
    {
        /// <summary>
        /// Null until the first settings change, and replaced as a whole on each later change.
        /// </summary>
        private SortedDictionary<uint, string> _BuffList;
        private ISettingsManager _settingsManager;
        #region IDisposable Support
        private bool disposedValue;

        /// <summary>
        /// The disposedValue guard makes repeated calls do nothing. Only the disposing path
        /// unsubscribes from the settings manager.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (_settingsManager != null)
                    {
                        _settingsManager.ParseSettingsChanged -= OnParseSettingsChanged;
                    }
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        /// <summary>
        /// Subscribing here means the settings manager holds a reference to this instance until it
        /// is disposed.
        /// </summary>
        public BuffList(ISettingsManager settingsManager)
        {
            _settingsManager = settingsManager;
            _settingsManager.ParseSettingsChanged += OnParseSettingsChanged;
        }

        private void OnParseSettingsChanged(object sender, ParseSettings settings)
        {
            Stream stream;
            // Language 5 and any value not listed here fall back to the English resource.
            switch (settings.LanguageID)
            {
                case 1:
                    stream = typeof(BuffList).Module.Assembly.GetManifestResourceStream("FFXIV_ACT_Plugin.Resource.BuffList_EN.txt");
                    break;
                case 2:
                    stream = typeof(BuffList).Module.Assembly.GetManifestResourceStream("FFXIV_ACT_Plugin.Resource.BuffList_FR.txt");
                    break;
                case 3:
                    stream = typeof(BuffList).Module.Assembly.GetManifestResourceStream("FFXIV_ACT_Plugin.Resource.BuffList_DE.txt");
                    break;
                case 4:
                    stream = typeof(BuffList).Module.Assembly.GetManifestResourceStream("FFXIV_ACT_Plugin.Resource.BuffList_JP.txt");
                    break;
                case 6:
                    stream = typeof(BuffList).Module.Assembly.GetManifestResourceStream("FFXIV_ACT_Plugin.Resource.BuffList_KR.txt");
                    break;
                default:
                    stream = typeof(BuffList).Module.Assembly.GetManifestResourceStream("FFXIV_ACT_Plugin.Resource.BuffList_EN.txt");
                    break;
            }
            using (var reader = new StreamReader(stream))
            {
                // Each line is split on "|" with empty segments dropped, so "1A|Foo" yields two
                // parts. Lines with any other part count are skipped in the next step.
                var lines = reader.ReadToEnd().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries)).ToArray();
                // IDs are parsed as hexadecimal, so "1A" becomes 26. ToDictionary throws if two
                // lines share an ID.
                _BuffList = new SortedDictionary<uint, string>(lines.Where(x => x.Length == 2).ToDictionary(x => Convert.ToUInt32(x[0], 16), x => x[1]));
            }
        }

        /// <summary>
        /// Status and buff lookups share the same table.
        /// </summary>
        public string GetStatusNameByID(uint StatusID)
        {
            return GetBuffNameByID(StatusID);
        }

        public string GetBuffNameByID(uint BuffID)
        {
            if (_BuffList == null)
            {
                return "";
            }

            // Zero is answered as "unknown" without consulting the table.
            if (BuffID == 0)
            {
                return "unknown";
            }

            string name;
            if (_BuffList.TryGetValue(BuffID, out name))
            {
                return name.ToLower();
            }
            else
            {
                // Missing IDs are given in lowercase hex, so 300 yields "unknown_12c".
                return "unknown_" + Convert.ToString(BuffID, 16);
            }
        }
    }
}
