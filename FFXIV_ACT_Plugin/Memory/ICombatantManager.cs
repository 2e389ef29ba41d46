using System.Collections.Concurrent;
using FFXIV_ACT_Plugin.Common.Models;

namespace FFXIV_ACT_Plugin.Memory
{
    /// <summary>
    /// The combatants the program knows, by id.
    /// </summary>
    public interface ICombatantManager
    {
        /// <summary>
        /// Null when the combatant is not known.
        /// </summary>
        Combatant GetCombatantById(uint id);
    }

    /// <summary>
    /// Keeps the combatants in a dictionary by id; the memory part fills it.
    /// </summary>
    public class CombatantManager : ICombatantManager
    {
        public ConcurrentDictionary<uint, Combatant> Combatants { get; } = new ConcurrentDictionary<uint, Combatant>();

        public Combatant GetCombatantById(uint id) => Combatants.TryGetValue(id, out Combatant combatant) ? combatant : null;
    }
}
