/*
 * Holds one combatant's identity, vitals, position and buff slots as settable properties, which
 * ReadMemory fills and NetworkBuffManager updates in place.
 */
namespace FFXIV_ACT_Plugin.Common.Models
{
    /// <summary>
    /// A combatant as the program knows it; NetworkBuffs holds its buff slots from the network.
    /// </summary>
    public class Combatant
    {
        public uint ID { get; set; }
        public uint OwnerID { get; set; }
        public uint BNpcID { get; set; }
        public uint BNpcNameID { get; set; }
        public byte Job { get; set; }
        public byte Level { get; set; }
        public ushort WorldID { get; set; }
        public string Name { get; set; }
        public uint CurrentHP { get; set; }
        public uint MaxHP { get; set; }
        public uint CurrentMP { get; set; }
        public uint MaxMP { get; set; }
        public float PosX { get; set; }
        public float PosY { get; set; }
        public float PosZ { get; set; }
        public float Heading { get; set; }
        /// <summary>
        /// Null until the first buff is added, which makes 30 slots, or until the whole array is
        /// replaced; single slots may also be null.
        /// </summary>
        public NetworkBuff[] NetworkBuffs { get; set; }

        /// <summary>
        /// The copy is shallow, so the clone shares this NetworkBuffs array and its buffs.
        /// </summary>
        public Combatant Clone() => (Combatant)MemberwiseClone();
    }
}
