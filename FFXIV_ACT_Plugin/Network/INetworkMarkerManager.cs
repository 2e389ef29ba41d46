/*
 * Contract that receives marker updates decoded from packets: a sign id an actor sets on a target,
 * and a waymark's status and position.
 */
using System;
using Machina.FFXIV.Headers;

namespace FFXIV_ACT_Plugin.Network
{
    public interface INetworkMarkerManager
    {

        void UpdateSign(DateTime packetDate, uint actorId, uint targetId, byte signId);

        void UpdateWaymark(DateTime packetDate, WaymarkType waymark, Server_Waymark.WaymarkStatus status, uint actorId, float x, float y, float z);

    }
}
