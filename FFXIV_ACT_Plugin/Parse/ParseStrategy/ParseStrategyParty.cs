/*
 * Reads a party list line into the shared state. The party count comes from field 2, parsed as
 * decimal, and member ids come as hex from field 3 up to the second-to-last field. Together they
 * replace the previous count and member list.
 */
using System;
using System.Linq;
using System.Globalization;
using FFXIV_ACT_Plugin.Resource;

namespace FFXIV_ACT_Plugin.Parse.ParseStrategy
{
    public class ParseStrategyParty : IParseStrategy
    {
        public void Parse(EnvironmentState state, DateTime timestamp, String[] data)
        {
            // Lines with fewer than four fields are ignored without error.
            if (data.Length < 4)
            {
                return;
            }

            // One slot per field from index 3 up to, but not including, the last field. A 7-field
            // line yields 3 members from fields 3, 4 and 5, and the final field is never read.
            uint[] members = new uint[data.Length - 4];

            if (!byte.TryParse(data[2], out var count))
            {
                throw new LineParseException("Cannot parse Party Count as a byte.") { LineData = data };
            }

            for (int x = 3; x < data.Length - 1; x++)
            {
                if (!uint.TryParse(data[x], NumberStyles.AllowHexSpecifier, null, out members[x - 3]))
                {
                    throw new LineParseException(string.Format("Cannot parse Party Member ID {0:X4} as a number.", data[x])) { LineData = data };
                }
            }

            // State is assigned only after every field has parsed, so a parse exception leaves the
            // previous party untouched.
            state.PartyCount = count;
            state.PartyMembers = members.ToList();
        }
    }
}
