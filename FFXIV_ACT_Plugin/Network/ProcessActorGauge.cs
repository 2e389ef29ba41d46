/*
 * Logs an ActorGauge packet as a raw list of unsigned values under the job-gauge log type. It
 * writes the line with the packet time, then raises the parsed-line event with the same text. No
 * combatant lookup is made.
 */
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory;
using Server_MessageType = Machina.FFXIV.Headers.Server_MessageType;
using Machina.FFXIV.Headers.Korean;
using System;

namespace FFXIV_ACT_Plugin.Network
{
    public class ProcessActorGauge
    {
        private readonly ILogOutput _logOutput;
        private readonly ILogFormat _logFormat;
        private readonly DataEvent _dataEvent;

        public ProcessActorGauge(ILogOutput logOutput, ILogFormat logFormat, DataEvent dataEvent)
        {
            _logOutput = logOutput;
            _logFormat = logFormat;
            _dataEvent = dataEvent;
        }

        public void Process(Server_ActorGauge packetMessage, DateTime packetDate)
        {
            if (packetMessage.MessageHeader.MessageType != Server_MessageType.ActorGauge)
                return;
   
            uint actorId = packetMessage.MessageHeader.ActorID;

            // The list order is fixed: the header actor id first, then param1 to param4 unchanged.
            string s = _logFormat.FormatUIntArray(actorId, packetMessage.param1, packetMessage.param2, packetMessage.param3, packetMessage.param4);
            _logOutput.WriteLine(LogMessageType.NetworkJobGaugeInfo, packetDate, s);
            _dataEvent.OnParsedLogLine(LogMessageType.NetworkJobGaugeInfo, s);
        }
    }
}
