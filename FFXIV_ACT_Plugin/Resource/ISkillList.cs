/*
 * Declares the skill lookups: name by ID, the item test, the auto-attack test and the current
 * auto-attack name.
 */
namespace FFXIV_ACT_Plugin.Resource
{
    public interface ISkillList
    {
        string GetSkillNameByID(uint SkillID);


        bool IsItemSkillID(uint SkillID);

        bool IsAutoattackSkill(uint SkillID, string skillname);




        string AutoAttackSkillName { get; }
    }
}
