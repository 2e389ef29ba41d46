/*
 * Forwards target-sign packets to the network marker manager instead of the log; packets in any
 * other category return at once.
 */
using FFXIV_ACT_Plugin.Memory;
using Machina.FFXIV.Headers;
using System;

namespace FFXIV_ACT_Plugin.Network.PacketHandlers
{
    public class ActorControlTarget : IPacketHandler
    {
        private readonly INetworkMarkerManager _markerManager;

        public ActorControlTarget(INetworkMarkerManager markerManager)
        {
            _markerManager = markerManager;
        }

        public uint Opcode => (ushort)Server_MessageType.ActorControlTarget;

        public Type PacketType => typeof(Server_ActorControlTarget);

        public unsafe int PacketLength => sizeof(Server_ActorControlTarget);

        public unsafe void Process(byte[] buffer, DateTime packetDate)
        {
            fixed (byte* bufferPtr = &buffer[0])
            {
                Server_ActorControlTarget packet = *(Server_ActorControlTarget*)bufferPtr;
                if (packet.category != Server_ActorControlCategory.SetTargetSign502)
                    return;

                uint otherId = packet.param2;
                // A param2 of 0xE0000000 is normalised to 0 before it reaches UpdateSign, so the
                // manager sees one value for both.
                if (otherId == 0xE0000000)
                    otherId = 0;

                uint targetId = packet.TargetID;
                // The sign ID is the low byte of param1. UpdateSign receives the packet time, the
                // normalised param2 ID, the packet's TargetID and that byte.
                byte signId = (byte)(packet.param1 & 0xFF);
                _markerManager.UpdateSign(packetDate, otherId, targetId, signId);

            }
        }
    }
}
