namespace Invector {
    /// <summary>
    /// A struct that contains the points of a bounding box
    /// </summary>    
    public struct BoxPoint
    {
        /// <summary>
        /// Position of the top of the box
        /// </summary>
        public UnityEngine.Vector3 top;

        /// <summary>
        /// Position of the center of the box
        /// </summary>
        public UnityEngine.Vector3 center;

        /// <summary>
        /// Position of the bottom of the box
        /// </summary>
        public UnityEngine.Vector3 bottom;
    }

    /// <summary>
    /// Bit enumerable for flags of each section of the hit bar of a player
    /// </summary>    
    [System.Flags]
    public enum HitBarPoints
    {
        /// <summary>
        /// Nothing
        /// </summary>
        None = 0,

        /// <summary>
        /// Top section of a box
        /// </summary>
        Top = 1 << 0,

        /// <summary>
        /// Central section of a box
        /// </summary>
        Center = 1 << 1,

        /// <summary>
        /// Bottom section of a box
        /// </summary>
        Bottom = 1 << 2
    }
}
