/*
 * Tracks background markers from ActorControl144 packets in a list that persists across calls, and
 * logs each add, change and remove. A marker is keyed by its marker value from param1. Its first
 * sighting with a real target adds it. A later packet with a different target either moves it or,
 * when the target is 0xE0000000, removes it. Packets that leave a known marker on the same target,
 * or that name 0xE0000000 for an unknown marker, produce no event. The list only changes inside
 * Process, so the order in which packets arrive decides every event.
 */
using FFXIV_ACT_Plugin.Common;
using FFXIV_ACT_Plugin.Common.Models;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory;
using FFXIV_ACT_Plugin.Resource;
using Server_MessageType = Machina.FFXIV.Headers.Server_MessageType;
using Machina.FFXIV.Headers.Korean;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FFXIV_ACT_Plugin.Network
{
    public class ProcessActorControl144
    {
        /// <summary>
        /// Holds only Background markers, at most one per marker value. Adds happen only after a
        /// lookup finds none, which keeps the SingleOrDefault call below from throwing on
        /// duplicates.
        /// </summary>
        private readonly List<NetworkMarker> _Markers;
        private readonly ILogOutput _logOutput;
        private readonly ILogFormat _logFormat;
        private readonly DataEvent _dataEvent;

        /// <summary>
        /// Taken only around the list's creation in the constructor.
        /// </summary>
        private readonly object _MarkerLock = new object();

        public ProcessActorControl144(ILogOutput logOutput, ILogFormat logFormat, DataEvent dataEvent)
        {
            _logOutput = logOutput;
            _logFormat = logFormat;
            _dataEvent = dataEvent;

            lock (_MarkerLock)
            {
                _Markers = new List<NetworkMarker>();
            }
        }

        public void Process(Server_ActorControl144 packetMessage, DateTime packetDate)
        {
            if (packetMessage.MessageHeader.MessageType != Server_MessageType.ActorControl144)
                return;

            // The actor id comes from param2 rather than the header, and the marker value comes
            // from param1.
            uint actorID = packetMessage.param2;
            uint targetID = packetMessage.TargetID;
            uint MarkerType = packetMessage.param1;

            // A zero in either id skips the packet entirely, with no lookup and no log.
            if (targetID != 0 && actorID != 0)
            {
                NetworkMarker marker = _Markers.SingleOrDefault(x => x.MarkerType == NetworkMarker.MarkerTypeEnum.Background && x.Marker == MarkerType);

                if (marker == null)
                {
                    // 0xE0000000 for a marker that is not tracked means there is nothing to clear,
                    // so nothing is added or logged.
                    if (targetID != 0xE0000000)
                    {
                        marker = new NetworkMarker()
                        {
                            ActorID = actorID,
                            TargetID = targetID,
                            MarkerType = NetworkMarker.MarkerTypeEnum.Background,
                            Marker = MarkerType
                        };
                        _Markers.Add(marker);

                        string s = _logFormat.FormatNetworkMarkerMessage(NetworkMarker.MarkerEventEnum.Add, marker.Marker, marker.TargetID, marker.ActorID);
                        _logOutput.WriteLine(LogMessageType.NetworkMarker, packetDate, s);
                        _dataEvent.OnParsedLogLine(LogMessageType.NetworkMarker, s);
                    }
                }
                else
                {
                    // A repeat of the same target leaves the marker unchanged and logs nothing.
                    if (marker.TargetID != targetID)
                    {
                        if (targetID == 0xE0000000)
                        {
                            // The marker is removed before formatting, but its fields are
                            // untouched, so the Remove line still shows the previous target.
                            _Markers.Remove(marker);

                            string s = _logFormat.FormatNetworkMarkerMessage(NetworkMarker.MarkerEventEnum.Remove, marker.Marker, marker.TargetID, marker.ActorID);
                            _logOutput.WriteLine(LogMessageType.NetworkMarker, packetDate, s);
                            _dataEvent.OnParsedLogLine(LogMessageType.NetworkMarker, s);
                        }
                        else
                        {
                            // Only the target moves; ActorID stays as recorded when the marker was
                            // first added, even if this packet's param2 differs.
                            marker.TargetID = targetID;

                            string s = _logFormat.FormatNetworkMarkerMessage(NetworkMarker.MarkerEventEnum.Change, marker.Marker, marker.TargetID, marker.ActorID);
                            _logOutput.WriteLine(LogMessageType.NetworkMarker, packetDate, s);
                            _dataEvent.OnParsedLogLine(LogMessageType.NetworkMarker, s);
                        }
                    }
                }
            }
        }
    }
}
