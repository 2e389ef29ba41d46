/*
 * Names the kinds of grouping: none, a single party, or an alliance.
 */
namespace FFXIV_ACT_Plugin.Memory
{
    public enum PartyTypeEnum
    {
        None = 0,
        Party = 1,
        Alliance = 2,
    }
}
