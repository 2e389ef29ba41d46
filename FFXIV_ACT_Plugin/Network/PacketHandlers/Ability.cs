/*
 * Base for the handlers of action-effect packets. ProcessAbility looks up the source and the
 * action name once, then for each target it uses, it copies that target's eight effect entries and
 * formats one line. Source and target stats come from the combatant manager and are null for
 * unknown ids. Each line is written to the log output with the packet's time and is also passed to
 * DataEvent.
 */
using System;
using FFXIV_ACT_Plugin.Common.Models;
using FFXIV_ACT_Plugin.Logfile;
using FFXIV_ACT_Plugin.Memory;
using FFXIV_ACT_Plugin.Resource;
using Machina.FFXIV.Headers;

namespace FFXIV_ACT_Plugin.Network.PacketHandlers
{
    /// <summary>
    /// Shared decoding of the action effect packets: one line for each target, ActionEffect for the
    /// single-target packet and AOEActionEffect for the others.
    /// </summary>
    public abstract class Ability
    {
        private readonly ILogOutput _logOutput;
        private readonly ILogFormat _logFormat;
        private readonly IActionList _skillList;
        private readonly ICombatantManager _combatantManager;
        private readonly INetworkBuffManager _buffManager;
        private readonly DataEvent _dataEvent;

        protected Ability(ILogOutput logOutput, ILogFormat logFormat, DataEvent dataEvent, IActionList skillList, ICombatantManager combatantManager, INetworkBuffManager buffManager)
        {
            _logOutput = logOutput;
            _logFormat = logFormat;
            _skillList = skillList;
            _combatantManager = combatantManager;
            _buffManager = buffManager;
            _dataEvent = dataEvent;
        }

        /// <summary>
        /// targetIds and effects hold slotCount targets and eight effect entries per target; only
        /// the first EffectCount targets are used.
        /// </summary>
        protected unsafe void ProcessAbility(DateTime packetDate, Server_ActionEffectHeader effectHeader, ulong* targetIds, int slotCount, ulong* effects)
        {
            // The line type depends only on the packet's slot count, so a multi-slot packet stays
            // AOEActionEffect even with one effect.
            LogMessageType messageType = slotCount == 1 ? LogMessageType.ActionEffect : LogMessageType.AOEActionEffect;
            uint sourceId = effectHeader.MessageHeader.ActorID;
            Combatant source = _combatantManager.GetCombatantById(sourceId);
            string actionName = _skillList.GetActionNameByID(effectHeader.ActionID);

            // The cap keeps the reads inside the packet: if EffectCount were 20 with 16 slots,
            // only 16 lines would be written.
            int count = Math.Min(effectHeader.EffectCount, slotCount);
            for (int i = 0; i < count; i++)
            {
                // Only the low 32 bits of the 64-bit slot are used as the id.
                uint targetId = (uint)targetIds[i];
                Combatant target = _combatantManager.GetCombatantById(targetId);
                ulong[] entries = new ulong[8];
                for (int j = 0; j < 8; j++)
                {
                    // Target i's entries begin at i * 8; target 2 reads effects[16] through
                    // effects[23].
                    entries[j] = effects[i * 8 + j];
                }

                // Every line of one packet carries the same Sequence, and i records the target's
                // position within it.
                string logLine = _logFormat.FormatNetworkAbilityMessage(sourceId, source?.Name, effectHeader.ActionID, actionName, targetId, target?.Name, entries,
                    target?.CurrentHP, target?.MaxHP, target?.CurrentMP, target?.MaxMP, target?.PosX, target?.PosY, target?.PosZ, target?.Heading,
                    source?.CurrentHP, source?.MaxHP, source?.CurrentMP, source?.MaxMP, source?.PosX, source?.PosY, source?.PosZ, source?.Heading,
                    effectHeader.Sequence, i);
                // The packet's own time is used, not the time it was handled.
                _logOutput.WriteLine(messageType, packetDate, logLine);
                _dataEvent.OnParsedLogLine(messageType, logLine);
            }
        }
    }
}
