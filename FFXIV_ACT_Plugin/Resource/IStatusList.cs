namespace FFXIV_ACT_Plugin.Resource
{
    /// <summary>
    /// Maps status IDs to display names.
    /// </summary>
    public interface IStatusList
    {
        string GetStatusNameByID(uint StatusID);
    }
}
