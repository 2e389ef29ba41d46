namespace FFXIV_ACT_Plugin.Resource
{
    /// <summary>
    /// Action and status definitions read from the abilities files. Unknown IDs give null.
    /// </summary>
    public interface IDefinitionRepository
    {
        Definitions.Action GetActionById(uint ActionID);

        Definitions.StatusEffect GetStatusEffectById(uint StatusID);

        uint[] GetStatusIdsByReactiveProcType(Definitions.ReactiveProc.ReactiveProcType type);
    }
}
