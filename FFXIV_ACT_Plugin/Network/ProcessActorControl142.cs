/*
 * Routes an ActorControl142 packet by its category to one of seven handlers: DoT ticks, cast
 * cancels, deaths, the target-icon log, stances, targetable changes and tethers. The caster is
 * always the header's actor id, resolved once through the combatant manager. Six of the branches
 * format a line, write it under their own log type with the packet time, and raise the parsed-line
 * event with the same text. The stance branch instead records a buff through the buff manager and
 * logs nothing. Categories not matched here fall through silently.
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
    public class ProcessActorControl142
    {
        private readonly ILogOutput _logOutput;
        private readonly ILogFormat _logFormat;
        private readonly ISkillList _skillList;
        private readonly ICombatantManager _combatantManager;
        private readonly INetworkBuffManager _buffManager;
        private readonly DataEvent _dataEvent;

        public ProcessActorControl142(ILogOutput logOutput, ILogFormat logFormat, DataEvent dataEvent, ISkillList skillList, ICombatantManager combatantManager, INetworkBuffManager buffManager)
        {
            _logOutput = logOutput;
            _logFormat = logFormat;
            _skillList = skillList;
            _combatantManager = combatantManager;
            _buffManager = buffManager;
            _dataEvent = dataEvent;
        }
        
        public void Process(Server_ActorControl142 packetMessage, DateTime packetDate)
        {
            if (packetMessage.MessageHeader.MessageType != Server_MessageType.ActorControl142)
                return;

            uint actorID = packetMessage.MessageHeader.ActorID;
            // c may be null for an unknown actor; every branch reads it through ?., so null names
            // and stats reach the formatter rather than throwing.
            Combatant c = _combatantManager.GetCombatantById(actorID);

            if (packetMessage.category == Server_ActorControlCategory.DoT)
            {
                // Only param2 values 3 and 4 are logged: 3 passes false and 4 passes true as the
                // formatter's third argument. Any other param2 in this category produces nothing.
                // param1 and param3 are passed on unchanged.
                if (packetMessage.param2 == 3)
                {
                    string s = _logFormat.FormatNetworkDoTMessage(actorID, c?.Name, false, packetMessage.param1, packetMessage.param3, c?.CurrentHP, c?.MaxHP, c?.CurrentMP, c?.MaxMP, c?.CurrentTP, c?.MaxTP, c?.PosX, c?.PosY, c?.PosZ, c?.Heading);
                    _logOutput.WriteLine(LogMessageType.NetworkDoT, packetDate, s);
                    _dataEvent.OnParsedLogLine(LogMessageType.NetworkDoT, s);
                }
                else if (packetMessage.param2 == 4)
                {
                    string s = _logFormat.FormatNetworkDoTMessage(actorID, c?.Name, true, packetMessage.param1, packetMessage.param3, c?.CurrentHP, c?.MaxHP, c?.CurrentMP, c?.MaxMP, c?.CurrentTP, c?.MaxTP, c?.PosX, c?.PosY, c?.PosZ, c?.Heading);
                    _logOutput.WriteLine(LogMessageType.NetworkDoT, packetDate, s);
                    _dataEvent.OnParsedLogLine(LogMessageType.NetworkDoT, s);
                }
            }
            else if (packetMessage.category == Server_ActorControlCategory.CancelCast)
            {
                // param3 is used both as the logged action id and as the skill-name lookup key.
                // param4 becomes two flags: 0 gives (true, false), 1 gives (false, true), and any
                // other value gives (false, false).
                string s = _logFormat.FormatNetworkCancelMessage(actorID, c?.Name, packetMessage.param3, _skillList.GetSkillNameByID(packetMessage.param3), (packetMessage.param4 == 0), (packetMessage.param4 == 1));
                _logOutput.WriteLine(LogMessageType.NetworkCancelAction, packetDate, s);
                _dataEvent.OnParsedLogLine(LogMessageType.NetworkCancelAction, s);
            }
            else if (packetMessage.category == Server_ActorControlCategory.Death)
            {
                // In a death packet the header actor is the first party and param1 names the
                // second combatant, which is looked up separately.
                uint targetID = packetMessage.param1;
                Combatant c2 = _combatantManager.GetCombatantById(targetID);

                string s = _logFormat.FormatNetworkDeathMessage(actorID, c?.Name, targetID, c2?.Name);
                _logOutput.WriteLine(LogMessageType.NetworkDeath, packetDate, s);
                _dataEvent.OnParsedLogLine(LogMessageType.NetworkDeath, s);
            }
            else if (packetMessage.category == Server_ActorControlCategory.TargetIconLog)
            {
                // Logs the header's Unknown4, the padding and all four params unchanged, with no
                // decoding.
                string s = _logFormat.FormatNetworkTargetIconMessage(actorID, c?.Name, packetMessage.MessageHeader.Unknown4, packetMessage.padding, packetMessage.param1, packetMessage.param2, packetMessage.param3, packetMessage.param4);
                _logOutput.WriteLine(LogMessageType.NetworkTargetIcon, packetDate, s);
                _dataEvent.OnParsedLogLine(LogMessageType.NetworkTargetIcon, s);
            }
            else if (packetMessage.category == Server_ActorControlCategory.AddStance)
            {
                // Only the low 16 bits of param2 and param3 are kept, and the low byte of param1
                // becomes the slot index. For example, param2 0x00120034 gives id 0x0034, and
                // param1 0x105 gives index 0x05.
                ushort id = (ushort)(packetMessage.param2 & 0xFFFF);
                ushort extra = (ushort)(packetMessage.param3 & 0xFFFF);
                byte index = (byte)packetMessage.param1;

                // The stance is stored with the fixed source id 0xE0000000, a zero duration and a
                // final flag of true, whereas status-effect packets pass false.
                _buffManager.AddUpdateBuffForTarget(0xE0000000, actorID, id, extra, 0.0f, packetDate, index, true);
            }
            else if (packetMessage.category == Server_ActorControlCategory.TargetIcon)
            {
                // Here the target id is also taken from the header, so both ids, and both name
                // lookups, refer to the same combatant. Only the low byte of param1 is logged.
                uint targetID = packetMessage.MessageHeader.ActorID;
                Combatant c2 = _combatantManager.GetCombatantById(targetID);
                string s = _logFormat.FormatNetworkTargettableMessage(actorID, c?.Name, targetID, c2?.Name, (byte)(packetMessage.param1 & 0xFF));
                _logOutput.WriteLine(LogMessageType.NetworkTargetable, packetDate, s);
                _dataEvent.OnParsedLogLine(LogMessageType.NetworkTargetable, s);
            }
            else if (packetMessage.category == Server_ActorControlCategory.NetworkTether)
            {
                // The other tether end comes from param3, which is also passed again among the raw
                // values that follow.
                uint other = packetMessage.param3;
                Combatant c2 = _combatantManager.GetCombatantById(other);
                string s = _logFormat.FormatNetworkTetherMessage(actorID, c?.Name, other, c2?.Name, packetMessage.padding, packetMessage.param1, packetMessage.param2, packetMessage.param3, packetMessage.param4, packetMessage.padding1);
                _logOutput.WriteLine(LogMessageType.NetworkTether, packetDate, s);
                _dataEvent.OnParsedLogLine(LogMessageType.NetworkTether, s);
            }
        }
    }
}
