// A stand-in for the Revit host program's API (geometry), which is not rebuilt.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Options { public ViewDetailLevel DetailLevel { get; set; } }

    public abstract class GeometryObject { }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> _objects;
        public Material MaterialElement { get; set; }
        public GeometryElement(params GeometryObject[] objects) { _objects = objects.ToList(); }
        public IEnumerator<GeometryObject> GetEnumerator() => _objects.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class GeometryInstance : GeometryObject
    {
        public FamilySymbol Symbol { get; }
        public Transform Transform { get; }
        public GeometryElement SymbolGeometry => Symbol.Geometry;
        public GeometryInstance(FamilySymbol symbol, Transform transform) { Symbol = symbol; Transform = transform; }
    }

    // Triangles over a vertex list, three indices each.
    public class Mesh : GeometryObject
    {
        public IList<XYZ> Vertices { get; }
        public IList<int> Indices { get; }
        public ElementId MaterialElementId { get; set; } = ElementId.InvalidElementId;
        public Mesh(IList<XYZ> vertices, IList<int> indices) { Vertices = vertices; Indices = indices; }
        public int NumTriangles => Indices.Count / 3;
        public MeshTriangle get_Triangle(int index) => new MeshTriangle(Vertices[Indices[3 * index]], Vertices[Indices[3 * index + 1]], Vertices[Indices[3 * index + 2]]);
    }

    public class MeshTriangle
    {
        private readonly XYZ[] _vertices;
        internal MeshTriangle(params XYZ[] vertices) { _vertices = vertices; }
        public XYZ get_Vertex(int index) => _vertices[index];
    }

    public class Solid : GeometryObject { public FaceArray Faces { get; } = new FaceArray(); }
    public class FaceArray : List<Face> { public bool IsEmpty => Count == 0; }

    // A plane through Origin spanned by XVector and YVector, bounded by its triangulation.
    public class Face : GeometryObject
    {
        public XYZ Origin { get; set; } = new XYZ();
        public XYZ XVector { get; set; } = new XYZ(1, 0, 0);
        public XYZ YVector { get; set; } = new XYZ(0, 1, 0);
        public Mesh Mesh { get; set; }
        public ElementId MaterialElementId => Mesh.MaterialElementId;
        /// <summary>
        /// Returns the stored mesh rather than tessellating the face as Revit does.
        /// </summary>
        public Mesh Triangulate() => Mesh;
        public XYZ Evaluate(UV point) => Origin + XVector.Multiply(point.U) + YVector.Multiply(point.V);
        /// <summary>
        /// Any point gives a result here, measured along the two vectors without regard to the face
        /// bounds, while Revit's Project can return null when the point does not project onto the
        /// face.
        /// </summary>
        public IntersectionResult Project(XYZ point) => new IntersectionResult { UVPoint = new UV((point - Origin).DotProduct(XVector), (point - Origin).DotProduct(YVector)) };
        public Transform ComputeDerivatives(UV point) => new Transform { Origin = Evaluate(point), BasisX = XVector, BasisY = YVector, BasisZ = XVector.CrossProduct(YVector) };
    }

    public class PlanarFace : Face { public XYZ FaceNormal => XVector.CrossProduct(YVector).Normalize(); }
    public class CylindricalFace : Face { }
    public class IntersectionResult { public UV UVPoint { get; set; } }

    public abstract class Curve : GeometryObject
    {
        public abstract XYZ GetEndPoint(int index);
        public double Length => System.Math.Sqrt((GetEndPoint(1) - GetEndPoint(0)).DotProduct(GetEndPoint(1) - GetEndPoint(0)));
    }

    public class Line : Curve
    {
        private readonly XYZ[] _ends;
        public Line(XYZ start, XYZ end) { _ends = new[] { start, end }; }
        public override XYZ GetEndPoint(int index) => _ends[index];
    }

    public class Location { }
    public class LocationPoint : Location { public XYZ Point { get; set; } }
    public class LocationCurve : Location { public Curve Curve { get; set; } }
}
