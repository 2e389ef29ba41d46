/*
 * Handles a status list of 30 effect entries for the header actor. The entries are packed into a
 * 93-value array together with packed level values, and a status-list line is written to the log
 * output without raising a parsed-line event. Then 30 NetworkBuff objects are built from the same
 * entries, and the buff manager replaces all buffs held for that actor with them. Every one of the
 * 30 slots is read, whether empty or not.
 */
using FFXIV_ACT_Plugin.Common.Models;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory;
using Server_MessageType = Machina.FFXIV.Headers.Server_MessageType;
using Machina.FFXIV.Headers.Korean;
using System;

namespace FFXIV_ACT_Plugin.Network
{
    public class ProcessStatusEffectList
    {
        private readonly INetworkBuffManager _buffManager;
        private readonly ILogFormat _logFormat;
        private readonly ICombatantManager _combatantManager;
        private readonly ILogOutput _logOutput;        

        public ProcessStatusEffectList(INetworkBuffManager buffManager, ICombatantManager combatantManager, ILogFormat logFormat, ILogOutput logOutput)
        {
            _buffManager = buffManager;
            _combatantManager = combatantManager;
            _logFormat = logFormat;
            _logOutput = logOutput;
        }
        
        public unsafe void Process(Server_StatusEffectList packetMessage, DateTime packetDate)
        {
            if (packetMessage.MessageHeader.MessageType != Server_MessageType.StatusEffectList)
                return;
          
            uint actorID = packetMessage.MessageHeader.ActorID;
          
            Server_StatusEffectListEntry* effects = (Server_StatusEffectListEntry*)packetMessage.Effects;           

            // The layout is three header slots, with index 2 never set and left 0, followed by
            // three words per entry from index 3 to 92.
            uint[] packet = new uint[3 + (30 * 3)];
            packet[0] = packetMessage.Unknown1;
            packet[1] = packetMessage.Unknown2;

            for (byte i = 0; i < 30; i++)
            {
                // Empty entries, those with effect id 0, leave their slots at zero.
                if (effects[i].EffectID != 0)
                {
                    // The effect id fills the low 16 bits and OtherInfo shifted by 16 fills the
                    // high bits.
                    packet[3 + (i * 3)] = effects[i].EffectID + (uint)(effects[i].OtherInfo << 16);
                    // The duration's float bits are reinterpreted, so 30.0f is logged as
                    // 0x41F00000.
                    packet[3 + (i * 3) + 1] = BitConverter.ToUInt32(BitConverter.GetBytes(effects[i].Duration), 0);
                    packet[3 + (i * 3) + 2] = effects[i].ActorID;
                }
            }
          
            Combatant c2 = _combatantManager.GetCombatantById(packetMessage.MessageHeader.ActorID);            
            // JobID takes the low byte and the three levels take the next bytes; JobID 19 with
            // Level1 80 gives 0x5013.
            uint classLevel = packetMessage.JobID + ((uint)packetMessage.Level1 << 8) + ((uint)packetMessage.Level2 << 16) + ((uint)packetMessage.Level3 << 24);
            string s = _logFormat.FormatStatusListMessage(packetMessage.MessageHeader.ActorID, c2?.Name, classLevel, packetMessage.CurrentHP, packetMessage.MaxHP, (uint)packetMessage.CurrentMP, (uint)packetMessage.MaxMP, packetMessage.DamageShield, c2?.PosX, c2?.PosY, c2?.PosZ, c2?.Heading, packet);
            // Written to the log only; no parsed-line event is raised.
            _logOutput.WriteLine(LogMessageType.NetworkBuffs, packetDate, s);

            NetworkBuff[] NetworkBuffs = new NetworkBuff[30];
            for (byte i = 0; i < 30; i++)
            {
                // Every slot gets a buff object; empty slots keep BuffID 0 and default values for
                // the other fields.
                NetworkBuffs[i] = new NetworkBuff();
                NetworkBuffs[i].BuffID = effects[i].EffectID;                    

                if (NetworkBuffs[i].BuffID != 0)
                {
                    NetworkBuffs[i].BuffExtra = effects[i].OtherInfo;
                    NetworkBuffs[i].ActorID = effects[i].ActorID;
                    // The absolute value is stored, so -12.0 becomes 12.0.
                    NetworkBuffs[i].Duration = Math.Abs(effects[i].Duration);
                    NetworkBuffs[i].Timestamp = packetDate;
                }
            }

            // Replaces the actor's whole buff set, so buffs absent from this packet are dropped.
            _buffManager.ReplaceAllBuffsForTarget(actorID, NetworkBuffs, packetDate);
        }       
    }
}
