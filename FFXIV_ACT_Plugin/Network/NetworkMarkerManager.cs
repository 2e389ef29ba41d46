using System;
using System.Collections.Concurrent;
using FFXIV_ACT_Plugin.Common;
using Machina.FFXIV.Headers;

namespace FFXIV_ACT_Plugin.Network
{
    /// <summary>
    /// The signs and waymarks as the network last reported them: one target per sign, one
    /// position per waymark.
    /// </summary>
    public class NetworkMarkerManager : INetworkMarkerManager
    {
        public ConcurrentDictionary<byte, NetworkMarker> Signs { get; } = new ConcurrentDictionary<byte, NetworkMarker>();

        public ConcurrentDictionary<WaymarkType, NetworkMarker> Waymarks { get; } = new ConcurrentDictionary<WaymarkType, NetworkMarker>();

        /// <summary>
        /// A target of 0 or 0xE0000000 takes the sign away.
        /// </summary>
        public void UpdateSign(DateTime packetDate, uint actorId, uint targetId, byte signId)
        {
            if (targetId == 0 || targetId == 0xE0000000)
                Signs.TryRemove(signId, out _);
            else
                Signs[signId] = new NetworkMarker { MarkerType = NetworkMarker.MarkerTypeEnum.Sign, Marker = signId, ActorID = actorId, TargetID = targetId };
        }

        public void UpdateWaymark(DateTime packetDate, WaymarkType waymark, Server_Waymark.WaymarkStatus status, uint actorId, float x, float y, float z)
        {
            if (status == Server_Waymark.WaymarkStatus.On)
                Waymarks[waymark] = new NetworkMarker { MarkerType = NetworkMarker.MarkerTypeEnum.Waymark, Marker = (uint)waymark, ActorID = actorId, PosX = x, PosY = y, PosZ = z };
            else
                Waymarks.TryRemove(waymark, out _);
        }
    }
}
