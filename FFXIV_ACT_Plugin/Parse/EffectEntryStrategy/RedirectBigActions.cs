/*
 * Overwrites the action name on every heal entry with the name from the action list. When the list
 * has none, it writes a placeholder that carries the id in decimal.
 */
using System;
using FFXIV_ACT_Plugin.Resource;

namespace FFXIV_ACT_Plugin.Parse.EffectEntryStrategy
{
    /// <summary>
    /// Sets the action name of heal entries.
    /// </summary>
    public class RedirectBigActions : IEffectEntryStrategy
    {
        private readonly IActionList _actionList;
        
        public RedirectBigActions(IActionList actionList)
        {
            _actionList = actionList;
        }

        public System.Type[] EffectEntryTypes => new[]
        {
            typeof(HealEffectEntry)
        };

        public int Order => 1;

        public void Apply<T>(EnvironmentState state, ActionEffect actionEffect, T entry)
            where T : EffectEntry
        {
            var heal = entry as HealEffectEntry;

            if (heal == null)
            {
                return;
            }
            var action = _actionList.GetActionNameByID(actionEffect.ActionId);
            // The id is in decimal here: action 31 gives "Unknown_31", where ActionName would
            // write "Unknown_1F". Any name set earlier is replaced.
            heal.ActionName = action ?? $"Unknown_{actionEffect.ActionId}";
        }
    }
}
