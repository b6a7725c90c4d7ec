/*
 * Tracks an axis-aligned bounding box in float coordinates that grows one point at a time through
 * expand.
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
    public class SimpleBoundingBox
    {
       /// <summary>
       /// Starts inverted, with min at 10000 and max at -10000, so the first point inside that
       /// range sets both ends on each axis.
       /// </summary>
       public SimpleBoundingBox()
       {
           _maxX = _maxY = _maxZ = -10000.0f;
           _minX = _minY = _minZ = 10000.0f;
       }

       /// <summary>
       /// Tests each axis against both ends separately; for example, from the initial state
       /// expand(1,2,3) sets both min and max to (1,2,3).
       /// </summary>
       public void expand(float X, float Y, float Z)
       {
           if (X > _maxX) _maxX = X;
           if (X < _minX) _minX = X;
           if (Y > _maxY) _maxY = Y;
           if (Y < _minY) _minY = Y;
           if (Z > _maxZ) _maxZ = Z;
           if (Z < _minZ) _minZ = Z;
       }

       public float _maxX;
       public float _maxY;
       public float _maxZ;
       public float _minX;
       public float _minY;
       public float _minZ;       
    }
}
