/*
 * Handles an AddStatusEffect packet in two passes over its first four effect entries at most.
 * First it packs the header fields and each effect into a 20-value array and writes one
 * effect-result line to the log output, without raising a parsed-line event. Then it records every
 * entry with a nonzero effect id in the buff manager against the header actor. Current and max HP
 * and MP come from the packet, while the name and position come from the combatant manager.
 */
using FFXIV_ACT_Plugin.Common.Models;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory;
using Server_MessageType = Machina.FFXIV.Headers.Server_MessageType;
using Machina.FFXIV.Headers.Korean;
using System;

namespace FFXIV_ACT_Plugin.Network
{
    public class ProcessAddStatusEffect
    {
        private readonly INetworkBuffManager _buffManager;
        private readonly ILogFormat _logFormat;
        private readonly ICombatantManager _combatantManager;
        private readonly ILogOutput _logOutput;        

        public ProcessAddStatusEffect(INetworkBuffManager buffManager, ICombatantManager combatantManager, ILogFormat logFormat, ILogOutput logOutput)
        {
            _combatantManager = combatantManager;
            _buffManager = buffManager;
            _logFormat = logFormat;
            _logOutput = logOutput;
        }
        
        public unsafe void Process(Server_AddStatusEffect packetMessage, DateTime packetDate)
        {
            if (packetMessage.MessageHeader.MessageType != Server_MessageType.AddStatusEffect)
                return;

            byte effectCount = packetMessage.EffectCount;

            // The count is capped at 4 because the array below has room for four entries, and both
            // loops index the effects pointer up to this count.
            if (effectCount > 4)
                effectCount = 4;

            Server_StatusEffectAddEntry* effects = (Server_StatusEffectAddEntry*)packetMessage.Effects;

            uint actorID = packetMessage.MessageHeader.ActorID;

            // The layout is four header values followed by four words per effect, starting at
            // index 4. Slots for effects beyond the count stay zero.
            uint[] packet = new uint[4 + (4 * 4)];
            packet[0] = packetMessage.Unknown3;
            packet[1] = packetMessage.Unknown4;
            packet[2] = packetMessage.Unknown6;
            // The raw, uncapped EffectCount is logged here, so a count of 6 shows as 6 although
            // only four entries follow.
            packet[3] = packetMessage.EffectCount;

            for (int i = 0; i < effectCount; i++)
            {
                // Effect id, unknown1 shifted by 16 and EffectIndex shifted by 24 are added, each
                // in its own bits.
                packet[4 + (i * 4)] = (uint)(effects[i].EffectID + (effects[i].unknown1 << 16) + (effects[i].EffectIndex << 24));
                // unknown2 fills the low half and unknown3 shifted by 16 fills the high half of
                // the second word.
                packet[4 + (i * 4) + 1] = effects[i].unknown2 + (uint)(effects[i].unknown3 << 16);
                // The float duration's bits are reinterpreted, not converted; for example, 30.0f
                // is logged as 0x41F00000.
                packet[4 + (i * 4) + 2] = BitConverter.ToUInt32(BitConverter.GetBytes(effects[i].duration), 0);
                packet[4 + (i * 4) + 3] = effects[i].SourceActorID;
            }
       
            Combatant c = _combatantManager.GetCombatantById(actorID);
            string s = _logFormat.FormatEffectResultMessage(actorID, c?.Name, packetMessage.RelatedActionSequence, packetMessage.CurrentHP, packetMessage.MaxHP, (uint)packetMessage.CurrentMP, (uint)packetMessage.MaxMP, packetMessage.DamageShield, c?.PosX, c?.PosY, c?.PosZ, c?.Heading, packet);
            // Only written to the log; no parsed-line event is raised for this message.
            _logOutput.WriteLine(LogMessageType.NetworkEffect, packetDate, s);

            for (int i = 0; i < effectCount; i++)
            {
                ushort e = effects[i].EffectID;
                // Entries with effect id 0 are treated as empty and skipped.
                if (e > 0)
                {
                    ushort extra = effects[i].unknown2;
                    uint sourceID = effects[i].SourceActorID;
                    ushort bufferIndex = effects[i].EffectIndex;
                    // Indexes above 30 are clamped to 31 before the byte cast; for example, 200
                    // becomes 31.
                    if (bufferIndex > 30) bufferIndex = 31;
                    // The sign of the duration is dropped, so -15.5 is stored as 15.5.
                    float duration = Math.Abs(effects[i].duration);

                    _buffManager.AddUpdateBuffForTarget(sourceID, actorID, e, extra, duration, packetDate, (byte)bufferIndex, false);
                }
            }
        }
    }
}
