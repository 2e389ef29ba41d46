/*
 * Logs a third status-list variant and replaces the actor's buffs from it. Process copies the
 * struct from the pinned buffer and packs the 30 entries into a 90-slot array with no header
 * slots. It then formats the line with only the actor id and the combatant name, leaving out HP,
 * job and position. The line is written and raised as StatusList3, after which a 30-element
 * NetworkBuff array replaces the actor's buffs.
 */
using System;
using FFXIV_ACT_Plugin.Common.Models;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory;
using Machina.FFXIV.Headers;

namespace FFXIV_ACT_Plugin.Network.PacketHandlers
{
    public class StatusEffectList3 : IPacketHandler
    {
        private readonly INetworkBuffManager _buffManager;
        private readonly ILogFormat _logFormat;
        private readonly ICombatantManager _combatantManager;
        private readonly ILogOutput _logOutput;
        private readonly DataEvent _dataEvent;

        public StatusEffectList3(INetworkBuffManager buffManager, ICombatantManager combatantManager, ILogFormat logFormat, ILogOutput logOutput, DataEvent dataEvent)
        {
            _buffManager = buffManager;
            _combatantManager = combatantManager;
            _logFormat = logFormat;
            _logOutput = logOutput;
            _dataEvent = dataEvent;
        }

        public uint Opcode
        {
            get { return (ushort)Server_MessageType.StatusEffectList3; }
        }

        public Type PacketType
        {
            get { return typeof(Server_StatusEffectList3); }
        }

        public unsafe int PacketLength
        {
            get { return sizeof(Server_StatusEffectList3); }
        }

        public unsafe void Process(byte[] buffer, DateTime packetDate)
        {
            fixed (Byte* buffPtr = buffer)
            {
                // buffer must be at least PacketLength bytes long; the cast does not check.
                Server_StatusEffectList3 pStatusEffectList = *(Server_StatusEffectList3*)buffPtr;
                uint ActorId = pStatusEffectList.MessageHeader.ActorID;
                Server_StatusEffectListEntry* pStatusEffect = (Server_StatusEffectListEntry*)&pStatusEffectList.Effects.FixedElementField;
                // Exactly 3 * 30 slots: entry i starts at slot 3i, so entry 29 ends at slot 89.
                uint[] LogParams = new uint[90];

                for (byte i = 0; i < 30; i += 1)
                {
                    if (pStatusEffect[i].EffectID != 0)
                    {
                        // The packed id has EffectID in the low bits and OtherInfo from bit 16;
                        // skipped entries stay zero in all three slots.
                        LogParams[i * 3] = pStatusEffect[i].EffectID + ((uint)pStatusEffect[i].OtherInfo << 16);
                        // Duration as raw float bits, so 1.5f gives 0x3FC00000.
                        LogParams[i * 3 + 1] = BitConverter.ToUInt32(BitConverter.GetBytes(pStatusEffect[i].Duration), 0);
                        LogParams[i * 3 + 2] = pStatusEffect[i].ActorID;
                    }
                }

                var combatant = _combatantManager.GetCombatantById(pStatusEffectList.MessageHeader.ActorID);
                // FormatStatusListMessage3 receives only the id, the name and the params, unlike
                // the other list handlers.
                var formattedLine = _logFormat.FormatStatusListMessage3(
                    pStatusEffectList.MessageHeader.ActorID,
                    combatant?.Name,
                    LogParams);

                this._logOutput.WriteLine(LogMessageType.StatusList3, packetDate, formattedLine);
                _dataEvent.OnParsedLogLine(LogMessageType.StatusList3, formattedLine);

                NetworkBuff[] buffs = new NetworkBuff[30];
                for (byte i = 0; i < 30; i += 1)
                {
                    // All 30 slots are filled; empty ones have BuffID 0 and their other fields
                    // left at defaults.
                    buffs[i] = new NetworkBuff();
                    buffs[i].BuffID = pStatusEffect[i].EffectID;
                    if (buffs[i].BuffID != 0)
                    {
                        buffs[i].BuffExtra = pStatusEffect[i].OtherInfo;
                        buffs[i].ActorID = pStatusEffect[i].ActorID;
                        // The absolute value is stored, and Timestamp is set to packetDate, only
                        // for nonzero ids.
                        buffs[i].Duration = Math.Abs(pStatusEffect[i].Duration);
                        buffs[i].Timestamp = packetDate;
                    }
                }

                _buffManager.ReplaceAllBuffsForTarget(ActorId, buffs, packetDate);
            }
        }
    }
}
