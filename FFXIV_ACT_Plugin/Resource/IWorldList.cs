namespace FFXIV_ACT_Plugin.Resource
{
    /// <summary>
    /// World-name lookup by numeric ID.
    /// </summary>
    public interface IWorldList
    {
        string GetWorldNameById(uint WorldID);
    }
}
