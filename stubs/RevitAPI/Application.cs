// A stand-in for the Revit host program's API (application, UI document, external commands), which is not rebuilt.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public Creation.Application Create { get; } = new Creation.Application();
        public DocumentSet Documents { get; } = new DocumentSet();
        /// <summary>
        /// Empty here; in Revit this names the journal file of the running session.
        /// </summary>
        public string RecordingJournalFilename { get; set; } = "";
        public IDictionary<string, string> LibraryPaths { get; } = new Dictionary<string, string>();
        public Dictionary<AssetType, List<Asset>> Assets { get; } = new Dictionary<AssetType, List<Asset>>();
        public IDictionary<string, string> GetLibraryPaths() => LibraryPaths;
        /// <summary>
        /// Gives only the assets a caller has put in Assets, or a new empty list for any other
        /// type, where Revit gives the assets of its installed libraries.
        /// </summary>
        public IList<Asset> GetAssets(AssetType type) => Assets.TryGetValue(type, out List<Asset> list) ? list : new List<Asset>();
    }
}

namespace Autodesk.Revit.Creation
{
    public class Application { public Options NewGeometryOptions() => new Options(); }
}

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public class UIDocument
    {
        public Document Document { get; }
        public UIDocument(Document document) { Document = document; }
    }

    public class UIApplication
    {
        public ApplicationServices.Application Application { get; } = new ApplicationServices.Application();
        public UIDocument ActiveUIDocument { get; set; }
    }

    public class ExternalCommandData { public UIApplication Application { get; set; } }

    public interface IExternalCommand { Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements); }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual, ReadOnly }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionMode Mode { get; }
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
    }
}
