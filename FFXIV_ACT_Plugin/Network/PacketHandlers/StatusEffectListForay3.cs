/*
 * Handles the Foray3 status-list message. The struct is copied from the pinned buffer, its 30
 * entries are packed into a 90-slot array, and the line is formatted with job and level values,
 * the packet's HP, MP and shield, and the combatant's name and position. The line is logged and
 * raised as StatusListForay3, and then a 30-element NetworkBuff array built from the same entries
 * replaces the actor's buffs.
 */
using System;
using Machina.FFXIV.Headers;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory;
using FFXIV_ACT_Plugin.Common.Models;

namespace FFXIV_ACT_Plugin.Network.PacketHandlers
{
    public class StatusEffectListForay3 : IPacketHandler
    {
        private readonly INetworkBuffManager _buffManager;
        private readonly ILogFormat _logFormat;
        private readonly ICombatantManager _combatantManager;
        private readonly ILogOutput _logOutput;
        private readonly DataEvent _dataEvent;

        public StatusEffectListForay3(INetworkBuffManager buffManager, ICombatantManager combatantManager, ILogFormat logFormat, ILogOutput logOutput, DataEvent dataEvent)
        {
            _buffManager = buffManager;
            _combatantManager = combatantManager;
            _logFormat = logFormat;
            _logOutput = logOutput;
            _dataEvent = dataEvent;
        }

        public uint Opcode
        {
            get { return (ushort)Server_MessageType.StatusEffectListForay3; }
        }

        public Type PacketType
        {
            get { return typeof(Server_StatusEffectListForay3); }
        }

        public unsafe int PacketLength
        {
            get { return sizeof(Server_StatusEffectListForay3); }
        }

        public unsafe void Process(byte[] buffer, DateTime packetDate)
        {
            fixed (Byte* buffPtr = buffer)
            {
                // The struct copy reads PacketLength bytes from buffer without checking the
                // buffer's length.
                Server_StatusEffectListForay3 pStatusEffectList = *(Server_StatusEffectListForay3*)buffPtr;
                uint ActorId = pStatusEffectList.MessageHeader.ActorID;
                Server_StatusEffectListEntry* pStatusEffect = (Server_StatusEffectListEntry*)&pStatusEffectList.Effects.FixedElementField;
                // Unlike StatusEffectList, no header slots precede the entries, so entry i starts
                // at slot 3i even though the same FormatStatusListMessage formats it; entry 1 uses
                // slots 3 to 5 here but 6 to 8 there.
                uint[] LogParams = new uint[90];

                for (byte i = 0; i < 30; i += 1)
                {
                    if (pStatusEffect[i].EffectID != 0)
                    {
                        // EffectID 0x00FF with OtherInfo 1 packs to 0x000100FF; entries with id 0
                        // are skipped.
                        LogParams[i * 3] = pStatusEffect[i].EffectID + ((uint)pStatusEffect[i].OtherInfo << 16);
                        // Raw float bits keep the sign, so -2.0f is logged as 0xC0000000.
                        LogParams[i * 3 + 1] = BitConverter.ToUInt32(BitConverter.GetBytes(pStatusEffect[i].Duration), 0);
                        LogParams[i * 3 + 2] = pStatusEffect[i].ActorID;
                    }
                }

                var combatant = _combatantManager.GetCombatantById(pStatusEffectList.MessageHeader.ActorID);
                // JobID takes bits 0 to 7 and the three levels start at bits 8, 16 and 24,
                // combined by addition.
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

                this._logOutput.WriteLine(LogMessageType.StatusListForay3, packetDate, formattedLine);
                _dataEvent.OnParsedLogLine(LogMessageType.StatusListForay3, formattedLine);

                NetworkBuff[] buffs = new NetworkBuff[30];
                for (byte i = 0; i < 30; i += 1)
                {
                    // Each of the 30 positions gets its own NetworkBuff, so empty entries still
                    // reach the manager as BuffID 0.
                    buffs[i] = new NetworkBuff();
                    buffs[i].BuffID = pStatusEffect[i].EffectID;
                    if (buffs[i].BuffID != 0)
                    {
                        buffs[i].BuffExtra = pStatusEffect[i].OtherInfo;
                        buffs[i].ActorID = pStatusEffect[i].ActorID;
                        // Here the -2.0 duration from above becomes 2.0, and Timestamp is set to
                        // packetDate.
                        buffs[i].Duration = Math.Abs(pStatusEffect[i].Duration);
                        buffs[i].Timestamp = packetDate;
                    }
                }

                _buffManager.ReplaceAllBuffsForTarget(ActorId, buffs, packetDate);
            }
        }
    }
}
