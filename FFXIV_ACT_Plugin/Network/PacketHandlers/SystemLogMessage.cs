/*
 * Logs a system log message packet as a plain list of numbers. Process copies the struct from the
 * pinned buffer and puts unknown1, logmessageid and the three params, in that order, into a
 * five-element array. It formats that array with FormatUIntArray, writes it as SystemLogMessage
 * and raises it through DataEvent. No combatant lookup or buff update takes place.
 */
using System;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory;
using Machina.FFXIV.Headers;

namespace FFXIV_ACT_Plugin.Network.PacketHandlers
{
    public class SystemLogMessage : IPacketHandler
    {
        private readonly ILogOutput _logOutput;
        private readonly ILogFormat _logFormat;
        private readonly DataEvent _dataEvent;

        public SystemLogMessage(ILogOutput logOutput, ILogFormat logFormat, DataEvent dataEvent)
        {
            _logOutput = logOutput;
            _logFormat = logFormat;
            _dataEvent = dataEvent;
        }

        public uint Opcode
        {
            get { return (ushort)Server_MessageType.SystemLogMessage; }
        }

        public Type PacketType
        {
            get { return typeof(Server_SystemLogMessage); }
        }

        public unsafe int PacketLength
        {
            get { return sizeof(Server_SystemLogMessage); }
        }

        public unsafe void Process(byte[] buffer, DateTime packetDate)
        {
            fixed (Byte* buffPtr = buffer)
            {
                Server_SystemLogMessage pSLM = *(Server_SystemLogMessage*)buffPtr;
                // The array order sets the field order in the line, so reordering it changes which
                // value appears at each position of every SystemLogMessage line.
                var formattedLine = _logFormat.FormatUIntArray(new uint[] { pSLM.unknown1, pSLM.logmessageid, pSLM.param1, pSLM.param2, pSLM.param3 });
                _logOutput.WriteLine(LogMessageType.SystemLogMessage, packetDate, formattedLine);
                _dataEvent.OnParsedLogLine(LogMessageType.SystemLogMessage, formattedLine);
            }
        }
    }
}
