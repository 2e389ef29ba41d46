/*
 * Carries overlay settings as event data: two global switches plus properties for each overlay
 * type.
 */
namespace FFXIV_ACT_Plugin.Config
{
    using FFXIV_ACT_Plugin.Common;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Collections.Generic;

    public class OverlayConfig : EventArgs
    {
        public bool UseAlternateOverlayHide;
        public bool EnableOverlays;

        /// <summary>
        /// Keyed by OverlayType, so each type has at most one OverlayProperties entry; the
        /// initializer makes it an empty dictionary rather than null.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720")]
        public Dictionary<OverlayType, OverlayProperties> configs = new Dictionary<OverlayType, OverlayProperties>();
    }
}
