/*
 * Loads embedded text resources made of "ID|text" lines into dictionaries, and defines a plain
 * record holding a world ID and name. The loader reads the whole resource, keeps lines with
 * exactly two non-empty fields, and parses the first field in the given base. Any failure is
 * written to the trace log and reported to the caller as a null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;



namespace FFXIV_ACT_Plugin.Resource
{
    public static class Utility
    {
        /// <summary>
        /// With idBase 16, "1f" reads as 31; NameList passes 10. A missing resource, a duplicate ID
        /// or an unparsable ID all end in the catch below.
        /// </summary>
        public static Dictionary<uint, string> LoadResourceDictionary(string resourceName, byte idBase = 16)
        {
            Dictionary<uint, string> dictionary = null;
            try
            {
                using (Stream resourceStream = typeof(Utility).Module.Assembly.GetManifestResourceStream("FFXIV_ACT_Plugin.Resource." + resourceName))
                {
                    using (StreamReader srSourceList = new StreamReader(resourceStream))
                    {
                        dictionary = (from x in (srSourceList.ReadToEnd().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries)).ToArray())
                                      where x.Length == 2
                                      select x).ToDictionary(x => Convert.ToUInt32(x[0], idBase), x => x[1]);
                    }
                }
            }
            catch (Exception e)
            {
                // Newlines in the exception text are replaced so that the entry stays on one trace
                // line.
                System.Diagnostics.Trace.WriteLine("Unable to load resource file [" + resourceName + "]. Error: " + e.ToString().Replace(Environment.NewLine, " "), "FFXIV_ACT_Plugin");
            }

            // Null means failure; a partly built dictionary is never returned.
            return dictionary;
        }


    }

    public class World
    {
        public uint id;
        public string name;


        public World() { }

    }
}
