using FFXIV_ACT_Plugin.Config;
using System;
using System.Linq;

namespace FFXIV_ACT_Plugin.Parse.EffectEntryStrategy
{
    /// <summary>
    /// Heal version of the unknown-proc check. It finds the position by searching among heal
    /// entries that are not yet flagged, not by EffectIndex.
    /// </summary>
    public class UnknownProcHeal : IEffectEntryStrategy
    {
        private readonly ISettingsMediator _settingsMediator;

        public UnknownProcHeal(ISettingsMediator settingsMediator)
        {
            _settingsMediator = settingsMediator;
        }

        public Type[] EffectEntryTypes => new[] { typeof(HealEffectEntry) };

        public int Order => 4;

        public void Apply<T>(EnvironmentState state, ActionEffect actionEffect, T entry) where T : EffectEntry
        {
            HealEffectEntry healEntry = entry as HealEffectEntry;

            if (healEntry == null)
            {
                return;
            }

            if (actionEffect.Definition == null)
            {
                return;
            }

            // already identified this as a proc
            if (healEntry.ProcSourceId != 0 && healEntry.ProcTargetId != 0)
            {
                return;
            }

            // skip if normal proc damags eheal and if this isn't a proc
            if (Array.IndexOf(actionEffect.Effects.OfType<HealEffectEntry>().Where(x => x.ProcSourceId == 0 && x.ProcTargetId == 0).ToArray(), healEntry) < (actionEffect.Definition.IsHeal ? 1 : 0))
            {
                return;
            }

            // if we arrive here, we do not know what this action did, we don't know the source then.
            healEntry.ProcActionName = "Unknown";
            healEntry.SourceNameOverride = "Unknown";

            healEntry.ProcSourceId = actionEffect.SourceId;
            healEntry.ProcTargetId = healEntry.IsSourceEntry ? actionEffect.SourceId : actionEffect.TargetId;
            
            // Unlike the damage version, this call has no null check on _settingsMediator.
            _settingsMediator.AddExceptionMessage(actionEffect.Timestamp, "Unknown Heal Proc: " + actionEffect.Definition.Name);
        }
    }
}
