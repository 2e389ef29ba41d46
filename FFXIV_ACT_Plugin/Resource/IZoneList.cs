/*
 * Declares a lookup that turns a numeric zone ID into its name.
 */
namespace FFXIV_ACT_Plugin.Resource
{
    public interface IZoneList
    {
        string GetZoneNameById(uint ZoneId);
    }
}
