using System.Collections.Generic;

namespace FFXIV_ACT_Plugin.Resource
{
    /// <summary>
    /// Per-language combatant names, and pet and turret checks keyed by BNpcName ID.
    /// </summary>
    public interface INameResource
    {
        List<string> PetNames { get; }

        List<string> NonPetNames { get; }

        List<string> TurretNames { get; }

        string You { get; }

        string FixCombatantName(string name);

        bool IsPet(uint BNpcNameID);

        bool IsTurret(uint BNpcNameID);
    }
}
