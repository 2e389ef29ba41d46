/*
 * Declares only the lookup contract; nothing shown fixes what implementations return for an
 * unknown ID or name.
 */
using System;

namespace FFXIV_ACT_Plugin.Resource
{
    /// <summary>
    /// Ability and buff lookups keyed by ID or name.
    /// </summary>
    public interface IAbilityResource
    {

        FFXIV_ACT_Plugin.Resource.Abilities.Buff GetBuffById(uint Id);

        FFXIV_ACT_Plugin.Resource.Abilities.Ability GetAbilityByBuffId(uint Id);

        /// <summary>
        /// The job ID is an input alongside the skill, so one ability can map to different damage
        /// types for different jobs.
        /// </summary>
        DamageType GetDamageTypeForSkill(FFXIV_ACT_Plugin.Resource.Abilities.Ability skill, int jobid);

        FFXIV_ACT_Plugin.Resource.Abilities.Ability GetAbilityByName(string name);
        FFXIV_ACT_Plugin.Resource.Abilities.Ability GetAbilityByID(UInt32 ID);

        bool IsIgnoreAbilityByBuffID(uint BuffID);

        uint[] SkillIDRedirectList { get; }
    }
}
