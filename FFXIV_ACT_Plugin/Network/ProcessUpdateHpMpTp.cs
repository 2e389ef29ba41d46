/*
 * Logs an HP and MP update for the header actor. Current HP and MP are taken from the packet,
 * while the name, max values and position come from the combatant manager's record. The line is
 * written with the packet time, then raised as a parsed-line event, both under the NetworkUnknown
 * log type.
 */
using FFXIV_ACT_Plugin.Common.Models;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory;
using Server_MessageType = Machina.FFXIV.Headers.Server_MessageType;
using Machina.FFXIV.Headers.Korean;
using System;

namespace FFXIV_ACT_Plugin.Network
{
    public class ProcessUpdateHpMpTp
    {        
        private readonly ILogOutput _logOutput;
        private readonly ILogFormat _logFormat;
        private readonly ICombatantManager _combatantManager;
        private readonly DataEvent _dataEvent;

        public ProcessUpdateHpMpTp(ILogOutput logOutput, ILogFormat logFormat, DataEvent dataEvent, ICombatantManager combatantManager)
        {
             _logOutput = logOutput;
             _logFormat = logFormat;             
             _combatantManager = combatantManager;
             _dataEvent = dataEvent;
        }

        public void Process(Server_UpdateHpMpTp packetMessage, DateTime packetDate)
        {
            if (packetMessage.MessageHeader.MessageType != Server_MessageType.UpdateHpMpTp)
                return;            

            uint actorID = packetMessage.MessageHeader.ActorID;
            Combatant c = _combatantManager.GetCombatantById(actorID);
            // If the actor is unknown, the name, max HP and MP and the position are passed as
            // null, while the current HP and MP still come from the packet.
            string s = _logFormat.FormatUpdateHpMpTp(actorID, c?.Name, packetMessage.CurrentHp, c?.MaxHP, (uint)packetMessage.CurrentMp, c?.MaxMP, c?.PosX, c?.PosY, c?.PosZ, c?.Heading);
            // The log line and the event share one log type and the same text.
            _logOutput.WriteLine(LogMessageType.NetworkUnknown, packetDate, s);
            _dataEvent.OnParsedLogLine(LogMessageType.NetworkUnknown, s);
        }
    }
}
