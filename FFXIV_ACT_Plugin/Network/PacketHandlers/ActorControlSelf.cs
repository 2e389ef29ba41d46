/*
 * Logs two categories of self-directed actor-control packets and ignores every other category.
 * Each logged line is written to the log output and then raised through DataEvent, with no
 * combatant lookup.
 */
using System;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory;
using Machina.FFXIV.Headers;

namespace FFXIV_ACT_Plugin.Network.PacketHandlers
{
    public class ActorControlSelf : IPacketHandler
    {
        private readonly ILogOutput _logOutput;
        private readonly ILogFormat _logFormat;
        private readonly DataEvent _dataEvent;

        public ActorControlSelf(ILogOutput logOutput, ILogFormat logFormat, DataEvent dataEvent)
        {
            _logOutput = logOutput;
            _logFormat = logFormat;
            _dataEvent = dataEvent;
        }

        public uint Opcode => (ushort)Server_MessageType.ActorControlSelf;
        public Type PacketType => typeof(Server_ActorControlSelf);
        public unsafe int PacketLength => sizeof(Server_ActorControlSelf);
        public unsafe void Process(byte[] buffer, DateTime packetDate)
        {
            fixed (byte* bufferPtr = &buffer[0])
            {
                Server_ActorControlSelf packet = *(Server_ActorControlSelf*)bufferPtr;

                if (packet.category == Server_ActorControlCategory.MapEffect109)
                {
                    // A map effect is logged only when param2 has both nonzero low 16 bits and a
                    // nonzero top byte: 0x01000002 passes, while 0x00000002 and 0x01000000 are
                    // dropped.
                    if ((packet.param2 & 0xFFFF) != 0 && (packet.param2 & 0xFF000000) != 0)
                    {
                        // All six params are logged raw, in order, through the generic uint-array
                        // formatter.
                        string line = _logFormat.FormatUIntArray(new uint[] { packet.param1, packet.param2, packet.param3, packet.param4, packet.param5, packet.param6 });
                        _logOutput.WriteLine(LogMessageType.MapEffect, packetDate, line);
                        _dataEvent.OnParsedLogLine(LogMessageType.MapEffect, line);
                    }
                }
                else if (packet.category == Server_ActorControlCategory.LimitBreak505)
                {
                    // Only the low byte of param1 and the low 16 bits of param2 reach the
                    // formatter; the higher bits are discarded.
                    string line = _logFormat.FormatNetworkLimitBreakMessage((byte)(packet.param1 & 0xFF), (ushort)(packet.param2 & 0xFFFF));
                    _logOutput.WriteLine(LogMessageType.NetworkLimitBreak, packetDate, line);
                    _dataEvent.OnParsedLogLine(LogMessageType.NetworkLimitBreak, line);
                }
            }
        }
    }
}
