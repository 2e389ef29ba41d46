/*
 * Reads one HP and MP update packet and looks up its actor among the tracked combatants for name,
 * maximums and position. It then formats one log line, writes it to the log output and raises the
 * parsed-line event with the same text. No combatant or buff state is changed here.
 */
using System;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory;
using Machina.FFXIV.Headers;

namespace FFXIV_ACT_Plugin.Network.PacketHandlers
{
    /// <summary>
    /// Logs an HP and MP update. This packet carries no maximums, so they come from the tracked
    /// combatant.
    /// </summary>
    public class UpdateHpMpTp : IPacketHandler
    {
        private readonly ILogOutput _logOutput;
        private readonly ILogFormat _logFormat;
        private readonly ICombatantManager _combatantManager;
        private readonly DataEvent _dataEvent;

        public UpdateHpMpTp(ILogOutput logOutput, ILogFormat logFormat, DataEvent dataEvent, ICombatantManager combatantManager)
        {
            _logOutput = logOutput;
            _logFormat = logFormat;
            _combatantManager = combatantManager;
            _dataEvent = dataEvent;
        }

        public uint Opcode
        {
            get { return (ushort)Server_MessageType.UpdateHpMpTp; }
        }

        public Type PacketType
        {
            get { return typeof(Server_UpdateHpMpTp); }
        }

        public unsafe int PacketLength
        {
            get { return sizeof(Server_UpdateHpMpTp); }
        }

        /// <summary>
        /// The buffer must hold at least PacketLength bytes, since the struct is copied out by
        /// pointer with no length check.
        /// </summary>
        public unsafe void Process(byte[] buffer, DateTime packetDate)
        {
            fixed (Byte* buffPtr = buffer)
            {
                Server_UpdateHpMpTp pUpdateHpMpTp = *(Server_UpdateHpMpTp*)buffPtr;
                uint actorId = pUpdateHpMpTp.MessageHeader.ActorID;
                // An untracked actor gives a null combatant, so name, maximums and position go to
                // the formatter as null and the line is still logged.
                var combatant = _combatantManager.GetCombatantById(actorId);
                var formatted = _logFormat.FormatUpdateHpMpTp(
                    actorId,
                    combatant?.Name,
                    pUpdateHpMpTp.CurrentHp,
                    combatant?.MaxHP,
                    pUpdateHpMpTp.CurrentMp,
                    combatant?.MaxMP,
                    combatant?.PosX,
                    combatant?.PosY,
                    combatant?.PosZ,
                    combatant?.Heading);

                // The log write comes before the event, matching the other handlers.
                this._logOutput.WriteLine(LogMessageType.NetworkUpdateHp, packetDate, formatted);
                _dataEvent.OnParsedLogLine(LogMessageType.NetworkUpdateHp, formatted);
            }
        }
    }
}
