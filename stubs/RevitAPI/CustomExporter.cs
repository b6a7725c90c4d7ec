// A stand-in for the Revit host program's API (the custom exporter and its render nodes), which is not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Visual;

namespace Autodesk.Revit.DB
{
    public enum RenderNodeAction { Proceed, Skip }
    public enum DistributionOfNormals { AtEachPoint, OnePerFace, OnEachFacet }

    public abstract class RenderNode { }
    public class ViewNode : RenderNode { public View View { get; } public ViewNode(View view) { View = view; } }
    public class FaceNode : RenderNode { public Face Face { get; } public FaceNode(Face face) { Face = face; } }

    public abstract class GroupNode : RenderNode
    {
        private readonly Transform _transform;
        protected GroupNode(Transform transform) { _transform = transform; }
        public Transform GetTransform() => _transform;
    }

    public class InstanceNode : GroupNode
    {
        private readonly ElementId _symbolId;
        public InstanceNode(ElementId symbolId, Transform transform) : base(transform) { _symbolId = symbolId; }
        public ElementId GetSymbolId() => _symbolId;
    }

    public class LinkNode : GroupNode
    {
        private readonly ElementId _symbolId;
        public LinkNode(ElementId symbolId, Transform transform) : base(transform) { _symbolId = symbolId; }
        public ElementId GetSymbolId() => _symbolId;
    }

    public class MaterialNode : RenderNode
    {
        public ElementId MaterialId { get; }
        public Asset AppearanceOverride { get; set; }
        public MaterialNode(ElementId materialId) { MaterialId = materialId; }
        public bool HasOverriddenAppearance => AppearanceOverride != null;
        public Asset GetAppearanceOverride() => AppearanceOverride;
    }

    public abstract class ContentNode : RenderNode
    {
        private readonly Asset _asset;
        protected ContentNode(Asset asset) { _asset = asset; }
        public Asset GetAsset() => _asset;
    }
    public class RPCNode : ContentNode { public RPCNode(Asset asset) : base(asset) { } }
    public class LightNode : ContentNode { public LightNode(Asset asset) : base(asset) { } }

    public class PolymeshFacet
    {
        public int V1 { get; } public int V2 { get; } public int V3 { get; }
        public PolymeshFacet(int v1, int v2, int v3) { V1 = v1; V2 = v2; V3 = v3; }
    }

    // A mesh's points and triangles, with one normal per triangle and no texture coordinates.
    public class PolymeshTopology
    {
        private readonly IList<XYZ> _points;
        private readonly IList<PolymeshFacet> _facets;
        private readonly IList<XYZ> _normals;
        public PolymeshTopology(Mesh mesh)
        {
            _points = mesh.Vertices;
            _facets = Enumerable.Range(0, mesh.NumTriangles).Select(i => new PolymeshFacet(mesh.Indices[3 * i], mesh.Indices[3 * i + 1], mesh.Indices[3 * i + 2])).ToList();
            _normals = _facets.Select(f => (_points[f.V2] - _points[f.V1]).CrossProduct(_points[f.V3] - _points[f.V1]).Normalize()).ToList();
        }
        public int NumberOfPoints => _points.Count;
        public int NumberOfFacets => _facets.Count;
        public int NumberOfNormals => _normals.Count;
        /// <summary>
        /// This stub always reports zero UV coordinates and one normal per facet, computed from the
        /// winding of the facet's three points. Revit's topology can carry UVs and can give normals
        /// per point or per face.
        /// </summary>
        public int NumberOfUVs => 0;
        public DistributionOfNormals DistributionOfNormals => DistributionOfNormals.OnEachFacet;
        public IList<XYZ> GetPoints() => _points;
        public IList<PolymeshFacet> GetFacets() => _facets;
        public IList<XYZ> GetNormals() => _normals;
        public XYZ GetNormal(int index) => _normals[index];
        public IList<UV> GetUVs() => new List<UV>();
    }

    public interface IExportContext
    {
        bool Start();
        void Finish();
        bool IsCanceled();
        RenderNodeAction OnViewBegin(ViewNode node);
        void OnViewEnd(ElementId elementId);
        RenderNodeAction OnElementBegin(ElementId elementId);
        void OnElementEnd(ElementId elementId);
        RenderNodeAction OnInstanceBegin(InstanceNode node);
        void OnInstanceEnd(InstanceNode node);
        RenderNodeAction OnLinkBegin(LinkNode node);
        void OnLinkEnd(LinkNode node);
        RenderNodeAction OnFaceBegin(FaceNode node);
        void OnFaceEnd(FaceNode node);
        /// <summary>
        /// The stub exporter never calls OnRPC or OnLight, while Revit's exporter reports RPC
        /// content and lights through them.
        /// </summary>
        void OnRPC(RPCNode node);
        void OnLight(LightNode node);
        void OnMaterial(MaterialNode node);
        void OnPolymesh(PolymeshTopology node);
    }

    // Walks the elements that the view shows and reports them to the context: each element, its
    // instances (symbol geometry in the symbol's own coordinates) and links, the material before
    // the polymeshes that use it. Every Begin is matched by its End, also after a Skip.
    public class CustomExporter
    {
        private readonly Document _document;
        private readonly IExportContext _context;
        private ElementId _materialId;
        public bool IncludeGeometricObjects { get; set; }
        public bool ShouldStopOnError { get; set; } = true;

        public CustomExporter(Document document, IExportContext context) { _document = document; _context = context; }

        public void Export(View3D view)
        {
            if (!_context.Start())
                return;
            if (_context.OnViewBegin(new ViewNode(view)) == RenderNodeAction.Proceed)
                ExportElements(_document, view.Id);
            _context.OnViewEnd(view.Id);
            _context.Finish();
        }

        private void ExportElements(Document document, ElementId viewId)
        {
            foreach (Element element in new FilteredElementCollector(document, viewId).WhereElementIsNotElementType())
            {
                if (_context.IsCanceled())
                    return;
                try
                {
                    _materialId = null;
                    if (_context.OnElementBegin(element.Id) == RenderNodeAction.Proceed)
                    {
                        if (element is RevitLinkInstance link)
                        {
                            LinkNode node = new LinkNode(link.GetTypeId(), link.GetTransform());
                            if (_context.OnLinkBegin(node) == RenderNodeAction.Proceed)
                                ExportElements(link.GetLinkDocument(), viewId);
                            _context.OnLinkEnd(node);
                        }
                        else
                            ExportGeometry(element.get_Geometry(new Options()));
                    }
                    _context.OnElementEnd(element.Id);
                }
                catch (Exception) when (!ShouldStopOnError)
                {
                }
            }
        }

        private void ExportGeometry(GeometryElement geometry)
        {
            foreach (GeometryObject geometryObject in geometry)
            {
                if (geometryObject is GeometryInstance instance)
                {
                    InstanceNode node = new InstanceNode(instance.Symbol.Id, instance.Transform);
                    if (_context.OnInstanceBegin(node) == RenderNodeAction.Proceed)
                        ExportGeometry(instance.SymbolGeometry);
                    _context.OnInstanceEnd(node);
                    _materialId = null;
                }
                else if (geometryObject is Mesh mesh)
                    ExportPolymesh(mesh);
                else if (geometryObject is Solid solid)
                    foreach (Face face in solid.Faces)
                    {
                        FaceNode node = new FaceNode(face);
                        if (!IncludeGeometricObjects || _context.OnFaceBegin(node) == RenderNodeAction.Proceed)
                            ExportPolymesh(face.Triangulate());
                        if (IncludeGeometricObjects)
                            _context.OnFaceEnd(node);
                    }
            }
        }

        private void ExportPolymesh(Mesh mesh)
        {
            if (mesh.MaterialElementId != _materialId)
            {
                _materialId = mesh.MaterialElementId;
                _context.OnMaterial(new MaterialNode(_materialId));
            }
            _context.OnPolymesh(new PolymeshTopology(mesh));
        }
    }
}
