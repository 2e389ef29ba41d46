/*
 * Shows damage and heal entries under the fixed source name "Limit Break" when the action list
 * puts the action in the LimitBreak category, instead of under the acting combatant. Other entries
 * and other categories are left unchanged.
 */
using System;
using FFXIV_ACT_Plugin.Resource;

namespace FFXIV_ACT_Plugin.Parse.EffectEntryStrategy
{
    public class RedirectLimitBreak : IEffectEntryStrategy
    {
        private readonly IActionList _actionList;

        public Type[] EffectEntryTypes => new[]
        {
            typeof(DamageEffectEntry), 
            typeof(HealEffectEntry)
        };

        public int Order => 1;

        public RedirectLimitBreak(IActionList actionList)
        {
            _actionList = actionList;
        }
        public void Apply<T>(EnvironmentState state, ActionEffect actionEffect, T entry) where T : EffectEntry
        {
            // The category is looked up on every call, before the entry type is checked.
            if (_actionList.GetActionCategory(actionEffect.ActionId) == ActionCategory.LimitBreak)
            {
                if (entry is DamageEffectEntry damage)
                {
                    damage.SourceNameOverride = "Limit Break";
                }
                else if (entry is HealEffectEntry heal)
                {
                    heal.SourceNameOverride = "Limit Break";
                }
            }
        }
    }
}
