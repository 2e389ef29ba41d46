namespace FFXIV_ACT_Plugin.Resource
{
    /// <summary>
    /// The numbers up to LimitBreak are the ones the game sends (low nibble of the damage
    /// parameter) and the abilities files name. All only marks "any type" in a status limit.
    /// </summary>
    public enum DamageType
    {
        Unknown,
        Slashing,
        Piercing,
        Blunt,
        Shot,
        Magic,
        Breath,
        Physical,
        LimitBreak,
        Typeless,
        All
    }

    /// <summary>
    /// The numbers are the ones the game sends (high nibble of the damage parameter). None is the
    /// same value as Unknown: no element.
    /// </summary>
    public enum ElementType
    {
        Unknown,
        Fire,
        Ice,
        Air,
        Earth,
        Lightning,
        Water,
        Unaspected,
        None = Unknown
    }
}
