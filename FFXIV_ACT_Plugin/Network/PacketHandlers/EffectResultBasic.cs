/*
 * Logs a reduced effect-result packet for one actor without touching buffs. Process copies the
 * struct from the pinned buffer, looks up the actor's combatant for name and position, and formats
 * an effect-result line that takes only the sequence and current HP from the packet. The line is
 * written under the same NetworkEffectResult type that EffectResult uses and is then raised
 * through DataEvent.
 */
using System;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory;
using Machina.FFXIV.Headers;

namespace FFXIV_ACT_Plugin.Network.PacketHandlers
{
    public class EffectResultBasic : IPacketHandler
    {
        private readonly INetworkBuffManager _buffManager;
        private readonly ILogFormat _logFormat;
        private readonly ICombatantManager _combatantManager;
        private readonly ILogOutput _logOutput;
        private readonly DataEvent _dataEvent;

        public EffectResultBasic(INetworkBuffManager buffManager, ICombatantManager combatantManager, ILogFormat logFormat, ILogOutput logOutput, DataEvent dataEvent)
        {
            _combatantManager = combatantManager;
            _buffManager = buffManager;
            _logFormat = logFormat;
            _logOutput = logOutput;
            _dataEvent = dataEvent;
        }

        public uint Opcode
        {
            get { return (ushort)Server_MessageType.EffectResultBasic; }
        }

        public Type PacketType
        {
            get { return typeof(Server_EffectResultBasic); }
        }

        public unsafe int PacketLength
        {
            get { return sizeof(Server_EffectResultBasic); }
        }

        public unsafe void Process(byte[] buffer, DateTime packetDate)
        {
            fixed (Byte* buffPtr = buffer)
            {
                // buffer must hold at least PacketLength bytes; the pointer cast does not check
                // its length.
                Server_EffectResultBasic pEffectResult = *(Server_EffectResultBasic*)buffPtr;

                uint actorId = pEffectResult.MessageHeader.ActorID;

                // With an empty parameter array, the line carries no per-effect fields.
                uint[] LogParams = Array.Empty<uint>();

                var combatant = _combatantManager.GetCombatantById(actorId);
                // The four nulls fill the positions where EffectResult passes MaxHP, CurrentMP,
                // 10000 and DamageShield.
                var formattedLine = _logFormat.FormatEffectResultMessage(
                  actorId,
                  combatant?.Name,
                  pEffectResult.RelatedActionSequence,
                  pEffectResult.CurrentHP,
                  null,
                  null,
                  null,
                  null,
                  combatant?.PosX,
                  combatant?.PosY,
                  combatant?.PosZ,
                  combatant?.Heading,
                  LogParams);

                this._logOutput.WriteLine(LogMessageType.NetworkEffectResult, packetDate, formattedLine);
                this._dataEvent.OnParsedLogLine(LogMessageType.NetworkEffectResult, formattedLine);
            }
        }
    }
}
