/*
 * Adds private helpers to RevitDatabaseImporter that classify a Revit Element with C# type tests
 * and strip the "Autodesk.Revit." text from a type name string.
 */
using System;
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
    public partial class RevitDatabaseImporter
    {
        private void dumpFamilyInstance(FamilyInstance instance)
        {
        }

        /// <summary>
        /// Removes every occurrence of the prefix, not only a leading one; for example
        /// "Autodesk.Revit.DB.Wall" becomes "DB.Wall".
        /// </summary>
        private string stripOutStdNameSpaces(string nameSpace)
        {
            return nameSpace.Replace("Autodesk.Revit.", "");
        }

        /// <summary>
        /// Matches ElementType and any subclass of it, and returns false for null.
        /// </summary>
        private bool isRevitElementType(Element elem)
        {
            if (null == elem)
            {
                return false;
            }
            if (elem is ElementType)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Like the other checks, returns false for a null element because the is test never
        /// matches null.
        /// </summary>
        private bool isRevitWall(Element elem)
        {
            if (elem is Wall)
                return true;

            return false;
        }

        private bool isRevitFloor(Element elem)
        {
            if (elem is Floor)
                return true;

            return false;
        }

        private bool isRevitFamilyInstance(Element elem)
        {
            if (elem is FamilyInstance)
                return true;

            return false;
        }
    }
}
