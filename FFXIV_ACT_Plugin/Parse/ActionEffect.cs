/*
 * Record of one action's result on one target: sequence and action ids, the per-effect entries,
 * the current and max HP of both sides, and the resolved action definition. CombatantState.Clean
 * drops these 35 seconds after their timestamp.
 */
using FFXIV_ACT_Plugin.Resource.Definitions;
using System;

namespace FFXIV_ACT_Plugin.Parse
{
    public class ActionEffect
    {
        public DateTime Timestamp { get; set; }

        public uint SequenceId { get; set; }

        public uint SourceId { get; set; }

        public uint TargetId { get; set; }

        public uint ActionId { get; set; }

        public int TargetIndex { get; set; }

        public EffectEntry[] Effects { get; set; }

        public uint SourceCurrentHp { get; set; }

        public uint SourceMaxHp { get; set; }

        public uint TargetCurrentHp { get; set; }

        public uint TargetMaxHp { get; set; }

        public FFXIV_ACT_Plugin.Resource.Definitions.Action Definition { get; set; }

        public bool IsKardionApplied { get; set; }
    }
}
