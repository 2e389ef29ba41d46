/*
 * Turns one effect-result packet into a log line and buff updates for the packet's actor. Process
 * copies the struct from the pinned buffer, packs up to four entries into a 20-slot uint array,
 * and formats that array with the combatant's name and position. The line is written to the log
 * output and raised through DataEvent before each valid entry is sent to the buff manager.
 */
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory;
using System;
using Machina.FFXIV.Headers;

namespace FFXIV_ACT_Plugin.Network.PacketHandlers
{
    public class EffectResult : IPacketHandler
    {
        private readonly INetworkBuffManager _buffManager;
        private readonly ILogFormat _logFormat;
        private readonly ICombatantManager _combatantManager;
        private readonly ILogOutput _logOutput;
        private readonly DataEvent _dataEvent;

        public EffectResult(INetworkBuffManager buffManager, ICombatantManager combatantManager, ILogFormat logFormat, ILogOutput logOutput, DataEvent dataEvent)
        {
            _combatantManager = combatantManager;
            _buffManager = buffManager;
            _logFormat = logFormat;
            _logOutput = logOutput;
            _dataEvent = dataEvent;
        }

        public uint Opcode
        {
            get { return (ushort)Server_MessageType.EffectResult; }
        }

        public Type PacketType
        {
            get { return typeof(Server_EffectResult); }
        }

        public unsafe int PacketLength
        {
            get { return sizeof(Server_EffectResult); }
        }

        public unsafe void Process(byte[] buffer, DateTime packetDate)
        {
            fixed (Byte* buffPtr = buffer)
            {
                // Copies the struct into a local, so buffer must hold at least PacketLength bytes;
                // its length is not checked.
                Server_EffectResult pEffectResult = *(Server_EffectResult*)buffPtr;
                uint actorId = pEffectResult.MessageHeader.ActorID;
                byte count = pEffectResult.EffectCount;
                // Clamping to four keeps the last slot written, 4 + 3 * 4 + 3 = 19, inside
                // LogParams, while slot 3 still logs the raw count.
                if (count > 4)
                    count = 4;

                Server_EffectResultEntry* pEffectResultEntry = (Server_EffectResultEntry*)&pEffectResult.Effects.FixedElementField;
                // Slots 0 and 2 hold Unknown3 and Unknown6, and slot 1 stays zero; four slots per
                // entry follow from slot 4.
                uint[] LogParams = new uint[20];
                LogParams[0] = pEffectResult.Unknown3;
                LogParams[2] = pEffectResult.Unknown6;
                LogParams[3] = pEffectResult.EffectCount;
                for (int j = 0; j < count; j++)
                {
                    // EffectID fills the low 16 bits, unknown1 is added from bit 16 and
                    // EffectIndex from bit 24, so 0x0123, 0x05 and 2 give 0x02050123.
                    LogParams[4 + j * 4] = pEffectResultEntry[j].EffectID + (((uint)pEffectResultEntry[j].unknown1) << 16) +
                      (((uint)pEffectResultEntry[j].EffectIndex) << 24);
                    LogParams[4 + j * 4 + 1] = pEffectResultEntry[j].unknown2 + (((uint)pEffectResultEntry[j].unknown3) << 16);
                    // Stores the float's raw IEEE 754 bits, so 30.0f is logged as 0x41F00000.
                    LogParams[4 + j * 4 + 2] = BitConverter.ToUInt32(BitConverter.GetBytes(pEffectResultEntry[j].duration), 0);
                    LogParams[4 + j * 4 + 3] = pEffectResultEntry[j].SourceActorID;
                }

                var combatant = _combatantManager.GetCombatantById(actorId);
                var formattedLine = _logFormat.FormatEffectResultMessage(
                  actorId,
                  combatant?.Name,
                  pEffectResult.RelatedActionSequence,
                  pEffectResult.CurrentHP,
                  pEffectResult.MaxHP,
                  pEffectResult.CurrentMP,
                  10000,
                  pEffectResult.DamageShield,
                  combatant?.PosX,
                  combatant?.PosY,
                  combatant?.PosZ,
                  combatant?.Heading,
                  LogParams);

                this._logOutput.WriteLine(LogMessageType.NetworkEffectResult, packetDate, formattedLine);
                this._dataEvent.OnParsedLogLine(LogMessageType.NetworkEffectResult, formattedLine);

                for (int i = 0; i < count; i++)
                {
                    ushort buffId = pEffectResultEntry[i].EffectID;
                    // Entries with id zero are skipped without an error.
                    if (buffId > 0)
                    {
                        ushort buffExtra = pEffectResultEntry[i].unknown2;
                        uint sourceActorId = pEffectResultEntry[i].SourceActorID;
                        ushort sequence = pEffectResultEntry[i].EffectIndex;
                        // The index must be below the combatant's NetworkBuffs length, or below 30
                        // when either is null; with 30 slots, index 30 is logged as an error and
                        // skipped.
                        if (sequence >= (combatant?.NetworkBuffs?.Length ?? 30))
                        {
                            formattedLine = string.Format("ProcessEffectResult: invalid status index {0} for effect index {1}.",
                                pEffectResultEntry[i].EffectIndex, i);

                            _logOutput.WriteLine(LogMessageType.Error, packetDate, formattedLine);
                        }
                        else
                        {
                            // The log kept the signed bits, but the buff manager gets the absolute
                            // value, so -15.5 becomes 15.5.
                            float duration = Math.Abs(pEffectResultEntry[i].duration);

                            _buffManager.AddUpdateBuffForTarget(sourceActorId, actorId, buffId, buffExtra, duration, packetDate, (byte)(sequence), false);
                        }
                    }
                }
            }
        }
    }
}
