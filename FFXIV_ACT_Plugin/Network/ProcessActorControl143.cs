/*
 * Handles two categories of ActorControl143 packets and ignores every other category. Unknown109
 * packets that pass a bit test on param2 are logged as a raw list of six values. LimitBreak
 * packets are logged with two masked fields. Each line is written to the log output with the
 * packet time, then raised as a parsed-line event with the same log type.
 */
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory;
using Server_MessageType = Machina.FFXIV.Headers.Server_MessageType;
using Machina.FFXIV.Headers.Korean;
using System;

namespace FFXIV_ACT_Plugin.Network
{
    public class ProcessActorControl143
    {
        private readonly ILogOutput _logOutput;
        private readonly ILogFormat _logFormat;
        private readonly DataEvent _dataEvent;

        public ProcessActorControl143(ILogOutput logOutput, ILogFormat logFormat, DataEvent dataEvent)
        {
            _logOutput = logOutput;
            _logFormat = logFormat;
            _dataEvent = dataEvent;
        }
        
        public void Process(Server_ActorControl143 packetMessage, DateTime packetDate)
        {
            if (packetMessage.MessageHeader.MessageType != Server_MessageType.ActorControl143)
                return;
     
            if (packetMessage.category == Server_ActorControlCategory.Unknown109)
            {
                // Logs only when the low 16 bits and the top byte of param2 are both nonzero, so
                // 0x01000001 is logged and 0x00000001 is not.
                if (((uint)(packetMessage.param2 & 0xFFFF) != 0) && (uint)(packetMessage.param2 & 0xFF000000) != 0)
                {
                    // All six params are logged raw; param2 keeps all its bits, including the ones
                    // the test above masked off.
                    string s = _logFormat.FormatUIntArray(packetMessage.param1, packetMessage.param2, packetMessage.param3, packetMessage.param4, packetMessage.param5, packetMessage.param6);
                    _logOutput.WriteLine(LogMessageType.NetworkUnknown2, packetDate, s);
                    _dataEvent.OnParsedLogLine(LogMessageType.NetworkUnknown2, s);
                }
            }
            else if (packetMessage.category == Server_ActorControlCategory.LimitBreak)
            {
                // Keeps the low byte of param1 and the low 16 bits of param2. For example, param1
                // 0x0103 logs 0x03, and param2 0x00027530 logs 0x7530.
                string s = _logFormat.FormatNetworkLimitBreakMessage((byte)(packetMessage.param1 & 0xFF), (uint)(packetMessage.param2 & 0xFFFF));
                _logOutput.WriteLine(LogMessageType.NetworkLimitBreak, packetDate, s);
                _dataEvent.OnParsedLogLine(LogMessageType.NetworkLimitBreak, s);
            }
        }
    }
}
