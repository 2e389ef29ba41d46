/*
 * Names the game client build in use; Unknown is the default value.
 */
namespace FFXIV_ACT_Plugin.Config
{
    public enum FFXIVClientMode
    {
        Unknown,
        FFXIV_32,
        FFXIV_64
    }
}
