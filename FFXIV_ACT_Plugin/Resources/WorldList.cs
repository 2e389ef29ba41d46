/*
 * Maps numeric world IDs to names read from an embedded text resource with one "id|name" entry per
 * line. Initialize loads the table, either when called directly or, for an instance built with a
 * settings manager, on each parse settings change. Until a load succeeds, lookups return a hex
 * placeholder. A failed load is traced and keeps the previous table. The static Instance is built
 * without a settings manager, so Initialize must be called on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;

namespace FFXIV_ACT_Plugin.Resources
{
    public class WorldList : FFXIV_ACT_Plugin.Resource.IWorldList
    {
        /// <summary>
        /// Null until the first successful Initialize, then replaced whole on each load.
        /// </summary>
        private SortedDictionary<int, World> _Worlds;
        private static WorldList _instance;

        private WorldList() { }

        /// <summary>
        /// Loads the list on every parse settings push.
        /// </summary>
        public WorldList(FFXIV_ACT_Plugin.Config.ISettingsManager settingsManager)
        {
            settingsManager.ParseSettingsChanged += (sender, settings) => Initialize(settings.LanguageID);
        }
        public static WorldList Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        // Checked again inside the lock so that two threads which both saw null
                        // create only one instance.
                        if (_instance == null)
                        {
                            _instance = new WorldList();
                        }
                    }
                }

                return _instance;
            }
        }

        public void Initialize(int LanguageID)
        {
            Stream f = null;
            StreamReader r = null;
            try
            {
                f = typeof(WorldList).Module.Assembly.GetManifestResourceStream("FFXIV_ACT_Plugin.Resources.WorldList.txt");
                r = new StreamReader(f);
                // Splits on the platform newline and drops blank lines.
                var list = r.ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                r.Close();
                f.Close();
                // For example, a line "7|Abc" gives key 7 with name "Abc". Duplicate IDs, a line
                // without "|" or a non-numeric ID throw, which the catch traces.
                _Worlds = new SortedDictionary<int, World>(list.Select(x => x.Split('|')).ToDictionary(x => Convert.ToInt32(x[0]), x => new World() { id = Convert.ToInt32(x[0]), name = x[1] }));
            }
            catch (Exception ex)
            {
                Trace.WriteLine("ERROR: Cannot read world list.  Unable to display world names." + ex.ToString(), "FFXIV_ACT_Plugin");
            }
        }

        public string GetWorldNameById(int WorldID)
        {
            if (_Worlds == null)
            {
                // Base 16 gives lowercase hex, so 255 yields "Unknown World (ff)".
                return "Unknown World (" + Convert.ToString(WorldID, 16) + ")";
            }
            if (!_Worlds.ContainsKey(WorldID))
            {
                Trace.WriteLine("UNKNOWN WORLD ID [" + Convert.ToString(WorldID, 16) + "]", "FFXIV_ACT_Plugin");
                return "Unknown World (" + Convert.ToString(WorldID, 16) + ")";
            }
            return _Worlds[WorldID].name;
        }

        string FFXIV_ACT_Plugin.Resource.IWorldList.GetWorldNameById(uint WorldID)
        {
            // The unchecked cast keeps the bit pattern, so IDs above int.MaxValue become negative
            // and miss in the table.
            return GetWorldNameById((int)WorldID);
        }

        private class World
        {
            public int id;
            public string name;
        }

        /// <summary>
        /// Static field initializers run before the first static member access, so the lock exists
        /// before Instance uses it.
        /// </summary>
        private static object _instanceLock = new object();
    }
}
