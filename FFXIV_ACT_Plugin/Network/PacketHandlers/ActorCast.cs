/*
 * Turns a cast packet into a StartsCasting log line. The combatant manager resolves the caster ID
 * from the message header and the target ID from the packet, and the skill list supplies the
 * action name. The formatted line is written to the log output and then raised as a parsed-line
 * event.
 */
using FFXIV_ACT_Plugin.Common.Models;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory;
using FFXIV_ACT_Plugin.Resource;
using Machina.FFXIV.Headers;
using System;

namespace FFXIV_ACT_Plugin.Network.PacketHandlers
{
    public class ActorCast : IPacketHandler
    {
        private readonly ILogOutput _logOutput;
        private readonly ILogFormat _logFormat;
        private readonly IActionList _skillList;
        private readonly ICombatantManager _combatantManager;
        private readonly DataEvent _dataEvent;

        public ActorCast(ILogOutput logOutput, ILogFormat logFormat, DataEvent dataEvent, IActionList skillList, ICombatantManager combatantManager)
        {
            _logOutput = logOutput;
            _logFormat = logFormat;
            _skillList = skillList;
            _combatantManager = combatantManager;
            _dataEvent = dataEvent;
        }

        public uint Opcode => (ushort)Server_MessageType.ActorCast;

        public Type PacketType => typeof(Server_ActorCast);

        public unsafe int PacketLength => sizeof(Server_ActorCast);

        public unsafe void Process(byte[] buffer, DateTime packetDate)
        {
            fixed (byte* bufferPtr = &buffer[0])
            {
                Server_ActorCast packet = *(Server_ActorCast*)bufferPtr;
                uint casterId = packet.MessageHeader.ActorID;
                // If a lookup yields null, the null-conditional accesses below pass null names and
                // positions instead of failing, and the raw IDs are still logged.
                Combatant caster = _combatantManager.GetCombatantById(casterId);
               
                uint targetId = packet.TargetID;
                Combatant target = _combatantManager.GetCombatantById(targetId);

                // Position and heading come only from the caster; the target contributes just its
                // name.
                string logLine = _logFormat.FormatNetworkCastMessage(casterId, caster?.Name, targetId, target?.Name, packet.ActionID, _skillList.GetActionNameByID(packet.ActionID), packet.CastTime, caster?.PosX, caster?.PosY, caster?.PosZ, caster?.Heading);
                // The same line goes to the log output first and to DataEvent subscribers second.
                _logOutput.WriteLine(LogMessageType.StartsCasting, packetDate, logLine);
                _dataEvent.OnParsedLogLine(LogMessageType.StartsCasting, logLine);
            }
        }
    }
}
