/*
 * Declares one entry point for resource lookups: zone, world, skill and buff names by ID, item and
 * auto-attack tests for skills, the current auto-attack name, and access to the ability and name
 * resources.
 */
namespace FFXIV_ACT_Plugin.Resource
{
    public interface IResourceData
    {


        string GetZoneNameById(uint ZoneID);
        string GetWorldNameById(uint WorldID);


        string GetSkillNameByID(uint SkillID);
        bool IsItemSkillID(uint SkillID);


        string GetBuffNameByID(uint BuffID);


        bool IsAutoattackSkill(uint SkillID, string skillname);





        string AutoAttackSkillName { get; } 

        IAbilityResource AbilityResource { get; }

        INameResource NameResource { get; }


    }
}
