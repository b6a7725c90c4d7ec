using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using daltaRio;
using RevitExample;
using RevitGL;
using ViewerGUIDotNet;
using Xunit;
using static Tests.Helpers;

namespace Tests
{
	public class RevitTests
	{
		// Runs show() while a timer hands every form that it opens, once, to answer(), as a user would answer the dialogs.
		private static T Answering<T>(Func<T> show, Action<Form> answer)
		{
			var answered = new HashSet<Form>(Application.OpenForms.Cast<Form>());
			using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
			{
				timer.Tick += (s, e) => { foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && answered.Add(f)).ToArray()) answer(form); };
				timer.Start();
				return show();
			}
		}

		// Runs the command as Revit does, loaded by the file and class that the installer's .addin file names, in a domain
		// of its own (the add-in's config names the licence server, here a port where none listens), and answers the
		// start gate with startButton and every licence question.
		private static string[] RunCommand(string startButton)
		{
			string configFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
			WriteLicenseServerConfig(configFile);
			// The folders that an installed add-in finds: its licence folder and the user's settings from an earlier start.
			string pluginDir = Path.GetDirectoryName(typeof(RevitGLApp).Assembly.Location);
			Directory.CreateDirectory(Path.Combine(pluginDir, "license"));
			Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BIMXplorer", BIMXGlobalsDotNet.BIMX_VERSION_STR, "license"));
			AppDomain revit = AppDomain.CreateDomain("revit", null, new AppDomainSetup { ApplicationBase = Bin, ConfigurationFile = configFile });
			try
			{
				revit.SetData("startButton", startButton);
				revit.DoCallBack(ExecuteCommand);
				return (string[])revit.GetData("seen");
			}
			finally
			{
				AppDomain.Unload(revit);
				File.Delete(Path.Combine(pluginDir, "license", "licenseconfig.lic"));
			}
		}

		private static void ExecuteCommand()
		{
			var seen = new List<string>();
			string message = "";
			var command = (IExternalCommand)System.Reflection.Assembly.LoadFrom(Path.Combine(Bin, "RevitViewerPlugin_2024.dll")).CreateInstance("RevitGL.Command");
			Result result = Answering(() => command.Execute(new ExternalCommandData { Application = ExampleDocument.Create() }, ref message, new ElementSet()), form =>
			{
				seen.Add(form is DravaVan.StartupDialog || form is DravaVan.LicensingDialog ? form.GetType().Name : form.Text);
				if (form is DravaVan.StartupDialog)
					Click(form, (string)AppDomain.CurrentDomain.GetData("startButton"));
				else if (form is DravaVan.LicensingDialog)
				{
					form.Controls.Find("textBox_User", true).Single().Text = "user@example.org";
					form.Controls.Find("textBox_Password", true).Single().Text = "secret";
					Click(form, "button_Init_Floating");
				}
				else
					form.BeginInvoke((Action)(() => form.DialogResult = DialogResult.No));
			});
			Assert.Equal(Result.Succeeded, result);
			Assert.Null(RevitGLApp.MainForm);
			Assert.Null(RevitGLApp._sceneHandlerDotNET);
			seen.Add(RevitGLApp.revitUIApplication == null ? "Revit not handed on" : "Revit handed on");
			AppDomain.CurrentDomain.SetData("seen", seen.ToArray());
		}

		// The command passes the start gate, meets the licence dialog and ends there when the server cannot be
		// reached: no viewer window, no scene.
		[Fact]
		public void CommandStopsAtTheLicenceCheckWhenRefused()
		{
			Assert.Equal(new[] { "StartupDialog", "LicensingDialog", "Could Not Contact License Server", "Revit handed on" }, RunCommand("btnTrial"));
		}

		// Without "Start BIMXplorer" the command ends at the gate, before the licence dialog.
		[Fact]
		public void CommandEndsAtTheStartGateUnlessStarted()
		{
			Assert.Equal(new[] { "StartupDialog", "Revit not handed on" }, RunCommand("button_Init_Floating"));
		}

		// The import as RevitGLApp runs it behind the licence check, into a scene handler made as it makes it.
		private static SceneHandlerDotNET Import(UIApplication revit)
		{
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			var sceneHandler = new SceneHandlerDotNET(typeof(RevitGLApp).Assembly.Location, dir, dir);
			RevitGLApp.revitUIApplication = revit;
			new RevitDatabaseImporter(sceneHandler).ImportDirectly(new ProgressBar());
			return sceneHandler;
		}

		private static PrototypeDotNET Prototype(DatabaseDotNET database, string name)
		{
			return Enumerable.Range(0, database.getNumberOfPrototypes()).Select(database.getPrototypeAt).Single(p => p.getName() == name);
		}

		// The scene objects and instances of the model that the import added, in the order of the document.
		private static List<object> ModelContent(DatabaseDotNET database, string title)
		{
			GroupDotNET model = Prototype(database, title).getInstanceReferenceAt(0).getInstanceAsGroup();
			return Enumerable.Range(0, model.getNumberOfChildren()).Select(i => model.isChildSceneObjectAt(i) ? (object)model.getChildAsSceneObjectAt(i) : model.getChildAsInstanceAt(i)).ToList();
		}

		private static RenderableDotNET Renderable(SceneObjectDotNET sceneObject)
		{
			return sceneObject.getGeomObject().getRenderableAt(0);
		}

		private static Dictionary<string, object> Properties(IPropertyHolderDotNET holder)
		{
			var values = new Dictionary<string, object>();
			for (int i = 0; i < holder.getNumberOfPropertySets(); i++)
			{
				PropertySetDotNET set = holder.getPropertySetAt(i);
				for (int j = 0; j < set.getNumberOfProperties(); j++)
				{
					IPropertyDotNET property = set.getPropertyAt(j);
					if (property is PropertyStringDotNET text)
						values[set.getName() + "/" + text.getName()] = text.getValue();
					else if (property is PropertyFloatDotNET number)
						values[set.getName() + "/" + number.getName()] = number.getValue();
					else if (property is PropertyBoolDotNET flag)
						values[set.getName() + "/" + flag.getName()] = flag.getValue();
				}
			}
			return values;
		}

		// The example document's elements, materials, one chair prototype with its two placements and the
		// parameters arrive in the scene.
		[Fact]
		public void ImportFillsTheScene()
		{
			UIApplication revit = ExampleDocument.Create();
			Element[] elements = revit.ActiveUIDocument.Document.Elements.ToArray();
			DatabaseDotNET database = Import(revit).getDatabase();

			PrototypeDotNET chair = Prototype(database, "Chair");
			Assert.Equal(2, chair.getNumberOfInstanceReferences());
			List<object> content = ModelContent(database, "Example");
			Assert.Equal(4, content.Count);
			var wall = (SceneObjectDotNET)content[0];
			var floor = (SceneObjectDotNET)content[1];
			var chairs = content.Skip(2).Cast<InstanceDotNET>().ToArray();
			Assert.Equal(new[] { "Generic - 200mm", "Generic 300mm", "Chair", "Chair" }, new[] { wall.getName(), floor.getName(), chairs[0].getName(), chairs[1].getName() });
			Assert.All(chairs, c => Assert.Equal("Chair", c.getPrototype().getName()));

			Material brick = elements.OfType<Material>().Single(m => m.Name == "Brick");
			Material oak = elements.OfType<Material>().Single(m => m.Name == "Oak");
			Assert.Equal(new[] { brick.Id.IntegerValue, oak.Id.IntegerValue, oak.Id.IntegerValue }, new[] { wall, floor, chairs[0].getInstanceAsSceneObject() }.Select(o => Renderable(o).getMaterialId()));
			Assert.Equal(new[] { 8, 4, 8 }, new[] { wall, floor, chairs[0].getInstanceAsSceneObject() }.Select(o => Renderable(o).getMesh().getNumberOfVertices()));
			Assert.Equal(36, Renderable(wall).getMesh().getNumberOfIndices());
			SimpleVec3DotNET brickColor = Renderable(wall).getMaterialColor();
			Assert.Equal(new[] { 200 / 255f, 50 / 255f, 50 / 255f }, new[] { brickColor._X, brickColor._Y, brickColor._Z });
			Assert.False(Renderable(wall).isMaterialTransparent());
			Assert.True(Renderable(floor).isMaterialTransparent());

			Dictionary<string, object> wallProperties = Properties(wall);
			Assert.Equal(elements.OfType<Wall>().Single().UniqueId, wallProperties["UniqueId/uuid"]);
			Assert.Equal("Entrance side", wallProperties["Identity Data/Comments"]);
			Assert.Equal(20f, wallProperties["Dimensions/Length"]);
			Assert.Equal(0.656f, wallProperties["Dimensions/Width"]);
			Assert.Equal(true, wallProperties["Constraints/Room Bounding"]);
			Assert.Equal(elements.OfType<FamilyInstance>().Select(c => c.UniqueId), chairs.Select(c => Properties(c)["UniqueId/uuid"]));
		}

		// Only a 3-D view is exported: from any other view the import says so and adds nothing.
		[Fact]
		public void ImportNeedsAThreeDView()
		{
			UIApplication revit = ExampleDocument.Create();
			Document document = revit.ActiveUIDocument.Document;
			document.ActiveView = document.Add(new Autodesk.Revit.DB.View { Name = "Level 1", ViewType = ViewType.FloorPlan });
			bool told = false;
			SceneHandlerDotNET sceneHandler = Answering(() => Import(revit), form => { told = true; form.BeginInvoke((Action)form.Close); });
			Assert.True(told);
			Assert.Equal(0, sceneHandler.getDatabase().getNumberOfPrototypes());
		}

		// A link placed twice is exported once, from its own document, with its own materials (also one under
		// the id of a material that the host has used), and placed twice;
		// a family nested in a family is moved into its host's coordinates; an element's own mesh drawn before
		// a family nested in it stays its own object; an instance cut into its own mesh keeps its properties.
		[Fact]
		public void LinksAndNestedFamiliesArePlaced()
		{
			UIApplication revit = ExampleDocument.Create();
			Document host = revit.ActiveUIDocument.Document;
			var site = new Document { Title = "Site" };
			var materials = new Category(BuiltInCategory.OST_Materials, "Materials");
			Material brick = host.Elements.OfType<Material>().Single(m => m.Name == "Brick");
			while (site.Elements.Count + 1 < brick.Id.IntegerValue)
				site.Add(new Element { Name = "Filler" });
			Material concrete = site.Add(new Material { Name = "Concrete", Category = materials, Color = new Color(100, 100, 100) });
			site.Add(new Wall { Name = "Retaining wall", Category = new Category(BuiltInCategory.OST_Walls, "Walls"), Geometry = new GeometryElement(ExampleDocument.Box(new XYZ(0, 0, 0), new XYZ(30, 1, 3), concrete.Id)) });
			RevitLinkType siteType = host.Add(new RevitLinkType { Name = "Site.rvt" });
			var links = new Category(BuiltInCategory.OST_RvtLinks, "RVT Links");
			host.Add(new RevitLinkInstance(siteType, site, new Transform { Origin = new XYZ(0, -40, 0) }) { Name = "Site.rvt", Category = links });
			host.Add(new RevitLinkInstance(siteType, site, new Transform { Origin = new XYZ(0, 40, 0) }) { Name = "Site.rvt", Category = links });
			var furniture = new Category(BuiltInCategory.OST_Furniture, "Furniture");
			FamilySymbol leg = host.Add(new FamilySymbol { Name = "Leg", Category = furniture, Geometry = new GeometryElement(ExampleDocument.Box(new XYZ(0, 0, 0), new XYZ(0.2, 0.2, 2.5), ElementId.InvalidElementId)) });
			FamilySymbol table = host.Add(new FamilySymbol { Name = "Table", Category = furniture, Geometry = new GeometryElement(
				ExampleDocument.Box(new XYZ(0, 0, 2.5), new XYZ(4, 3, 2.7), ElementId.InvalidElementId), new GeometryInstance(leg, new Transform { Origin = new XYZ(3.8, 2.8, 0) })) });
			host.Add(new FamilyInstance(table, new Transform { Origin = new XYZ(12, 8, 0) }) { Name = "Table", Category = furniture });
			var railings = new Category(BuiltInCategory.OST_GenericModel, "Railings");
			FamilySymbol baluster = host.Add(new FamilySymbol { Name = "Baluster", Category = railings, Geometry = new GeometryElement(ExampleDocument.Box(new XYZ(0, 0, 0), new XYZ(0.1, 0.1, 3), ElementId.InvalidElementId)) });
			host.Add(new Element { Name = "Railing", Category = railings, Geometry = new GeometryElement(
				ExampleDocument.Box(new XYZ(0, 5, 3), new XYZ(10, 5.1, 3.2), ElementId.InvalidElementId), new GeometryInstance(baluster, new Transform { Origin = new XYZ(2, 5, 0) })) });
			FamilySymbol chair = host.Elements.OfType<FamilySymbol>().Single(s => s.Name == "Chair");
			var cutAt = new Transform { Origin = new XYZ(15, 3, 0) };
			var cut = new Solid();
			cut.Faces.Add(new Face { Mesh = ExampleDocument.Box(new XYZ(15, 3, 0), new XYZ(15.2, 3.2, 1), ElementId.InvalidElementId) });
			FamilyInstance cutChair = host.Add(new FamilyInstance(chair, cutAt) { Name = "Chair", Category = furniture });
			cutChair.Geometry = new GeometryElement(new GeometryInstance(chair, cutAt), cut);

			DatabaseDotNET database = Import(revit).getDatabase();

			PrototypeDotNET link = Prototype(database, "Site.rvt");
			Assert.True(link.isLinkPrototype());
			Assert.Equal(2, link.getNumberOfInstanceReferences());
			GroupDotNET linked = link.getInstanceReferenceAt(0).getInstanceAsGroup();
			Assert.Equal("Retaining wall", linked.getChildAsSceneObjectAt(0).getName());
			Assert.Equal(8, Renderable(linked.getChildAsSceneObjectAt(0)).getMesh().getNumberOfVertices());
			SimpleVec3DotNET concreteColor = Renderable(linked.getChildAsSceneObjectAt(0)).getMaterialColor();
			Assert.Equal(new[] { 100 / 255f, 100 / 255f, 100 / 255f }, new[] { concreteColor._X, concreteColor._Y, concreteColor._Z });

			TriangularMeshDotNET tableMesh = Renderable(Prototype(database, "Table").getInstanceReferenceAt(0).getInstanceAsSceneObject()).getMesh();
			Assert.Equal(16, tableMesh.getNumberOfVertices());
			SimpleVec3DotNET legCorner = tableMesh.getVertexAt(14);
			Assert.Equal(4.0 * 0.3048, legCorner._X, 4);
			Assert.Equal(3.0 * 0.3048, legCorner._Y, 4);
			Assert.Equal(2.5 * 0.3048, legCorner._Z, 4);

			List<object> content = ModelContent(database, "Example");
			Assert.Equal(new[] { "Railing", "Railing", "Chair", "Chair" }, content.Skip(7).Select(c => c is SceneObjectDotNET o ? o.getName() : ((InstanceDotNET)c).getPrototype().getName()));
			Assert.Equal(new[] { 8, 8 }, new[] { (SceneObjectDotNET)content[7], ((InstanceDotNET)content[8]).getInstanceAsSceneObject() }.Select(o => Renderable(o).getMesh().getNumberOfVertices()));
			Assert.Equal(cutChair.UniqueId, Properties((SceneObjectDotNET)content[9])["UniqueId/uuid"]);
		}
	}
}
