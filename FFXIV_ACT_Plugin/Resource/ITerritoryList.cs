namespace FFXIV_ACT_Plugin.Resource
{
    /// <summary>
    /// Territory-name lookup by numeric ID.
    /// </summary>
    public interface ITerritoryList
    {
        string GetTerritoryNameById(uint TerritoryId);
    }
}
