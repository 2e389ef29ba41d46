using System;
using FFXIV_ACT_Plugin.Common;

namespace FFXIV_ACT_Plugin.Overlay
{
    /// <summary>
    /// Raised by an overlay window when it is moved or resized; for a resize X and Y carry the
    /// width and height.
    /// </summary>
    public class OverlayEventArgs : EventArgs
    {
        public OverlayEventArgs(OverlayType overlayType, int x, int y)
        {
            this.OverlayType = overlayType;
            this.X = x;
            this.Y = y;
        }

        public OverlayType OverlayType { get; private set; }
        public int X { get; private set; }
        public int Y { get; private set; }
    }
}
