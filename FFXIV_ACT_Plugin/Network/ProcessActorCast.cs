/*
 * Turns an ActorCast packet into one network-action log line. It looks up the caster and the
 * target by id in the combatant manager and resolves the action name from the skill list. It
 * formats the line, writes it to the log output stamped with the packet time, then raises the
 * parsed-line event with the same text. Packets whose header carries another message type are
 * ignored.
 */
using FFXIV_ACT_Plugin.Common.Models;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory;
using FFXIV_ACT_Plugin.Resource;
using Server_MessageType = Machina.FFXIV.Headers.Server_MessageType;
using Machina.FFXIV.Headers.Korean;
using System;

namespace FFXIV_ACT_Plugin.Network
{
    public class ProcessActorCast
    {        
        private readonly ILogOutput _logOutput;
        private readonly ILogFormat _logFormat;
        private readonly ISkillList _skillList;
        private readonly ICombatantManager _combatantManager;
        private readonly DataEvent _dataEvent;

        public ProcessActorCast(ILogOutput logOutput, ILogFormat logFormat, DataEvent dataEvent, ISkillList skillList, ICombatantManager combatantManager)
        {
             _logOutput = logOutput;
             _logFormat = logFormat;
             _skillList = skillList;
             _combatantManager = combatantManager;          
             _dataEvent = dataEvent;
        }

        public void Process(Server_ActorCast packetMessage, DateTime packetDate)
        {
            // The header type is checked again here, so a mis-routed struct returns without
            // logging anything.
            if (packetMessage.MessageHeader.MessageType != Server_MessageType.ActorCast)
                return;
         
            uint actorID = packetMessage.MessageHeader.ActorID;
            // Either lookup may return null; the ?. operators then pass a null name, so casts by
            // or on unknown actors still produce a line.
            Combatant c = _combatantManager.GetCombatantById(actorID);

            uint targetID = packetMessage.TargetID;
            Combatant c2 = _combatantManager.GetCombatantById(targetID);

            // The same uint cast of ActionID serves as both the logged id and the key for the
            // skill-name lookup.
            string s = _logFormat.FormatNetworkCastMessage(actorID, c?.Name, targetID, c2?.Name, (uint)packetMessage.ActionID, _skillList.GetSkillNameByID((uint)packetMessage.ActionID), packetMessage.CastTime);
            // The line is written to the log before the event fires, and both receive the
            // identical string.
            _logOutput.WriteLine(LogMessageType.NetworkAction, packetDate, s);
            _dataEvent.OnParsedLogLine(LogMessageType.NetworkAction, s);
        }
    }
}
