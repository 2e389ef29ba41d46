/*
 * Handles a status list that carries two blocks of 30 effect entries. Process first flattens both
 * blocks, two header values and the packed job data into a log line, which is written to the log
 * output and then raised through DataEvent. It then converts the same entries into NetworkBuff
 * records and replaces all buffs the buff manager holds for the header actor. Both steps read the
 * same packet copy.
 */
using FFXIV_ACT_Plugin.Common.Models;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory;
using Machina.FFXIV.Headers;
using System;
using System.Text;

namespace FFXIV_ACT_Plugin.Network.PacketHandlers
{
    public class BossStatusEffectList : IPacketHandler
    {
        private readonly INetworkBuffManager _buffManager;
        private readonly ILogFormat _logFormat;
        private readonly ICombatantManager _combatantManager;
        private readonly ILogOutput _logOutput;
        private readonly DataEvent _dataEvent;

        public BossStatusEffectList(INetworkBuffManager buffManager, ICombatantManager combatantManager, ILogFormat logFormat, ILogOutput logOutput, DataEvent dataEvent)
        {
            _buffManager = buffManager;
            _combatantManager = combatantManager;
            _logFormat = logFormat;
            _logOutput = logOutput;
            _dataEvent = dataEvent;
        }

        public uint Opcode => (ushort)Server_MessageType.BossStatusEffectList;

        public Type PacketType => typeof(Server_BossStatusEffectList);

        public unsafe int PacketLength => sizeof(Server_BossStatusEffectList);

        public unsafe void Process(byte[] buffer, DateTime packetDate)
        {
            fixed (byte* bufferPtr = &buffer[0])
            {
                Server_BossStatusEffectList packet = *(Server_BossStatusEffectList*)bufferPtr;
                uint actorId = packet.MessageHeader.ActorID;

                // The 183 slots are 3 leading values plus 60 entries of 3 each. Slot 2 is never
                // assigned and stays zero, and empty entries keep their three zero slots.
                uint[] buffList = new uint[183];
                buffList[0] = packet.Unknown1;
                buffList[1] = packet.Unknown2;

                // Effects1 and Effects2 are read as arrays of 30 entries each, from the local
                // packet copy rather than from the buffer.
                Server_StatusEffectListEntry* effectsPtr1 = (Server_StatusEffectListEntry*)packet.Effects1;
                Server_StatusEffectListEntry* effectsPtr2 = (Server_StatusEffectListEntry*)packet.Effects2;

                for (byte i = 0; i < 30; i++)
                {
                    if (effectsPtr1[i].EffectID != 0)
                    {
                        // Entry i of the first block fills slots 3+3i to 5+3i, so i = 29 ends at
                        // slot 92. The first value packs OtherInfo above bit 16 and EffectID below
                        // it; for example, EffectID 0x0123 with OtherInfo 0x05 gives 0x00050123.
                        buffList[3 + (i * 3)] = effectsPtr1[i].EffectID + (((uint)effectsPtr1[i].OtherInfo) << 16);
                        // Duration's bytes are reinterpreted as a uint rather than converted
                        // numerically, so the log carries its raw bit pattern.
                        buffList[3 + (i * 3) + 1] = BitConverter.ToUInt32(BitConverter.GetBytes(effectsPtr1[i].Duration), 0);
                        buffList[3 + (i * 3) + 2] = effectsPtr1[i].ActorID;
                    }
                }

                for (byte i = 0; i < 30; i++)
                {
                    if (effectsPtr2[i].EffectID != 0)
                    {
                        // The second block starts at slot 93, right after the first, and i = 29
                        // ends at slot 182, the last of the 183.
                        buffList[93 + (i * 3)] = effectsPtr2[i].EffectID + (((uint)effectsPtr2[i].OtherInfo) << 16);
                        buffList[93 + (i * 3) + 1] = BitConverter.ToUInt32(BitConverter.GetBytes(effectsPtr2[i].Duration), 0);
                        buffList[93 + (i * 3) + 2] = effectsPtr2[i].ActorID;
                    }
                }

                var actor = _combatantManager.GetCombatantById(packet.MessageHeader.ActorID);

                // JobID fills the low byte and Level1, Level2 and Level3 fill the next three
                // bytes; for example, JobID 0x13 with Level1 0x50 and the others zero gives
                // 0x00005013.
                uint jobData = packet.JobID + ((uint)packet.Level1 << 8) + ((uint)packet.Level2 << 16) + ((uint)packet.Level3 << 24);

                var line = _logFormat.FormatStatusListMessage(packet.MessageHeader.ActorID, actor?.Name, jobData, packet.CurrentHP, packet.MaxHP, packet.CurrentMP, packet.MaxMP, packet.DamageShield, actor?.PosX, actor?.PosY, actor?.PosZ, actor?.Heading, buffList);
                _logOutput.WriteLine(LogMessageType.NetworkStatusList, packetDate, line);
                _dataEvent.OnParsedLogLine(LogMessageType.NetworkStatusList, line);

                var networkBuffs = ConvertNetworkBuffs((Server_StatusEffectListEntry*)packet.Effects1, (Server_StatusEffectListEntry*)packet.Effects2, packetDate);
                // The replacement happens after logging and uses the full 60-entry array, empty
                // slots included.
                _buffManager.ReplaceAllBuffsForTarget(actorId, networkBuffs, packetDate);
            }
        }

        private unsafe NetworkBuff[] ConvertNetworkBuffs(Server_StatusEffectListEntry* effects1, Server_StatusEffectListEntry* effects2, DateTime packetDate)
        {
            // Index i holds entry i of the first block and index i + 30 holds entry i of the
            // second; every slot gets a new object, so no element is null.
            NetworkBuff[] statusEntries = new NetworkBuff[60]; //2 arrays of 30

            for (byte i = 0; i < 30; i++)
            {
                statusEntries[i] = new NetworkBuff();
                statusEntries[i].BuffID = effects1[i].EffectID;
                // An entry whose EffectID is 0 keeps only that zero ID, and no other field is
                // assigned here.
                if (statusEntries[i].BuffID != 0)
                {
                    statusEntries[i].BuffExtra = effects1[i].OtherInfo;
                    statusEntries[i].ActorID = effects1[i].ActorID;
                    // Unlike the log line, this duration is converted by value and made
                    // non-negative with Math.Abs.
                    statusEntries[i].Duration = Math.Abs(effects1[i].Duration);
                    statusEntries[i].Timestamp = packetDate;
                }
            }

            for (byte i = 0; i < 30; i++)
            {
                statusEntries[i + 30] = new NetworkBuff();
                statusEntries[i + 30].BuffID = effects2[i].EffectID;
                if (statusEntries[i + 30].BuffID != 0)
                {
                    statusEntries[i + 30].BuffExtra = effects2[i].OtherInfo;
                    statusEntries[i + 30].ActorID = effects2[i].ActorID;
                    statusEntries[i + 30].Duration = Math.Abs(effects2[i].Duration);
                    statusEntries[i + 30].Timestamp = packetDate;
                }
            }

            return statusEntries;
        }
    }
}
