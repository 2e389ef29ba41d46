/*
 * Exposes, as a packet handler, the preset waymark message's opcode, its struct type and its
 * unmanaged struct size, and keeps the marker manager passed to its constructor.
 */
using System;
using Machina.FFXIV.Headers;

namespace FFXIV_ACT_Plugin.Network.PacketHandlers
{
    public partial class PresetWaymark : IPacketHandler
    {
        private readonly INetworkMarkerManager _markerManager;

        public PresetWaymark(INetworkMarkerManager markerManager)
        {
            _markerManager = markerManager;
        }

        public uint Opcode
        {
            get { return (ushort)Server_MessageType.PresetWaymark; }
        }

        public Type PacketType
        {
            get { return typeof(Server_PresetWaymark); }
        }

        public unsafe int PacketLength
        {
            get { return sizeof(Server_PresetWaymark); }
        }
    }

}
