/*
 * Declares a lookup that turns a numeric buff ID into its name.
 */
namespace FFXIV_ACT_Plugin.Resource
{
    public interface IBuffList
    {
        string GetBuffNameByID(uint BuffID);
    }
}
