// Stand-in for the xbim IFC toolkit (not served here): shape instances of triangulated face sets (also mapped), their binary shape data, placements.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Ifc;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.PresentationAppearanceResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.ModelGeometry.Scene.Extensions;

namespace Xbim.ModelGeometry.Scene
{
    public class XbimShapeGeometry : IXbimShapeGeometryData
    {
        public byte[] ShapeData { get; set; }
    }

    /// <summary>The shapes of one model; disposing it keeps them (the importer reads it after its using blocks).</summary>
    public class XbimGeometryStore : IGeometryStore, IGeometryStoreReader
    {
        internal readonly Dictionary<int, XbimShapeGeometry> Geometries = new Dictionary<int, XbimShapeGeometry>();
        internal readonly List<XbimShapeInstance> Instances = new List<XbimShapeInstance>();
        internal readonly List<XbimRegion> Regions = new List<XbimRegion>();
        public IGeometryStoreReader BeginRead() { return this; }
        public IEnumerable<int> StyleIds { get { return Instances.Select(i => i.StyleLabel).Distinct(); } }
        public IEnumerable<IEnumerable<XbimRegion>> ContextRegions { get { return new[] { Regions }; } }
        public void Dispose() { }
    }

    /// <summary>Meshes the "Body" representations of the products: IfcTriangulatedFaceSet items, directly or through IfcMappedItem.
    /// Any other geometry gives no shape. The shape of a face set is kept once under its label and placed per instance.</summary>
    public class Xbim3DModelContext
    {
        public enum MeshingBehaviourResult { UseDefault }
        public delegate MeshingBehaviourResult MeshingBehaviourSetter(int elementId, int typeId, ref double linearDeflection, ref double angularDeflection);

        readonly IfcStore _model;
        public Xbim3DModelContext(IfcStore model) { _model = model; }

        /// <summary>
        /// CustomMeshingBehaviour and MaxThreads are stored but never read in this stub; in xbim,
        /// the setter is called per element to choose its deflections, and MaxThreads limits the
        /// threads used for meshing.
        /// </summary>
        public MeshingBehaviourSetter CustomMeshingBehaviour { get; set; }
        public int MaxThreads { get; set; }
        public List<string> _dbgOutput { get; } = new List<string>();
        XbimGeometryStore Store { get { return (XbimGeometryStore)_model.GeometryStore; } }

        public XbimMatrix3D WCS_Matrix
        {
            get
            {
                var wcs = _model.Instances.OfType<IfcGeometricRepresentationContext>().Select(c => c.WorldCoordinateSystem).FirstOrDefault(p => p != null);
                return wcs == null ? new XbimMatrix3D() : wcs.ToMatrix3D();
            }
        }

        /// <summary>
        /// This stub ignores adjustWcs and reports progress only once, at the end; in xbim,
        /// progress comes in steps as meshing goes on, and adjustWcs lets the context move the
        /// world coordinate system toward the model's geometry.
        /// </summary>
        public bool CreateContext(ReportProgressDelegate progDelegate = null, bool adjustWcs = true)
        {
            var store = new XbimGeometryStore();
            _model.GeometryStore = store;
            var styles = new Dictionary<int, int>();
            foreach (var styled in _model.Instances.OfType<IfcStyledItem>().Where(s => s.Item != null))
            {
                var style = styled.Styles.OfType<IfcSurfaceStyle>().Concat(styled.Styles.OfType<IfcPresentationStyleAssignment>().SelectMany(a => a.Styles.OfType<IfcSurfaceStyle>())).FirstOrDefault();
                if (style != null) styles[styled.Item.EntityLabel] = style.EntityLabel;
            }
            foreach (var product in _model.Instances.OfType<IfcProduct>().Where(p => p.Representation != null))
            {
                var placement = Placement(product.ObjectPlacement);
                foreach (var representation in product.Representation.Representations.Where(r => r.RepresentationIdentifier == null || r.RepresentationIdentifier.Value == "Body"))
                    foreach (var item in representation.List(3).OfType<StepEntity>())
                        AddItem(product.EntityLabel, item, placement, 0, styles);
            }
            var points = store.Instances.SelectMany(i => Points(store.Geometries[i.ShapeGeometryLabel]).Select(p => i.Transformation.Transform(p))).ToList();
            store.Regions.Add(new XbimRegion
            {
                Population = store.Instances.Count,
                Centre = points.Count == 0 ? new XbimPoint3D(0, 0, 0) : new XbimPoint3D((points.Min(p => p.X) + points.Max(p => p.X)) / 2, (points.Min(p => p.Y) + points.Max(p => p.Y)) / 2, (points.Min(p => p.Z) + points.Max(p => p.Z)) / 2)
            });
            progDelegate?.Invoke(100, "Geometry");
            return true;
        }

        void AddItem(int productLabel, StepEntity item, XbimMatrix3D transformation, int style, Dictionary<int, int> styles)
        {
            int own;
            if (styles.TryGetValue(item.EntityLabel, out own)) style = own;
            var mapped = item as IfcMappedItem;
            if (mapped?.MappingSource?.MappedRepresentation != null)
            {
                var origin = mapped.MappingSource.MappingOrigin == null ? new XbimMatrix3D() : mapped.MappingSource.MappingOrigin.ToMatrix3D();
                foreach (var inner in mapped.MappingSource.MappedRepresentation.List(3).OfType<StepEntity>())
                    AddItem(productLabel, inner, origin * OperatorMatrix(mapped.MappingTarget) * transformation, style, styles);
            }
            var faceSet = item as IfcTriangulatedFaceSet;
            if (mapped == null && faceSet?.Coordinates == null)
                XbimLogging.LoggerFactory?.CreateLogger("Xbim3DModelContext").LogWarning("#{0} {1}: no shape (only triangulated face sets are meshed)", item.EntityLabel, item.StepName ?? item.GetType().Name);
            if (faceSet?.Coordinates == null) return;
            if (!Store.Geometries.ContainsKey(faceSet.EntityLabel)) Store.Geometries[faceSet.EntityLabel] = new XbimShapeGeometry { ShapeData = ShapeData(faceSet) };
            // No opening is cut from its element here, and every instance keeps the default
            // RepresentationType; xbim subtracts openings from their host elements and marks each
            // instance by whether openings and additions are included, excluded or alone.
            Store.Instances.Add(new XbimShapeInstance { IfcProductLabel = productLabel, ShapeGeometryLabel = faceSet.EntityLabel, StyleLabel = style, Transformation = transformation });
        }

        static XbimMatrix3D Placement(IfcObjectPlacement placement)
        {
            var local = placement as IfcLocalPlacement;
            if (local == null) return new XbimMatrix3D();
            var relative = local.RelativePlacement == null ? new XbimMatrix3D() : local.RelativePlacement.ToMatrix3D();
            return local.PlacementRelTo == null ? relative : relative * Placement(local.PlacementRelTo);
        }

        static XbimMatrix3D OperatorMatrix(IfcCartesianTransformationOperator3D op)
        {
            if (op == null) return new XbimMatrix3D();
            double scale = op.Scale ?? 1.0;
            var nonUniform = op as IfcCartesianTransformationOperator3DnonUniform;
            return new XbimMatrix3D(Axis(op.Axis1, 1, 0, 0) * scale, Axis(op.Axis2, 0, 1, 0) * (nonUniform?.Scale2 ?? scale), Axis(op.Axis3, 0, 0, 1) * (nonUniform?.Scale3 ?? scale),
                op.LocalOrigin == null ? new XbimVector3D() : op.LocalOrigin.XbimPoint3D() - new XbimPoint3D());
        }

        static XbimVector3D Axis(IfcDirection d, double x, double y, double z) { return d == null ? new XbimVector3D(x, y, z) : d.XbimVector3D().Normalized(); }

        /// <summary>Shape data: tag byte, vertex and triangle counts, the vertices as floats, then the faces (triangles grouped
        /// by their normal), each as its triangle count, a packed normal and the vertex indices (1, 2 or 4 bytes by vertex count).</summary>
        static byte[] ShapeData(IfcTriangulatedFaceSet faceSet)
        {
            var points = faceSet.Coordinates.CoordList.Select(c => c.Select(v => (double)v).Concat(new[] { 0.0, 0.0, 0.0 }).ToArray()).Select(c => new XbimPoint3D(c[0], c[1], c[2])).ToList();
            var triangles = faceSet.CoordIndex.Select(t => t.Select(i => (int)(long)i - 1).ToArray()).Where(t => t.Length == 3 && t.All(i => i >= 0 && i < points.Count)).ToList();
            var faces = triangles.GroupBy(t => { var n = (points[t[1]] - points[t[0]]).CrossProduct(points[t[2]] - points[t[0]]).Normalized(); return new XbimVector3D(Math.Round(n.X, 3), Math.Round(n.Y, 3), Math.Round(n.Z, 3)); }).ToList();
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);
            bw.Write((byte)0x2A);
            bw.Write(points.Count);
            bw.Write(triangles.Count);
            foreach (var p in points) { bw.Write((float)p.X); bw.Write((float)p.Y); bw.Write((float)p.Z); }
            bw.Write(faces.Count);
            foreach (var face in faces)
            {
                bw.Write(face.Count());
                new XbimPackedNormal(face.Key).Write(bw);
                foreach (var index in face.SelectMany(t => t))
                {
                    if (points.Count <= 0xFF) bw.Write((byte)index);
                    else if (points.Count <= 0xFFFF) bw.Write((ushort)index);
                    else bw.Write((uint)index);
                }
            }
            return ms.ToArray();
        }

        static IEnumerable<XbimPoint3D> Points(XbimShapeGeometry geometry)
        {
            var br = new BinaryReader(new MemoryStream(geometry.ShapeData));
            br.ReadByte();
            int count = br.ReadInt32();
            br.ReadInt32();
            for (int i = 0; i < count; i++) yield return new XbimPoint3D(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        }

        public IEnumerable<XbimShapeInstance> ShapeInstancesOf(IIfcProduct product)
        {
            return Store.Instances.Where(i => i.IfcProductLabel == product.EntityLabel);
        }

        public IXbimShapeGeometryData ShapeGeometry(int shapeGeometryLabel)
        {
            XbimShapeGeometry geometry;
            return Store.Geometries.TryGetValue(shapeGeometryLabel, out geometry) ? geometry : null;
        }
    }
}

namespace Xbim.ModelGeometry.Scene.Extensions
{
    public static class XbimPlacementExtensions
    {
        /// <summary>The placement's axes (Z from Axis, X from RefDirection made normal to Z, Y = Z x X) and location as a matrix.</summary>
        public static XbimMatrix3D ToMatrix3D(this IIfcAxis2Placement placement)
        {
            var p3 = placement as IfcAxis2Placement3D;
            var p2 = placement as IfcAxis2Placement2D;
            var location = p3?.Location ?? p2?.Location;
            var refDirection = p3?.RefDirection ?? p2?.RefDirection;
            var z = p3?.Axis == null ? new XbimVector3D(0, 0, 1) : p3.Axis.XbimVector3D().Normalized();
            var x = refDirection == null ? new XbimVector3D(1, 0, 0) : refDirection.XbimVector3D();
            x = new XbimVector3D(x.X - z.X * x.DotProduct(z), x.Y - z.Y * x.DotProduct(z), x.Z - z.Z * x.DotProduct(z)).Normalized();
            return new XbimMatrix3D(x, z.CrossProduct(x), z, location == null ? new XbimVector3D() : location.XbimPoint3D() - new XbimPoint3D());
        }
    }
}
