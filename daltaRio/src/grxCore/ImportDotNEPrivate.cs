/*
 * Declares opaque value types that match native C++ classes so the wrappers can hold typed
 * pointers such as GeomObject* or TriangularMesh*. Each struct has one private long field, and
 * StructLayout's Size pads it to the byte size given for the native object. No code here reads the
 * field, and the wrappers use these types only through pointers that native calls hand back.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using grxCore;

namespace grxCore
{
    /// <summary>
    /// Size overrides the 8 bytes the lone field would take, so sizeof(TriangularMesh) in managed
    /// code is 304. NativeCppClass and UnsafeValueType are runtime markers only and add no members.
    /// </summary>
    [NativeCppClass]
    [StructLayout(LayoutKind.Sequential, Size = 304)]
    [UnsafeValueType]
    public struct TriangularMesh
    {
        private long _native;
    }

    [NativeCppClass]
    [StructLayout(LayoutKind.Sequential, Size = 192)]
    [UnsafeValueType]
    public struct GeomObject
    {
        private long _native;
    }

    [NativeCppClass]
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    public struct Renderable
    {
        private long _native;
    }

     [NativeCppClass]
     [StructLayout(LayoutKind.Sequential, Size = 24)]
    public struct PropertyIntArray
    {
        private long _native;
    }

     /// <summary>
     /// Internal, unlike GeomObject, TriangularMesh and the other public ones, so these types stay
     /// inside this assembly and never appear in a wrapper's public signature.
     /// </summary>
     [StructLayout(LayoutKind.Sequential, Size = 24)]
     [NativeCppClass]
     internal struct IndexArray
     {
         private long _native;
     }

     [NativeCppClass]
     [StructLayout(LayoutKind.Sequential, Size = 328)]
     [UnsafeValueType]
     public struct PrefabManager
     {
         private long _native;
     }

     [NativeCppClass]
     [StructLayout(LayoutKind.Sequential, Size = 24)]
     internal struct Vec3ArrayView
     {
         private long _native;
     }

     [NativeCppClass]
     [StructLayout(LayoutKind.Sequential, Size = 24)]
     internal struct IntArrayView
     {
         private long _native;
     }

     [NativeCppClass]
     [StructLayout(LayoutKind.Sequential, Size = 24)]
     internal struct UIntArrayView
     {
         private long _native;
     }

     [NativeCppClass]
     [UnsafeValueType]
     [StructLayout(LayoutKind.Sequential, Size = 56)]
     internal struct ShaderMaterial
     {
         private long _native;
     }

     [StructLayout(LayoutKind.Sequential, Size = 80)]
     [NativeCppClass]
     [UnsafeValueType]
     internal struct ShaderMaterial_DiffuseColor
     {
         private long _native;
     }

     [StructLayout(LayoutKind.Sequential, Size = 40)]
     [UnsafeValueType]
     [NativeCppClass]
     internal struct StoreyInfo
     {
         private long _native;
     }

     /// <summary>
     /// The largest of these layouts at 680 bytes, and public like the types the wrappers pass in
     /// and out.
     /// </summary>
     [NativeCppClass]
     [StructLayout(LayoutKind.Sequential, Size = 680)]
     [UnsafeValueType]
     public struct MultiUserEvent
     {
         private long _native;
     }
}
