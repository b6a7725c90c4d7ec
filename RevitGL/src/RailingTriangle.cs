/*
 * Carries one triangle's data as public fields: three XYZ values _v1 to _v3, three XYZ values _n1
 * to _n3, three UV values _tc1 to _tc3, and an int _matId.
 */
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;

using daltaRio;
using ViewerGUIDotNet;


namespace RevitGL
{
    public class RailingTriangle
    {
        /// <summary>
        /// Starts every point and UV as null and _matId as 0, so callers must assign each one
        /// before reading it.
        /// </summary>
        public RailingTriangle()
        {
            _v1 = null;
            _v2 = null;
            _v3 = null;
            _n1 = null;
            _n2 = null;
            _n3 = null;
            _tc1 = null;
            _tc2 = null;
            _tc3 = null;
            _matId = 0;
        }
       public XYZ _v1;
       public XYZ _v2;
       public XYZ _v3;
       public XYZ _n1;
       public XYZ _n2;
       public XYZ _n3;
       public UV  _tc1;
       public UV  _tc2;
       public UV  _tc3;
       public int _matId;
    }
}
