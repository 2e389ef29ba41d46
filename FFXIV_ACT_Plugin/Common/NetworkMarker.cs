namespace FFXIV_ACT_Plugin.Common
{
    /// <summary>
    /// A sign on a target or a waymark on the ground, as the network last reported it.
    /// </summary>
    public class NetworkMarker
    {
        public enum MarkerTypeEnum
        {
            Sign,
            Waymark
        }

        public MarkerTypeEnum MarkerType { get; set; }
        /// <summary>
        /// The sign id or the WaymarkType.
        /// </summary>
        public uint Marker { get; set; }
        public uint ActorID { get; set; }
        public uint TargetID { get; set; }
        public float PosX { get; set; }
        public float PosY { get; set; }
        public float PosZ { get; set; }
    }
}
