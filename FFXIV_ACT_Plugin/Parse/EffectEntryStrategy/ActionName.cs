/*
 * Fills in display names on heal, damage and resource entries using the action list, keyed only by
 * the effect's action id. ActionName always writes a name. When the list has none, it writes a
 * placeholder built from the id. ActionNameSourceRedirect handles a fixed set of action ids: for
 * those, it replaces the shown source of damage and heal entries with the action's own name. Both
 * declare Order 1.
 */
using System.Linq;
using FFXIV_ACT_Plugin.Resource;

namespace FFXIV_ACT_Plugin.Parse.EffectEntryStrategy
{
    /// <summary>
    /// Linking an Action Name from an at Action ID.
    /// If an action is unknown, Unknown_XX will be used.
    /// </summary>
    public class ActionName : IEffectEntryStrategy
    {
        /// <summary>
        /// Looked up on every Apply call; nothing is cached.
        /// </summary>
        private readonly IActionList _actionList;

        public ActionName(IActionList actionList)
        {
            _actionList = actionList;
        }

        public System.Type[] EffectEntryTypes => new[]
        {
            typeof(HealEffectEntry),
            typeof(DamageEffectEntry),
            typeof(ResourceEffectEntry)
        };

        public int Order => 1;

        public void Apply<T>(EnvironmentState state, ActionEffect actionEffect, T entry)
            where T : EffectEntry
        {
            // The name is looked up once and reused for whichever entry type matches below.
            var action = _actionList.GetActionNameByID(actionEffect.ActionId);

            if (entry is DamageEffectEntry damage)
            {
                // The id is formatted as at least two uppercase hex digits, so action 0x1F becomes
                // "Unknown_1F" and action 7 becomes "Unknown_07".
                damage.ActionName = action ?? $"Unknown_{actionEffect.ActionId:X2}";
            }
            else if (entry is HealEffectEntry heal)
            {
                heal.ActionName = action ?? $"Unknown_{actionEffect.ActionId:X2}";
            }
            else if (entry is ResourceEffectEntry resource)
            {
                resource.ActionName = action ?? $"Unknown_{actionEffect.ActionId:X2}";
            }
        }
    }

    public class ActionNameSourceRedirect : IEffectEntryStrategy
    {
        private readonly IActionList _actionlist;
        /// <summary>
        /// Action ids whose damage or healing is shown under the action's name instead of under the
        /// combatant that produced it.
        /// </summary>
        private readonly uint[] _actionIdRedirectList = new[] 
        { 
            ActionId.OmegaJammer, 
            ActionId.Exhaust,
            ActionId.Exhaust2, 
            ActionId.HeatShock1, 
            ActionId.HeatShock2,
            ActionId.ColdShock1, 
            ActionId.ColdShock2 
        };

        public ActionNameSourceRedirect(IActionList actionList)
        {
            _actionlist = actionList;
        }

        public System.Type[] EffectEntryTypes => new[]
        {
            typeof(DamageEffectEntry),
            typeof(HealEffectEntry)
        };

        public int Order => 1;

        public void Apply<T>(EnvironmentState state, ActionEffect actionEffect, T entry)
            where T : EffectEntry
        {
            // Any other id leaves the entry untouched, and no name lookup is made for it.
            if (_actionIdRedirectList.Contains(actionEffect.ActionId))
            {
                var action = _actionlist.GetActionNameByID(actionEffect.ActionId);

                if (entry is DamageEffectEntry damage)
                {
                    // Whatever the action list returns is stored as the override, with no
                    // placeholder fallback.
                    damage.SourceNameOverride = action;
                }
                else if (entry is HealEffectEntry heal)
                {
                    heal.SourceNameOverride = action;
                }
            }
        }
    }
}
