namespace FFXIV_ACT_Plugin.Common.Models
{
    /// <summary>
    /// The primary player's stats; the memory part fills them.
    /// </summary>
    public class Player
    {
        public Player Clone() => (Player)MemberwiseClone();
    }
}
