/*
 * Dispatches actor-control packets by category. Most of the recognised categories become a
 * formatted log line that is written to the log output and then raised through DataEvent; the
 * status-time category only updates the network buff manager. The actor in the message header is
 * resolved once up front, and branches that involve a second combatant look it up from a packet
 * parameter. Categories that match no branch are dropped without output.
 */
using FFXIV_ACT_Plugin.Common.Models;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory;
using FFXIV_ACT_Plugin.Network.PacketHandlers;
using FFXIV_ACT_Plugin.Resource;
using Machina.FFXIV;
using Machina.FFXIV.Headers;
using System;

namespace FFXIV_ACT_Plugin.Network.PacketHandlers
{
    public class ActorControl : IPacketHandler
    {
        private readonly ILogOutput _logOutput;
        private readonly ILogFormat _logFormat;
        private readonly IActionList _skillList;
        private readonly ICombatantManager _combatantManager;
        private readonly INetworkBuffManager _buffManager;
        private readonly DataEvent _dataEvent;

        public ActorControl(ILogOutput logOutput, ILogFormat logFormat, DataEvent dataEvent, IActionList skillList, ICombatantManager combatantManager, INetworkBuffManager buffManager)
        {
            _logOutput = logOutput;
            _logFormat = logFormat;
            _skillList = skillList;
            _combatantManager = combatantManager;
            _buffManager = buffManager;
            _dataEvent = dataEvent;
        }

        public uint Opcode => (ushort)Server_MessageType.ActorControl;

        public Type PacketType => typeof(Server_ActorControl);

        public unsafe int PacketLength => sizeof(Server_ActorControl);

        public unsafe void Process(byte[] buffer, DateTime packetDate)
        {
            fixed (byte* bufferPtr = &buffer[0])
            {
                Server_ActorControl packet = *(Server_ActorControl*)bufferPtr;
                uint actorId = packet.MessageHeader.ActorID;
                Combatant actor = _combatantManager.GetCombatantById(actorId);

                // Categories 1541 and 1540 are compared as raw integers and share one formatter;
                // they differ only in the third argument, which is false here and true in the next
                // branch.
                if ((int)packet.category == 1541)
                {
                    // param3 names the other combatant, and its ID is logged even when no lookup
                    // is made.
                    uint otherId = packet.param3;

                    Combatant other = null;
                    // Zero and 0xE0000000 skip the lookup, so other stays null and its name, HP,
                    // MP and position are passed as null.
                    if (otherId > 0 && otherId != 0xE0000000)
                        other = _combatantManager.GetCombatantById(otherId);

                    // param4 is placed between the other combatant's ID and its name in the
                    // argument list, and param1 and param2 are passed unchanged.
                    string logLine = _logFormat.FormatNetworkDoTMessage(actorId, actor?.Name, false, packet.param1, packet.param2, actor?.CurrentHP, actor?.MaxHP, actor?.CurrentMP, actor?.MaxMP, actor?.PosX, actor?.PosY, actor?.PosZ, actor?.Heading, otherId, other?.Name, packet.param4, other?.CurrentHP, other?.MaxHP, other?.CurrentMP, other?.MaxMP, other?.PosX, other?.PosY, other?.PosZ, other?.Heading);
                    _logOutput.WriteLine(LogMessageType.NetworkDoT, packetDate, logLine);
                    _dataEvent.OnParsedLogLine(LogMessageType.NetworkDoT, logLine);
                }
                else if ((int)packet.category == 1540)
                {
                    uint otherId = packet.param3;

                    Combatant other = null;
                    if (otherId > 0 && otherId != 0xE0000000)
                        other = _combatantManager.GetCombatantById(otherId);

                    // Identical to the 1541 branch except that true is passed as the third
                    // argument.
                    string logLine = _logFormat.FormatNetworkDoTMessage(actorId, actor?.Name, true, packet.param1, packet.param2, actor?.CurrentHP, actor?.MaxHP, actor?.CurrentMP, actor?.MaxMP, actor?.PosX, actor?.PosY, actor?.PosZ, actor?.Heading, otherId, other?.Name, packet.param4, other?.CurrentHP, other?.MaxHP, other?.CurrentMP, other?.MaxMP, other?.PosX, other?.PosY, other?.PosZ, other?.Heading);
                    _logOutput.WriteLine(LogMessageType.NetworkDoT, packetDate, logLine);
                    _dataEvent.OnParsedLogLine(LogMessageType.NetworkDoT, logLine);
                }
                else if (packet.category == Server_ActorControlCategory.Cancelcast)
                {
                    // param3 is both the logged action ID and the key used to look up its name.
                    // param4 becomes two flags: 0 gives (true, false), 1 gives (false, true), and
                    // any other value gives (false, false).
                    string logLine = _logFormat.FormatNetworkCancelMessage(actorId, actor?.Name, packet.param3, _skillList.GetActionNameByID(packet.param3), packet.param4 == 0, packet.param4 == 1);
                    _logOutput.WriteLine(LogMessageType.CancelAbility, packetDate, logLine);
                    _dataEvent.OnParsedLogLine(LogMessageType.CancelAbility, logLine);
                }
                else if (packet.category == Server_ActorControlCategory.Death6)
                {
                    uint sourceId = packet.param1;
                    // The header actor is passed first and the combatant named by param1 second,
                    // as the source; no zero check is made before this lookup.
                    Combatant source = _combatantManager.GetCombatantById(sourceId);
                    string logLine = _logFormat.FormatNetworkDeathMessage(actorId, actor?.Name, sourceId, source?.Name);
                    _logOutput.WriteLine(LogMessageType.Death, packetDate, logLine);
                    _dataEvent.OnParsedLogLine(LogMessageType.Death, logLine);
                }
                else if (packet.category == Server_ActorControlCategory.TargetIcon34)
                {
                    // The header's Unknown4 and the packet's padding field are logged unchanged
                    // alongside all four params.
                    string logLine = _logFormat.FormatNetworkTargetIconMessage(actorId, actor?.Name, packet.MessageHeader.Unknown4, packet.padding, packet.param1, packet.param2, packet.param3, packet.param4);
                    _logOutput.WriteLine(LogMessageType.NetworkTargetIcon, packetDate, logLine);
                    _dataEvent.OnParsedLogLine(LogMessageType.NetworkTargetIcon, logLine);
                }
                else if (packet.category == Server_ActorControlCategory.StatusEffectTimeChange22)
                {
                    // Only the low 16 bits of param2 and param3 are kept; for example, param2
                    // 0x000100F0 gives statusId 0x00F0. stacks is the low byte of param1.
                    ushort statusId = (ushort)(packet.param2 & 0xFFFF);
                    ushort duration = (ushort)(packet.param3 & 0xFFFF);
                    byte stacks = (byte)packet.param1;

                    // This category writes no log line. It updates the buff for actorId with
                    // 0xE0000000 as the first argument, together with the constants 0 and true.
                    _buffManager.AddUpdateBuffForTarget(0xE0000000, actorId, statusId, duration, 0, packetDate, stacks, true);
                }
                else if (packet.category == Server_ActorControlCategory.Targetable54)
                {
                    // sourceID is read from the same header field as actorId, so both looked-up
                    // combatants are the same one; only the low byte of param1 is logged.
                    uint sourceID = packet.MessageHeader.ActorID;
                    Combatant source = _combatantManager.GetCombatantById(sourceID);

                    string line = _logFormat.FormatNetworkTargettableMessage(actorId, actor?.Name, sourceID, source?.Name, (byte)(packet.param1 & 0xFF));
                    _logOutput.WriteLine(LogMessageType.NetworkTargetable, packetDate, line);
                    _dataEvent.OnParsedLogLine(LogMessageType.NetworkTargetable, line);
                }
                else if (packet.category == Server_ActorControlCategory.Tether35)
                {
                    uint otherId = packet.param3;
                    // Unlike the DoT branches, param3 is looked up without filtering out zero or
                    // 0xE0000000. It is logged twice: once as the other ID and again among the raw
                    // params, along with both padding fields.
                    Combatant other = _combatantManager.GetCombatantById(otherId);

                    string logLine = _logFormat.FormatNetworkTetherMessage(actorId, actor?.Name, otherId, other?.Name, packet.padding, packet.param1, packet.param2, packet.param3, packet.param4, packet.padding1);
                    _logOutput.WriteLine(LogMessageType.NetworkTethers, packetDate, logLine);
                    _dataEvent.OnParsedLogLine(LogMessageType.NetworkTethers, logLine);
                }
            }
        }
    }
}
