using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitGL
{
    // The external command that the add-in manifest names (FullClassName RevitGL.Command).
    [Transaction(TransactionMode.ReadOnly)]
    public class Command : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            RevitGLApp.Run(commandData.Application, ref message, elements);
            return Result.Succeeded;
        }
    }
}
