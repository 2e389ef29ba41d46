/*
 * The four targets an overlay can follow, from target to target-of-target.
 */
namespace FFXIV_ACT_Plugin.Common
{
    public enum OverlayType
    {
        Target,
        FocusTarget,
        HoverTarget,
        TargetOfTarget
    }
}
