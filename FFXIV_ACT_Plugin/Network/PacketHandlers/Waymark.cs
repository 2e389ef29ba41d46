/*
 * Decodes a waymark packet and forwards it to the marker manager. Process copies the struct from
 * the pinned buffer, scales the three raw coordinates down by 1000 into floats, and passes them
 * along with the waymark, its status and the header's actor id.
 */
using System;
using Machina.FFXIV.Headers;

namespace FFXIV_ACT_Plugin.Network.PacketHandlers
{
    public class Waymark : IPacketHandler
    {
        private readonly INetworkMarkerManager _markerManager;

        public Waymark(INetworkMarkerManager markerManager)
        {
            _markerManager = markerManager;
        }

        public uint Opcode
        {
            get { return (ushort)Server_MessageType.Waymark; }
        }

        public Type PacketType
        {
            get { return typeof(Server_Waymark); }
        }

        public unsafe int PacketLength
        {
            get { return sizeof(Server_Waymark); }
        }

        public unsafe void Process(byte[] buffer, DateTime packetDate)
        {
            fixed (Byte* buffPtr = buffer)
            {
                Server_Waymark pWaymark = *(Server_Waymark*)buffPtr;
                // Converting to float before dividing keeps the fraction, so a raw 12345 becomes
                // 12.345.
                float pWaymarkPosX = (float)pWaymark.PosX / 1000;
                float pWaymarkPosY = (float)pWaymark.PosY / 1000;
                float pWaymarkPosZ = (float)pWaymark.PosZ / 1000;
                _markerManager.UpdateWaymark(packetDate, pWaymark.Waymark, pWaymark.Status, pWaymark.MessageHeader.ActorID, pWaymarkPosX, pWaymarkPosY, pWaymarkPosZ);
            }
        }
    }
}
