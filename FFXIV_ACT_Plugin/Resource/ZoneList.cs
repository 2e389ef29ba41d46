/*
 * Maps zone and territory IDs to display names built from two embedded lists chosen by language:
 * the Korean files for ID 6 and the English files for everything else. Each settings event reads
 * both files and builds the map from the zone list. It then adds territory entries only for IDs
 * the zone list lacks, so zone names win where both have an entry. A trailing number in a name is
 * put in parentheses. Lookups before a successful load, or for IDs without a usable name, return
 * an "Unknown Zone" string with the ID in hex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;



namespace FFXIV_ACT_Plugin.Resource
{
    public class ZoneList : IZoneList, ITerritoryList, IDisposable
    {
        private class Zone
        {
            public uint id;
            public string name;

            public Zone() { }

        }

        /// <summary>
        /// Null until the zone-list step of the first load completes; a new map is assigned on each
        /// reload.
        /// </summary>
        private SortedDictionary<uint, Zone> _Zones;
        private readonly FFXIV_ACT_Plugin.Config.ISettingsManager _settingsManager;

        public ZoneList(FFXIV_ACT_Plugin.Config.ISettingsManager settingsManager)
        {
            this._settingsManager = settingsManager;
            this._settingsManager.ParseSettingsChanged += OnParseSettingsChanged;
        }

        /// <summary>
        /// All reading and parsing sits in one try. A failure before _Zones is assigned keeps the
        /// previous map, while a failure in the territory step leaves the new map holding zone
        /// entries only.
        /// </summary>
        private void OnParseSettingsChanged(object sender, FFXIV_ACT_Plugin.Config.ParseSettings settings)
        {
            Stream stream = null;
            StreamReader sr = null;
            string[] zoneLines;

            try
            {


                if (settings.LanguageID == 6 /*KR*/)
                    stream = typeof(ZoneList).Module.Assembly.GetManifestResourceStream("FFXIV_ACT_Plugin.Resource.ZoneList_KR.txt");
                else
                    stream = typeof(ZoneList).Module.Assembly.GetManifestResourceStream("FFXIV_ACT_Plugin.Resource.ZoneList_EN.txt");


                sr = new StreamReader(stream);
                // Blank lines drop out here, but the parse below still needs a "|" on every
                // remaining line, or x[1] throws and the reload stops.
                zoneLines = sr.ReadToEnd().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                sr.Close();
                stream.Close();


                if (settings.LanguageID == 6 /*KR*/)
                    stream = typeof(ZoneList).Module.Assembly.GetManifestResourceStream("FFXIV_ACT_Plugin.Resource.TerritoryList_KR.txt");
                else
                    stream = typeof(ZoneList).Module.Assembly.GetManifestResourceStream("FFXIV_ACT_Plugin.Resource.TerritoryList_EN.txt");
                sr = new StreamReader(stream);

                string[] territoryLines = sr.ReadToEnd().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                sr.Close();
                stream.Close();



                // IDs are decimal, so "132|Name" is stored under 132. Splitting on '|' keeps empty
                // fields, so "132|" gives an empty name, which GetZoneNameById treats as unknown.
                // A duplicate ID in the file throws.
                _Zones = new SortedDictionary<uint, Zone>((
                from x in (zoneLines.Select(x => x.Split(new char[] { '|' })))
                select x).ToDictionary(
                    x => UInt32.Parse(x[0]),
                    x => new Zone()
                    {
                        id = UInt32.Parse(x[0], System.Globalization.CultureInfo.InvariantCulture),
                        name = FixZoneNameNumbers(x[1])

                    }
                ));


                //append the zones that aren't already in Zones to Zones.
                foreach (var item in (from x in new SortedDictionary<uint, Zone>(((from x in territoryLines.Select(x => x.Split(new char[] { '|' }))
                                                                                   select x).ToDictionary(
                                                                                       x => UInt32.Parse(x[0]),
                                                                                       x => new Zone()
                                                                                       {
                                                                                           id = UInt32.Parse(x[0], System.Globalization.CultureInfo.InvariantCulture),
                                                                                           name = FixZoneNameNumbers(x[1])

                                                                                       })))
                                      where !_Zones.ContainsKey(x.Key)
                                      select x).ToArray())
                {

                    // The where clause has already removed IDs present in _Zones, and ToArray
                    // evaluated that filter before any Add ran, so Add never meets a duplicate
                    // key.
                    _Zones.Add(item.Key, item.Value);

                }



            }
            catch (Exception ex)
            {
                // Callers see no error; they get "Unknown Zone" names only if no map was ever
                // built.
                System.Diagnostics.Trace.WriteLine("ERROR: Cannot read zone lists.  Unable to display zone names." + ex.ToString(), "FFXIV_ACT_Plugin");

            }

        }

        /// <summary>
        /// Changes a name only when its last character is a digit. "Floor 10" becomes "Floor (10)",
        /// and a single word such as "Zone7" is wrapped whole as "(Zone7)". Null, empty or blank
        /// names are returned unchanged.
        /// </summary>
        private string FixZoneNameNumbers(string originalName)
        {
            string returnName = originalName;
            if (string.IsNullOrWhiteSpace(returnName)) return returnName;
            char lastChar = originalName.Last<char>();

            if (char.IsDigit(lastChar))
            {
                if (originalName.Contains(' '))
                {
                    // Only the text after the last space is wrapped, so in a name with several
                    // numbers every number but the last stays plain.
                    returnName = originalName.Substring(0, originalName.LastIndexOf(' ')) + " (" + originalName.Substring(originalName.LastIndexOf(' ') + 1) + ")";
                }
                else
                {
                    returnName = "(" + originalName + ")";
                }
            }

            return returnName;
        }

        public string GetZoneNameById(uint ZoneId)
        {
            if (_Zones == null)
            {
                // The ID is shown in hex while the files list it in decimal: ID 132 gives "Unknown
                // Zone (84)". This no-map case is not traced.
                return "Unknown Zone (" + Convert.ToString(ZoneId, 16) + ")";
            }
            else if (!_Zones.ContainsKey(ZoneId) || string.IsNullOrWhiteSpace(_Zones[ZoneId].name))
            {

                // Written to the trace on every lookup of such an ID, not just the first.
                System.Diagnostics.Trace.WriteLine("UNKNOWN ZONE ID [" + Convert.ToString(ZoneId, 16) + "]", "FFXIV_ACT_Plugin");
                return "Unknown Zone (" + Convert.ToString(ZoneId, 16) + ")";
            }
            else
            {
                return _Zones[ZoneId].name;
            }
        }


        /// <summary>
        /// Territories were merged into the zone map, so this is the same lookup.
        /// </summary>
        public string GetTerritoryNameById(uint TerritoryId)
        {
            return GetZoneNameById(TerritoryId);
        }

        #region IDisposable Support
        private bool disposedValue = false; // 重複する呼び出しを検出するには

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (this._settingsManager != null) this._settingsManager.ParseSettingsChanged -= OnParseSettingsChanged;
                }

                disposedValue = true;
            }
        }


        public void Dispose()
        {
            // このコードは、破棄可能なパターンを正しく実装できるように追加されました。
            this.Dispose(true);
        }
        #endregion
    }

}
