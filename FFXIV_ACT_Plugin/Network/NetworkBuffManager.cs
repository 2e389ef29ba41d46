using System;
using System.Linq;
using FFXIV_ACT_Plugin.Common.Models;
using FFXIV_ACT_Plugin.Memory;

namespace FFXIV_ACT_Plugin.Network
{
    /// <summary>
    /// Keeps each known combatant's buffs in its NetworkBuffs slots; buffs of combatants the
    /// combatant manager does not know are dropped.
    /// </summary>
    public class NetworkBuffManager : INetworkBuffManager
    {
        private readonly ICombatantManager _combatantManager;

        public NetworkBuffManager(ICombatantManager combatantManager)
        {
            _combatantManager = combatantManager;
        }

        /// <summary>
        /// With missingInfo the slot and source are not known: the buff already held with the same
        /// id is updated and keeps its source. Otherwise the slot at index is set.
        /// </summary>
        public void AddUpdateBuffForTarget(uint ActorId, uint TargetId, ushort BuffId, ushort BuffExtra, float Duration, DateTime packetDate, byte index, bool missingInfo)
        {
            Combatant target = _combatantManager.GetCombatantById(TargetId);
            if (target == null)
                return;

            if (target.NetworkBuffs == null)
                target.NetworkBuffs = new NetworkBuff[30];

            NetworkBuff buff;
            if (missingInfo)
            {
                buff = target.NetworkBuffs.FirstOrDefault(x => x != null && x.BuffID == BuffId);
                if (buff == null)
                    return;
            }
            else
            {
                if (index >= target.NetworkBuffs.Length)
                    return;
                buff = target.NetworkBuffs[index] = target.NetworkBuffs[index] ?? new NetworkBuff();
                buff.BuffID = BuffId;
                buff.ActorID = ActorId;
            }

            buff.BuffExtra = BuffExtra;
            buff.Duration = Duration;
            buff.Timestamp = packetDate;
        }

        public void ReplaceAllBuffsForTarget(uint TargetId, NetworkBuff[] buffs, DateTime packetDate)
        {
            Combatant target = _combatantManager.GetCombatantById(TargetId);
            if (target != null)
                target.NetworkBuffs = buffs;
        }
    }
}
