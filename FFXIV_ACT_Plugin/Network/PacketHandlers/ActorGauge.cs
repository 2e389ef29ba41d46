/*
 * Logs every gauge packet, without filtering, as a JobGaugeGeneric line, writing it to the log
 * output and then raising it through DataEvent.
 */
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory;
using Machina.FFXIV.Headers;
using System;

namespace FFXIV_ACT_Plugin.Network.PacketHandlers
{
    public class ActorGauge : IPacketHandler
    {
        private readonly ILogOutput _logOutput;
        private readonly ILogFormat _logFormat;
        private readonly DataEvent _dataEvent;

        public ActorGauge(ILogOutput logOutput, ILogFormat logFormat, DataEvent dataEvent)
        {
            _logOutput = logOutput;
            _logFormat = logFormat;
            _dataEvent = dataEvent;
        }

        public uint Opcode => (ushort)Server_MessageType.ActorGauge;

        public Type PacketType => typeof(Server_ActorGauge);

        public unsafe int PacketLength => sizeof(Server_ActorGauge);

        public unsafe void Process(byte[] buffer, DateTime packetDate)
        {
            fixed (byte* bufferPtr = &buffer[0])
            {
                Server_ActorGauge packet = *(Server_ActorGauge*)bufferPtr;
                uint actorId = packet.MessageHeader.ActorID;

                // The array order is fixed: the header actor ID comes first, then param1 to param4
                // raw. Anything that reads the line depends on these five positions, and no
                // combatant lookup is made.
                string logLine = _logFormat.FormatUIntArray(new uint[] { actorId, packet.param1, packet.param2, packet.param3, packet.param4 });
                _logOutput.WriteLine(LogMessageType.JobGaugeGeneric, packetDate, logLine);
                _dataEvent.OnParsedLogLine(LogMessageType.JobGaugeGeneric, logLine);
            }
        }
    }
}
