/*
 * Handles the StatusEffectList2 message the same way StatusEffectList handles its own. The packet
 * struct is copied from the pinned buffer, its 30 entries are packed into a 93-slot log array, and
 * the line is formatted with job and level values, the packet's HP, MP and shield, and the
 * combatant's name and position. The line is written and raised as NetworkStatusList, and then the
 * same entries, as 30 NetworkBuff objects, replace the actor's buffs.
 */
using System;
using FFXIV_ACT_Plugin.Common.Models;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory;
using Machina.FFXIV.Headers;

namespace FFXIV_ACT_Plugin.Network.PacketHandlers
{
    public class StatusEffectList2 : IPacketHandler
    {
        private readonly INetworkBuffManager _buffManager;
        private readonly ILogFormat _logFormat;
        private readonly ICombatantManager _combatantManager;
        private readonly ILogOutput _logOutput;
        private readonly DataEvent _dataEvent;

        public StatusEffectList2(INetworkBuffManager buffManager, ICombatantManager combatantManager, ILogFormat logFormat, ILogOutput logOutput, DataEvent dataEvent)
        {
            _buffManager = buffManager;
            _combatantManager = combatantManager;
            _logFormat = logFormat;
            _logOutput = logOutput;
            _dataEvent = dataEvent;
        }

        public uint Opcode
        {
            get { return (ushort)Server_MessageType.StatusEffectList2; }
        }

        public Type PacketType
        {
            get { return typeof(Server_StatusEffectList2); }
        }

        public unsafe int PacketLength
        {
            get { return sizeof(Server_StatusEffectList2); }
        }

        public unsafe void Process(byte[] buffer, DateTime packetDate)
        {
            fixed (Byte* buffPtr = buffer)
            {
                // Copying the struct reads PacketLength bytes from buffer with no length check.
                Server_StatusEffectList2 pStatusEffectList = *(Server_StatusEffectList2*)buffPtr;
                uint ActorId = pStatusEffectList.MessageHeader.ActorID;
                Server_StatusEffectListEntry* pStatusEffect = (Server_StatusEffectListEntry*)&pStatusEffectList.Effects.FixedElementField;
                // Index 2 is never written and stays zero; entry i occupies slots 3 + 3i through 5
                // + 3i, so entry 0 uses slots 3 to 5.
                uint[] LogParams = new uint[90 + 3];
                LogParams[0] = pStatusEffectList.Unknown1;
                LogParams[1] = pStatusEffectList.Unknown2;

                for (byte i = 0; i < 30; i += 1)
                {
                    if (pStatusEffect[i].EffectID != 0)
                    {
                        // For EffectID 0x0100 and OtherInfo 0x0002, the packed value is
                        // 0x00020100.
                        LogParams[3 + i * 3] = pStatusEffect[i].EffectID + ((uint)pStatusEffect[i].OtherInfo << 16);
                        LogParams[3 + i * 3 + 1] = BitConverter.ToUInt32(BitConverter.GetBytes(pStatusEffect[i].Duration), 0);
                        LogParams[3 + i * 3 + 2] = pStatusEffect[i].ActorID;
                    }
                }

                // When the lookup yields null, name and position pass as null.
                var combatant = _combatantManager.GetCombatantById(pStatusEffectList.MessageHeader.ActorID);
                // Level1, Level2 and Level3 are added at bits 8, 16 and 24 above JobID.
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
                    // A new NetworkBuff fills each of the 30 slots, so position i in the array
                    // matches entry i in the packet even when that entry is empty.
                    buffs[i] = new NetworkBuff();
                    buffs[i].BuffID = pStatusEffect[i].EffectID;
                    if (buffs[i].BuffID != 0)
                    {
                        buffs[i].BuffExtra = pStatusEffect[i].OtherInfo;
                        buffs[i].ActorID = pStatusEffect[i].ActorID;
                        // Duration is made non-negative here, while the log line kept the signed
                        // float bits.
                        buffs[i].Duration = Math.Abs(pStatusEffect[i].Duration);
                        buffs[i].Timestamp = packetDate;
                    }
                }
                // The replacement uses the packet's actor as the target and packetDate as its
                // time.
                _buffManager.ReplaceAllBuffsForTarget(ActorId, buffs, packetDate);
            }
        }
    }
}
