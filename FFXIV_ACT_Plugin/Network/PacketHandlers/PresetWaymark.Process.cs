using System;
using Machina.FFXIV.Headers;

namespace FFXIV_ACT_Plugin.Network.PacketHandlers
{
    public partial class PresetWaymark
    {
        /// <summary>
        /// Passes each of the preset's eight waymarks to the marker manager, as Waymark does for
        /// one; a waymark whose bit is clear is reported as off.
        /// </summary>
        public unsafe void Process(byte[] buffer, DateTime packetDate)
        {
            fixed (Byte* buffPtr = buffer)
            {
                Server_PresetWaymark pPreset = *(Server_PresetWaymark*)buffPtr;
                for (int i = 0; i < 8; i++)
                {
                    Server_Waymark.WaymarkStatus status = (pPreset.WaymarkStatus & (1 << i)) != 0 ? Server_Waymark.WaymarkStatus.On : Server_Waymark.WaymarkStatus.Off;
                    _markerManager.UpdateWaymark(packetDate, (WaymarkType)i, status, pPreset.MessageHeader.ActorID, (float)pPreset.PosX[i] / 1000, (float)pPreset.PosY[i] / 1000, (float)pPreset.PosZ[i] / 1000);
                }
            }
        }
    }
}
