/*
 * Holds one triangle as three vertex positions, three per-vertex normals and three UV texture
 * coordinates, plus an integer material id; the parameterless constructor leaves every vector null
 * and the id at 0.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;

namespace RevitGL
{
    public class RailingTriangle
    {
        // vertex data (xyz 3 coordinates)
        public XYZ _v1;
        public XYZ _v2;
        public XYZ _v3;
        // normal BIMXData
        public XYZ _n1;
        public XYZ _n2;
        public XYZ _n3;
        // texture uv data (xy 2 coordinates)
        public UV _tc1;
        public UV _tc2;
        public UV _tc3;
        
        public int _matId;

        public RailingTriangle()
        {
            _matId = 0;
            _v1 = null;
            _v2 = null;
            _v3 = null;
            _n1 = null;
            _n2 = null;
            _n3 = null;
            _tc1 = null;
            _tc2 = null;
            _tc3 = null;
        }
    }
}
