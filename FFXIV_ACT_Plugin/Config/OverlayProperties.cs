/*
 * Holds the position, size, font, visibility and color settings for one overlay, where Colors
 * lists HP ranges, each paired with a color.
 */
namespace FFXIV_ACT_Plugin.Config
{
    using FFXIV_ACT_Plugin.Common;
    using System.Collections.Generic;
    using System.Drawing;

    public class OverlayProperties
    {
        public OverlayType OverlayType;
        public int Left;
        public int Top;
        public int Width;
        public int Height;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720")]
        public Font font;
        public List<OverlayColorConfig> Colors;
        public bool HideOverlay;
        public bool HideName;
        public bool HideHP;
        public bool ClickThrough;
        public int Opacity;
        public bool SolidBackground;
    }

    /// <summary>
    /// One color band: StartHP and EndHP bound an HP range, and Color is tied to that range;
    /// nothing here checks their order or overlap between bands.
    /// </summary>
    public class OverlayColorConfig
    {
        public int StartHP { get; set; }
        public int EndHP { get; set; }
        public Color Color { get; set; }
    }
}
