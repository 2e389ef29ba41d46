using FFXIV_ACT_Plugin.Config;
using System;

namespace FFXIV_ACT_Plugin.Parse.EffectEntryStrategy
{
    /// <summary>
    /// Marks damage entries after the action's expected ones as an unknown proc and reports them.
    /// </summary>
    public class UnknownDamage : IEffectEntryStrategy
    {
        private readonly ISettingsMediator _settingsMediator;

        public UnknownDamage(ISettingsMediator settingsMediator)
        {
            _settingsMediator = settingsMediator;
        }

        public Type[] EffectEntryTypes => new[] { typeof(DamageEffectEntry) };

        public int Order => 4;

        public void Apply<T>(EnvironmentState state, ActionEffect actionEffect, T entry) where T : EffectEntry
        {
            DamageEffectEntry damageEntry = entry as DamageEffectEntry;

            if (damageEntry == null)
            {
                return;
            }

            if (actionEffect.Definition == null)
            {
                return;
            }

            // already identified this as a proc
            if (damageEntry.ProcSourceId != 0 && damageEntry.ProcTargetId != 0)
            {
                return;
            }

            // skip if normal proc damage/heal, and if this isn't a proc
            if (entry.EffectIndex <= (actionEffect.Definition.IsDamage ? 1 : 0))
            {
                return;
            }

            // if we arrive here, we do not know what this action did, flagging as Unknown Action.
            damageEntry.ProcActionName = "Unknown";
            damageEntry.SourceNameOverride = "Unknown";

            damageEntry.ProcSourceId = actionEffect.SourceId;
            // A source entry is credited back to the source itself and not to the target.
            damageEntry.ProcTargetId = damageEntry.IsSourceEntry ? actionEffect.SourceId : actionEffect.TargetId;

            // The null-conditional operators mean a missing settings mediator skips the report
            // without throwing.
            _settingsMediator?.ProcessException(actionEffect.Timestamp, "Unknown Damage Proc: " + actionEffect.Definition?.Name);
        }
    }
}
