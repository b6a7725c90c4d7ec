using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using daltaRio;
using ViewerGUIDotNet;
using DravaVan;


namespace RevitGL
{
    public partial class RevitDatabaseImporter
    {
        // not needed
        private void dumpFamilyInstance(FamilyInstance instance)
        {
        }

        /// <summary>
        /// help for type info dump
        /// </summary>
        private string stripOutStdNameSpaces(string nameSpace)
        {
            // Replace removes every occurrence of the prefix, not only a leading one.
            string result = nameSpace.Replace("Autodesk.Revit.", "");
            return result;
        }

        /// <summary>
        /// is element a revit geometry element type?
        /// </summary>
        private bool isRevitElementType(Element elem)
        {
            // A null element gives false instead of throwing.
            if (elem == null)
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
        /// is element a revit wall?
        /// </summary>
        private bool isRevitWall(Element elem)
        {
            // "is" is false for null, so this check and the two below also return false on a null
            // element.
            if (elem is Wall)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// is element a revit floor?
        /// </summary>
        private bool isRevitFloor(Element elem)
        {
            if (elem is Floor)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// is element a revit family instance?
        /// </summary>
        private bool isRevitFamilyInstance(Element elem)
        {
            if (elem is FamilyInstance)
            {
                return true;
            }

            return false;
        }
    }
}
