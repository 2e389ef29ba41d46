/*
 * Handles a boss status list carrying two fixed 30-entry effect arrays for the header actor. The
 * raw entries are packed into one 183-value array and written as a status-list line, without
 * raising a parsed-line event. Level values are packed alongside. The same two arrays are then
 * converted into 60 NetworkBuff objects, and the buff manager replaces every buff it holds for
 * that actor with this set. Unlike the add-effect handler, every slot is read, empty ones
 * included.
 */
using FFXIV_ACT_Plugin.Common.Models;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory;
using Server_MessageType = Machina.FFXIV.Headers.Server_MessageType;
using Machina.FFXIV.Headers.Korean;
using System;

namespace FFXIV_ACT_Plugin.Network
{
    public class ProcessBossStatusEffectList
    {
        private readonly INetworkBuffManager _buffManager;
        private readonly ILogFormat _logFormat;
        private readonly ICombatantManager _combatantManager;
        private readonly ILogOutput _logOutput;        

        public ProcessBossStatusEffectList(INetworkBuffManager buffManager, ICombatantManager combatantManager, ILogFormat logFormat, ILogOutput logOutput)
        {
            _buffManager = buffManager;
            _combatantManager = combatantManager;
            _logFormat = logFormat;
            _logOutput = logOutput;
        }
        
        public unsafe void Process(Server_BossStatusEffectList packetMessage, DateTime packetDate)
        {
            if (packetMessage.MessageHeader.MessageType != Server_MessageType.BossStatusEffectList)
                return;
   
            uint actorID = packetMessage.MessageHeader.ActorID;

            // The layout is three header slots, of which index 2 is never set and stays 0.
            // Effects1 occupies 3 to 92, three words per entry, and Effects2 occupies 93 to 182.
            uint[] packet = new uint[3 + (30 * 3) + (30 * 3)];
            packet[0] = packetMessage.Unknown1;
            packet[1] = packetMessage.Unknown2;
            Server_StatusEffectListEntry* effects1 = (Server_StatusEffectListEntry*)packetMessage.Effects1;

            for (byte i = 0; i < 30; i++)
            {
                // Entries with effect id 0 leave their three slots at zero.
                if (effects1[i].EffectID != 0)
                {
                    // The effect id fills the low 16 bits and OtherInfo shifted by 16 fills the
                    // rest.
                    packet[3 + (i * 3)] = effects1[i].EffectID + (uint)(effects1[i].OtherInfo << 16);
                    // The float duration's bits are reinterpreted as a uint rather than rounded.
                    packet[3 + (i * 3) + 1] = BitConverter.ToUInt32(BitConverter.GetBytes(effects1[i].Duration), 0);
                    packet[3 + (i * 3) + 2] = effects1[i].ActorID;
                }
            }

            Server_StatusEffectListEntry* effects2 = (Server_StatusEffectListEntry*)packetMessage.Effects2;

            for (byte i = 0; i < 30; i++)
            {
                if (effects2[i].EffectID != 0)
                {
                    // 93 is 3 plus the 90 slots used by the first list.
                    packet[93 + (i * 3)] = effects2[i].EffectID + (uint)(effects2[i].OtherInfo << 16);
                    packet[93 + (i * 3) + 1] = BitConverter.ToUInt32(BitConverter.GetBytes(effects2[i].Duration), 0);
                    packet[93 + (i * 3) + 2] = effects2[i].ActorID;
                }
            }
          
            Combatant c2 = _combatantManager.GetCombatantById(packetMessage.MessageHeader.ActorID);
            // Packs JobID in the low byte and the three levels into the next three bytes. For
            // example, JobID 19 and Level1 80, with the other levels 0, give 19 + 80*256 = 0x5013.
            uint classLevel = packetMessage.JobID + ((uint)packetMessage.Level1 << 8) + ((uint)packetMessage.Level2 << 16) + ((uint)packetMessage.Level3 << 24);
            string s = _logFormat.FormatStatusListMessage(packetMessage.MessageHeader.ActorID, c2?.Name, classLevel, packetMessage.CurrentHP, packetMessage.MaxHP, (uint)packetMessage.CurrentMP, (uint)packetMessage.MaxMP, packetMessage.DamageShield, c2?.PosX, c2?.PosY, c2?.PosZ, c2?.Heading, packet);
            // Written to the log only; no parsed-line event is raised.
            _logOutput.WriteLine(LogMessageType.NetworkBuffs, packetDate, s);

            NetworkBuff[] NetworkBuffs = ConvertNetworkBuffs((Server_StatusEffectListEntry*)packetMessage.Effects1, (Server_StatusEffectListEntry*)packetMessage.Effects2, packetDate);
            // Replaces rather than merges, so buffs missing from this packet are dropped for the
            // actor.
            _buffManager.ReplaceAllBuffsForTarget(actorID, NetworkBuffs, packetDate);
        }
        
        /// <summary>
        /// Returns 60 entries: indexes 0 to 29 from the first list, and 30 to 59 from the second.
        /// Every slot gets an object; empty entries keep BuffID 0 and default values for the other
        /// fields.
        /// </summary>
        private unsafe NetworkBuff[] ConvertNetworkBuffs(Server_StatusEffectListEntry* effects1, Server_StatusEffectListEntry* effects2, DateTime packetDate)
        {
            NetworkBuff[] buffs = new NetworkBuff[30 * 2];

            for (byte i = 0; i < 30; i++)
            {
                buffs[i] = new NetworkBuff();
                buffs[i].BuffID = effects1[i].EffectID;

                if (buffs[i].BuffID != 0)
                {
                    buffs[i].BuffExtra = effects1[i].OtherInfo;
                    buffs[i].ActorID = effects1[i].ActorID;
                    // The absolute value is stored, so negative durations become positive.
                    buffs[i].Duration = Math.Abs(effects1[i].Duration);
                    buffs[i].Timestamp = packetDate;
                }
            }

            for (byte i = 0; i < 30; i++)
            {
                // The second list is offset by 30 so that both lists fit in one array in order.
                buffs[i + 30] = new NetworkBuff();
                buffs[i + 30].BuffID = effects2[i].EffectID;

                if (buffs[i + 30].BuffID != 0)
                {
                    buffs[i + 30].BuffExtra = effects2[i].OtherInfo;
                    buffs[i + 30].ActorID = effects2[i].ActorID;
                    buffs[i + 30].Duration = Math.Abs(effects2[i].Duration);
                    buffs[i + 30].Timestamp = packetDate;
                }
            }
         
            return buffs;
        }
    }
}
