/*
 * Marks damage entries as auto-attacks when the action list puts the action in the AutoAttacks
 * category. Entries already attributed to a proc are always marked false.
 */
using System;
using FFXIV_ACT_Plugin.Resource;

namespace FFXIV_ACT_Plugin.Parse.EffectEntryStrategy
{
    /// <summary>
    /// Tags which entries are auto-attacks.
    /// </summary>
    public class AutoAttackDamage : IEffectEntryStrategy
    {
        private readonly IActionList _actionList;

        public AutoAttackDamage(IActionList actionList)
        {
            _actionList = actionList;
        }

        public System.Type[] EffectEntryTypes => new[]
        {
            typeof(DamageEffectEntry)
        };

        public int Order => 1;

        public void Apply<T>(EnvironmentState state, ActionEffect actionEffect, T entry)
            where T : EffectEntry
        {
            // Non-damage entries return without change.
            var effect = entry as DamageEffectEntry;

            if (effect == null)
            {
                return;
            }
            
            // Procs are never auto-attacks.
            if (!String.IsNullOrWhiteSpace(effect.ProcActionName))
            {
                // A non-blank ProcActionName means a proc strategy has already tied this hit to a
                // status effect, so the category lookup is skipped.
                effect.IsAutoAttack = false;
                return;
            }

            // Any category other than AutoAttacks, including an unknown action, sets the flag to
            // false.
            effect.IsAutoAttack =
                _actionList.GetActionCategory(actionEffect.ActionId) == ActionCategory.AutoAttacks;
        }
    }
}
