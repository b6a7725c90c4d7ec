/*
 * Holds a named camera placement as an eye point and a direction, both Revit XYZ values; the
 * parameterless constructor leaves all three null.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;

namespace RevitGL
{
    public class CameraPosition
    {
        public string _name;
        public XYZ _eye;
        public XYZ _dir;

        public CameraPosition()
        {
            _name = null;
            _eye = null;
            _dir = null;
        }

        public CameraPosition(string name, XYZ eye, XYZ dir)
        {
            _name = name;
            _eye = eye;
            _dir = dir;
        }
    }
}
