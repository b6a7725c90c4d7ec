using System;
using Ifc4 = Xbim.Ifc4;
using Ifc2x3 = Xbim.Ifc2x3;
using System.ComponentModel;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc2x3.SharedBldgElements;
using Xbim.ModelGeometry.Scene;
using Xbim.Ifc2x3.ProfileResource;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.Kernel;

using System.Windows.Forms;

using Microsoft.Win32;

// This file declares the XbimInterface class, the IfcExportOptions class,
// and their relevant functions

namespace ViewerXbimInterface
{
    public partial class XbimInterface
    {
        // This class implements the interface to Xbim, which is used extensively in these plugins, and some Database functions

        /*****Variables******/
            
        // the static variables are better not used for multithread modification

        // Progress Bar
        static ProgressBar _theProgressBar = null;
        /// <summary>
        /// Suffix text shown with the progress; X and Y are placeholders.
        /// </summary>
        static String _progressAdditionalString = " (X/Y)";
        /// <summary>
        /// Used to set the progress bar value from another thread through Invoke.
        /// </summary>
        private delegate void SetProgressBarValueDelegate(int val);
    }

    public class IfcExportOptions
    {
        /*****Constructor******/
        public IfcExportOptions()
        {
            // Sets all options to their default settings
            useDatabase = false;
            // SetDefaults assigns useDatabase again, so the line above it changes nothing; a
            // default added to SetDefaults reaches both new objects and reset ones.
            SetDefaults();
        }

        public void SetDefaults()
        {
            //Defaults
            useDatabase = false;
            simplifySpatial = false;
            exportMode = IfcExportMode.Selected;
        }

        [DefaultValue(false)]
        public Boolean useDatabase { get; set; }

        [DefaultValue(false)]
        public Boolean simplifySpatial { get; set; }

        /// <summary>
        /// DefaultValue only tells designers and serializers which value counts as default; it sets
        /// nothing, so these attributes must be kept equal to the values in SetDefaults.
        /// </summary>
        [DefaultValue(IfcExportMode.Selected)]
        public IfcExportMode exportMode { get; set; }
    }
}
