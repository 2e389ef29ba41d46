/*
 * Turns a status-list packet into a log line and a full replacement of the actor's buffs. Process
 * copies the struct from the pinned buffer, packs all 30 status entries into a 93-slot uint array,
 * packs job and levels into one value, and formats these with the packet's HP, MP and shield and
 * the combatant's name and position. After the line is written and raised through DataEvent, a
 * 30-element NetworkBuff array built from the same entries replaces the actor's buffs.
 */
using System;
using FFXIV_ACT_Plugin.Common.Models;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory;
using Machina.FFXIV.Headers;

namespace FFXIV_ACT_Plugin.Network.PacketHandlers
{
    public class StatusEffectList : IPacketHandler
    {
        private readonly INetworkBuffManager _buffManager;
        private readonly ILogFormat _logFormat;
        private readonly ICombatantManager _combatantManager;
        private readonly ILogOutput _logOutput;
        private readonly DataEvent _dataEvent;

        public StatusEffectList(INetworkBuffManager buffManager, ICombatantManager combatantManager, ILogFormat logFormat, ILogOutput logOutput, DataEvent dataEvent)
        {
            _buffManager = buffManager;
            _combatantManager = combatantManager;
            _logFormat = logFormat;
            _logOutput = logOutput;
            _dataEvent = dataEvent;
        }

        public uint Opcode
        {
            get { return (ushort)Server_MessageType.StatusEffectList; }
        }

        public Type PacketType
        {
            get { return typeof(Server_StatusEffectList); }
        }

        public unsafe int PacketLength
        {
            get { return sizeof(Server_StatusEffectList); }
        }

        public unsafe void Process(byte[] buffer, DateTime packetDate)
        {
            fixed (Byte* buffPtr = buffer)
            {
                Server_StatusEffectList pStatusEffectList = *(Server_StatusEffectList*)buffPtr;
                uint ActorId = pStatusEffectList.MessageHeader.ActorID;
                Server_StatusEffectListEntry* pStatusEffect = (Server_StatusEffectListEntry*)&pStatusEffectList.Effects.FixedElementField;
                // There are three header slots, then three per entry: slots 0 and 1 hold Unknown1
                // and Unknown2, slot 2 stays zero, and entry 29 ends at slot 3 + 87 + 2 = 92.
                uint[] LogParams = new uint[90 + 3];
                LogParams[0] = pStatusEffectList.Unknown1;
                LogParams[1] = pStatusEffectList.Unknown2;

                for (byte i = 0; i < 30; i += 1)
                {
                    if (pStatusEffect[i].EffectID != 0)
                    {
                        // Empty entries leave their three slots zero; otherwise EffectID fills the
                        // low 16 bits and OtherInfo is added from bit 16.
                        LogParams[3 + i * 3] = pStatusEffect[i].EffectID + ((uint)pStatusEffect[i].OtherInfo << 16);
                        // Raw float bits of the duration, so 10.0f becomes 0x41200000.
                        LogParams[3 + i * 3 + 1] = BitConverter.ToUInt32(BitConverter.GetBytes(pStatusEffect[i].Duration), 0);
                        LogParams[3 + i * 3 + 2] = pStatusEffect[i].ActorID;
                    }
                }

                var combatant = _combatantManager.GetCombatantById(pStatusEffectList.MessageHeader.ActorID);
                // JobID takes the low byte and Level1, Level2 and Level3 the next ones; JobID 3
                // with Level1 50 and other levels 0 gives 3 + 50 * 256 = 12803.
                uint classValues = pStatusEffectList.JobID + (((uint)pStatusEffectList.Level1) << 8) + (((uint)pStatusEffectList.Level2) << 16) + (((uint)pStatusEffectList.Level3) << 24);
                var formattedLine = _logFormat.FormatStatusListMessage(
                  pStatusEffectList.MessageHeader.ActorID,
                  combatant?.Name,
                  classValues,
                  pStatusEffectList.CurrentHP,
                  pStatusEffectList.MaxHP,
                  pStatusEffectList.CurrentMP,
                  pStatusEffectList.MaxMP,
                  pStatusEffectList.DamageShield,
                  combatant?.PosX,
                  combatant?.PosY,
                  combatant?.PosZ,
                  combatant?.Heading,
                  LogParams);

                this._logOutput.WriteLine(LogMessageType.NetworkStatusList, packetDate, formattedLine);
                _dataEvent.OnParsedLogLine(LogMessageType.NetworkStatusList, formattedLine);

                NetworkBuff[] buffs = new NetworkBuff[30];
                for (byte i = 0; i < 30; i += 1)
                {
                    // Every slot gets an object, with BuffID 0 for empty ones, so the manager
                    // receives 30 entries at their packet positions rather than a compacted list.
                    buffs[i] = new NetworkBuff();
                    buffs[i].BuffID = pStatusEffect[i].EffectID;
                    if (buffs[i].BuffID != 0)
                    {
                        buffs[i].BuffExtra = pStatusEffect[i].OtherInfo;
                        buffs[i].ActorID = pStatusEffect[i].ActorID;
                        // Negative durations are stored as positive, and Timestamp is set only for
                        // nonzero ids.
                        buffs[i].Duration = Math.Abs(pStatusEffect[i].Duration);
                        buffs[i].Timestamp = packetDate;
                    }
                }

                _buffManager.ReplaceAllBuffsForTarget(ActorId, buffs, packetDate);
            }
        }
    }
}
