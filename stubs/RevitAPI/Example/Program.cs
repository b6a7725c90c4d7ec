// Plays Revit's part for the add-in: builds a small document and runs the external command on it, as Revit does when the command is picked.
using System;
using System.IO;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitExample
{
    public static class ExampleDocument
    {
        // A wall and a floor, one chair family placed twice, a material each, parameters on the
        // wall and its type, the active 3-D view and one perspective view to serve as a camera.
        public static UIApplication Create()
        {
            // Revit gives Document no public constructor and creates materials, types, instances
            // and views through its own creation methods inside a transaction; here they are built
            // directly and added without one.
            Document doc = new Document { Title = "Example" };
            Category materials = new Category(BuiltInCategory.OST_Materials, "Materials");
            Material brick = doc.Add(new Material { Name = "Brick", Category = materials, Color = new Color(200, 50, 50) });
            Material oak = doc.Add(new Material { Name = "Oak", Category = materials, Color = new Color(150, 100, 50), Transparency = 20 });

            WallType wallType = doc.Add(new WallType { Name = "Generic - 200mm" });
            wallType.ParametersMap.Insert("Width", NewParameter("Width", BuiltInParameterGroup.PG_DIMENSIONS, ParameterType.Length, 0.656));
            Wall wall = doc.Add(new Wall { Name = "Generic - 200mm", Category = new Category(BuiltInCategory.OST_Walls, "Walls"), Type = wallType,
                Geometry = new GeometryElement(Box(new XYZ(0, 0, 0), new XYZ(20, 0.656, 10), brick.Id)) });
            wall.ParametersMap.Insert("Comments", NewParameter("Comments", BuiltInParameterGroup.PG_IDENTITY_DATA, ParameterType.Text, "Entrance side"));
            wall.ParametersMap.Insert("Length", NewParameter("Length", BuiltInParameterGroup.PG_DIMENSIONS, ParameterType.Length, 20.0));
            wall.ParametersMap.Insert("Room Bounding", NewParameter("Room Bounding", BuiltInParameterGroup.PG_CONSTRAINTS, ParameterType.YesNo, 1));

            XYZ[] corners = { new XYZ(0, 0, 0), new XYZ(20, 0, 0), new XYZ(20, 15, 0), new XYZ(0, 15, 0) };
            doc.Add(new Floor { Name = "Generic 300mm", Category = new Category(BuiltInCategory.OST_Floors, "Floors"),
                Geometry = new GeometryElement(new Mesh(corners, new[] { 0, 1, 2, 0, 2, 3 }) { MaterialElementId = oak.Id }) });

            Category furniture = new Category(BuiltInCategory.OST_Furniture, "Furniture");
            Family chairFamily = doc.Add(new Family { Name = "Chair", Category = furniture });
            FamilySymbol chair = doc.Add(new FamilySymbol { Name = "Chair", Family = chairFamily, Category = furniture,
                Geometry = new GeometryElement(Box(new XYZ(0, 0, 0), new XYZ(1.5, 1.5, 3), oak.Id)) });
            doc.Add(new FamilyInstance(chair, new Transform { Origin = new XYZ(5, 3, 0) }) { Name = "Chair", Category = furniture });
            doc.Add(new FamilyInstance(chair, new Transform { Origin = new XYZ(10, 3, 0), BasisX = new XYZ(0, 1, 0), BasisY = new XYZ(-1, 0, 0) }) { Name = "Chair", Category = furniture });

            View3D view = doc.Add(new View3D { Name = "{3D}" });
            XYZ eye = new XYZ(10, -20, 5.5);
            doc.Add(new View3D { Name = "Entrance", IsPerspective = true, Origin = eye, Orientation = new ViewOrientation3D(eye, new XYZ(0, 0, 1), new XYZ(0, 1, 0)) });
            doc.ActiveView = view;

            UIApplication application = new UIApplication { ActiveUIDocument = new UIDocument(doc) };
            application.Application.Documents.Add(doc);
            // Revit sets each session's journal file itself and makes this property read-only;
            // here it is a fixed name in the temporary folder.
            application.Application.RecordingJournalFilename = Path.Combine(Path.GetTempPath(), "journal.0001.txt");
            return application;
        }

        private static Parameter NewParameter(string name, BuiltInParameterGroup group, ParameterType type, object value)
        {
            return new Parameter(new Definition { Name = name, ParameterGroup = group, ParameterType = type }, value);
        }

        // Eight corners and twelve triangles facing outwards.
        public static Mesh Box(XYZ min, XYZ max, ElementId material)
        {
            XYZ[] points = { new XYZ(min.X, min.Y, min.Z), new XYZ(max.X, min.Y, min.Z), new XYZ(max.X, max.Y, min.Z), new XYZ(min.X, max.Y, min.Z),
                             new XYZ(min.X, min.Y, max.Z), new XYZ(max.X, min.Y, max.Z), new XYZ(max.X, max.Y, max.Z), new XYZ(min.X, max.Y, max.Z) };
            int[] triangles = { 0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4, 1, 2, 6, 1, 6, 5, 2, 3, 7, 2, 7, 6, 3, 0, 4, 3, 4, 7 };
            return new Mesh(points, triangles) { MaterialElementId = material };
        }
    }

    public static class Program
    {
        [STAThread]
        public static int Main()
        {
            string message = "";
            ExternalCommandData commandData = new ExternalCommandData { Application = ExampleDocument.Create() };
            // Revit loads the command that the installer's .addin file names: the add-in's file and its class.
            IExternalCommand command = (IExternalCommand)Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RevitViewerPlugin_2024.dll")).CreateInstance("RevitGL.Command");
            Result result = command.Execute(commandData, ref message, new ElementSet());
            // Revit shows the message to the user when a command fails; here it is printed with
            // the result, which also sets the exit code.
            Console.WriteLine(result + (message.Length > 0 ? ": " + message : ""));
            return result == Result.Succeeded ? 0 : 1;
        }
    }
}
