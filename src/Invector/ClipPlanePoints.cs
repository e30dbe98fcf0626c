using UnityEngine;
namespace Invector
{
    /// <summary>
    /// A struct that contains all corners of a camera frustum
    /// </summary>    
    public struct ClipPlanePoints
    {
        /// <summary>
        /// The upper left corner of a frustum
        /// </summary>
        public Vector3 UpperLeft;

        /// <summary>
        /// The upper right corner of a frustum
        /// </summary>
        public Vector3 UpperRight;

        /// <summary>
        /// The lower left corner of a frustum
        /// </summary>
        public Vector3 LowerLeft;

        /// <summary>
        /// The lower right left corner of a frustum
        /// </summary>
        public Vector3 LowerRight;
    }
}
