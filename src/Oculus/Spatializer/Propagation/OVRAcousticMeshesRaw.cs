/*
 * Enum codes and a packed struct that describe a group of mesh faces for passing to native code.
 */
using System; // for IntPtr.
using System.Runtime.InteropServices;

namespace Oculus.Spatializer.Propagation
{
    using UnityEngine;

    public enum FaceType : uint
    {
        TRIANGLES = 0,
        QUADS = 1,
    }

    public enum MaterialProperty : uint
    {
        ABSORPTION = 0,
        TRANSMISSION = 1,
        SCATTERING = 2,
    }

    /// <summary>
    /// Pack = 1 leaves no alignment gaps between the fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MeshGroup
    {
        public UIntPtr indexOffset;
        public UIntPtr faceCount;
        /// <summary>
        /// Marshalled as a 4-byte unsigned integer.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)] public FaceType faceType;
        public IntPtr material;
    }
}
