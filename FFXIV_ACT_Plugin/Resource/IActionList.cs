namespace FFXIV_ACT_Plugin.Resource
{
    /// <summary>
    /// Action-name and action-category lookup by action ID.
    /// </summary>
    public interface IActionList
    {
        string GetActionNameByID(uint ActionID);

        ActionCategory GetActionCategory(uint ActionID);
    }

    /// <summary>
    /// All is both the category of an ordinary action and, in a status limit, "any category".
    /// </summary>
    public enum ActionCategory
    {
        All,
        AutoAttacks,
        Healing,
        Pet,
        LimitBreak
    }
}
