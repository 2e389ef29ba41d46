/*
 * Turns a cast-cancel line into a cancel entry. The source and action ids are read as hex, and the
 * action's name and definition are looked up. The source's recorded casts supply the target.
 * Nothing in the environment state is changed; the entry goes only to the combat data reporter.
 */
using System.Linq;

namespace FFXIV_ACT_Plugin.Parse.ParseStrategy
{
    /// <summary>
    /// Reports an interrupted cast, using the target of the most recent matching cast, or 0 if no
    /// such cast is found.
    /// </summary>
    public class ParseStrategyCancelAbility : IParseStrategy
    {
        private readonly FFXIV_ACT_Plugin.Resource.IActionList _actionlist;
        private readonly IReportCombatData _reportCombatData;
        private readonly FFXIV_ACT_Plugin.Resource.IDefinitionRepository _definitionRepo;

        public ParseStrategyCancelAbility(FFXIV_ACT_Plugin.Resource.IActionList actionlist, IReportCombatData reportCombatData, FFXIV_ACT_Plugin.Resource.IDefinitionRepository definitionRepo)
        {
            _actionlist = actionlist;
            _reportCombatData = reportCombatData;
            _definitionRepo = definitionRepo;
        }

        public void Parse(EnvironmentState state, System.DateTime timestamp, string[] data)
        {
            // Fields up to data[6] are read, so fewer than seven segments is a format error.
            if (data.Length < 7)
            {
                throw new LineFormatException("Line too short.") { LineData = data, ExpectedSegmentCount = 7 };
            }

            if (!uint.TryParse(data[2], System.Globalization.NumberStyles.AllowHexSpecifier, null, out uint sourceId))
            {
                throw new LineParseException("Cannot parse Source Id.") { LineData = data };
            }

            if (!uint.TryParse(data[4], System.Globalization.NumberStyles.AllowHexSpecifier, null, out uint actionId))
            {
                throw new LineParseException("Cannot parse Action Id.") { LineData = data };
            }

            var actionName = _actionlist.GetActionNameByID(actionId);
            var action = _definitionRepo.GetActionById(actionId);

            // Stays 0 when the source is not a known combatant or has no recorded cast of this
            // action. With two casts of the action at different times, the later cast's target is
            // used.
            uint targetId = 0;
            if (state.Combatants.ContainsKey(sourceId))
            {
                var source = state.Combatants[sourceId];
                // The Any check keeps First from throwing when no cast matches.
                if (source.ActionCasts.Any(x => x.ActionId == actionId))
                {
                    targetId = source.ActionCasts.Where(x => x.ActionId == actionId).OrderByDescending(x => x.Timestamp).First().TargetId;
                }
            }

            // When the action has no definition, it is reported as neither heal nor damage.
            // data[6] is passed on as given.
            _reportCombatData.AddCancelEntry(state, timestamp, sourceId, targetId, actionName, data[6], action?.IsHeal ?? false, action?.IsDamage ?? false);
        }
    }
}
