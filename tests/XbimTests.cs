/*
 * Tests loading IFC files into a SceneHandlerDotNET through XbimInterface, and writing scenes back
 * out through XbimWriterInterface. Each check turns the scene into text and compares that text.
 * PropertiesOf formats property sets. Describe walks the group tree recursively, indenting each
 * level and putting a loaded model's contents under a "model" line, and then lists the storeys.
 * Objects cuts that text down to one line per object plus its colour lines, so a written and
 * re-read file can be compared with the scene it came from. Each test creates its own scene
 * handlers with NewSceneHandler and writes files into _folder, both taken from the
 * SceneHandlerTests base.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using daltaRio;
using ViewerXbimInterface;
using Xbim.Common.Exceptions;
using Xunit;

namespace Tests
{
    public class XbimTests : SceneHandlerTests
    {
        public XbimTests() : base("xbim-tests-")
        {
        }

        // Properties except the file's own labels and ids, which differ from file to file.
        private static string PropertiesOf(IPropertyHolderDotNET holder)
        {
            var text = new StringBuilder();
            for (int i = 0; i < holder.getNumberOfPropertySets(); i++)
            {
                PropertySetDotNET set = holder.getPropertySetAt(i);
                for (int j = 0; j < set.getNumberOfProperties(); j++)
                {
                    IPropertyDotNET property = set.getPropertyAt(j);
                    // The name and value are read by testing the concrete property type in turn,
                    // and anything that is not a string, int or float property is cast to the bool
                    // type. The value is boxed as object so all four kinds can be appended as text
                    // in the same way.
                    string name = property is PropertyStringDotNET ? ((PropertyStringDotNET)property).getName() : property is PropertyIntDotNET ? ((PropertyIntDotNET)property).getName()
                        : property is PropertyFloatDotNET ? ((PropertyFloatDotNET)property).getName() : ((PropertyBoolDotNET)property).getName();
                    object value = property is PropertyStringDotNET ? ((PropertyStringDotNET)property).getValue() : property is PropertyIntDotNET ? ((PropertyIntDotNET)property).getValue()
                        : property is PropertyFloatDotNET ? ((PropertyFloatDotNET)property).getValue() : (object)((PropertyBoolDotNET)property).getValue();
                    // Each kept property adds a leading space and set.name=value. For example, the
                    // string "Name" in "IfcElement Information" gives " IfcElement
                    // Information.Name=Wall A". A holder with no kept properties gives an empty
                    // string, so its line ends right after "group" or the position.
                    if (name != "EntityLabel" && name != "GlobalId" && name != "TypeObjectId")
                        text.Append(" " + set.getName() + "." + name + "=" + value);
                }
            }
            return text.ToString();
        }

        // Groups with their properties; instances with their prototype, position, properties and mesh per material.
        private static void Describe(GroupDotNET group, StringBuilder text, string indent)
        {
            // The group's own line comes first, then its children in child order, each indented
            // two more spaces than this group.
            text.AppendLine(indent + "group" + PropertiesOf(group));
            for (int i = 0; i < group.getNumberOfChildren(); i++)
            {
                if (group.isChildGroupAt(i))
                {
                    Describe(group.getChildAsGroupAt(i), text, indent + "  ");
                }
                else if (group.isChildInstanceAt(i))
                {
                    InstanceDotNET instance = group.getChildAsInstanceAt(i);
                    // An instance group stands for a whole loaded file. It is written as a "model"
                    // line with only the file name, and its contents go four spaces deeper.
                    if (instance.isInstanceGroup())
                    {
                        text.AppendLine(indent + "  model " + Path.GetFileName(instance.getName()));
                        Describe(instance.getInstanceAsGroup(), text, indent + "    ");
                        // An instance group is described by its own contents alone, so it skips
                        // the position, prototype and material lines that follow.
                        continue;
                    }
                    SceneObjectDotNET sceneObject = instance.getInstanceAsSceneObject();
                    SimpleVec3DotNET p = sceneObject.getPosition();
                    // The prototype name shows when instances share geometry. For example, "Column
                    // 2 of Column 1" means the second column reuses the first column's prototype.
                    text.AppendLine(indent + "  " + instance.getName() + " of " + instance.getPrototype().getName() + " at " + p._X + "," + p._Y + "," + p._Z + PropertiesOf(instance));
                    GeomObjectDotNET geom = sceneObject.getGeomObject();
                    // There is one colour line per renderable. The mesh counts are given per
                    // material, not summed for the object.
                    for (int r = 0; r < geom.getNumberOfRenderables(); r++)
                    {
                        RenderableDotNET renderable = geom.getRenderableAt(r);
                        SimpleVec3DotNET c = renderable.getMaterialColor();
                        text.AppendLine(indent + "    colour " + c._X + "," + c._Y + "," + c._Z + (renderable.isMaterialTransparent() ? " transparent" : "") + ": "
                            + renderable.getMesh().getNumberOfVertices() + " vertices, " + renderable.getMesh().getNumberOfIndices() + " indices");
                    }
                }
            }
        }

        private static string Describe(SceneHandlerDotNET sh)
        {
            var text = new StringBuilder();
            DatabaseDotNET db = sh.getDatabase();
            Describe(db.getOrCreateRootGroup(), text, "");
            // Storeys come after the whole tree, grouped by IFC file in the database's order, so
            // an appended file's storeys follow those of the first file.
            for (int i = 0; i < db.getNumberOfIfcFileStoreyInfo(); i++)
            {
                IfcFileStoreyInfoDotNET storeys = db.getIfcFileStoreyAt(i);
                for (int j = 0; j < storeys.getNumStoreys(); j++)
                {
                    text.AppendLine("storey " + Path.GetFileName(storeys.getFileName()) + " " + storeys.getStoreyNameAt(j));
                }
            }
            return text.ToString();
        }

        private static InstanceDotNET FindInstance(GroupDotNET group, string name)
        {
            for (int i = 0; i < group.getNumberOfChildren(); i++)
            {
                // The search is depth-first in child order and returns the first match, so with
                // duplicate names the earliest instance in the tree wins.
                InstanceDotNET found = null;
                if (group.isChildGroupAt(i))
                {
                    found = FindInstance(group.getChildAsGroupAt(i), name);
                }
                else if (group.isChildInstanceAt(i))
                {
                    InstanceDotNET instance = group.getChildAsInstanceAt(i);
                    // An instance whose own name matches is returned before its contents are
                    // searched. Only instance groups are descended into.
                    found = instance.getName() == name ? instance : instance.isInstanceGroup() ? FindInstance(instance.getInstanceAsGroup(), name) : null;
                }
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        // Both schemas (the IFC4 file in millimetres, the IFC2X3 file in metres) give the same scene: elements of
        // each kind (a desk beside the building elements) with their general info, own property sets, their type's
        // (column and wall types), quantities (in the file's units) and system, the assembly as a group of its parts,
        // the mapped column as one prototype twice, materials and meshes, storeys.
        [Theory]
        [InlineData("model_ifc4.ifc", "4000")]
        [InlineData("model_ifc2x3.ifc", "4")]
        public void LoadIfcPutsTheModelIntoTheScene(string file, string wallLength)
        {
            SceneHandlerDotNET sh = NewSceneHandler();
            new XbimInterface(sh).loadIFC(GuiTests.DataFile(file), new IfcImportOptions());

            // Every object line repeats this general-info prefix for its Name, Element type and
            // Location entries.
            string info = " IfcElement Information.";
            string expected =
                "group\n" +
                "  model " + file + "\n" +
                "    group\n" +
                "      group\n" +
                "        group\n" +
                "          Wall A of Wall A at 0,0,0" + info + "Name=Wall A" + info + "Element type=IfcWall" + info + "Location=Ground Floor"
                    + " Pset_WallCommon.IsExternal=True Pset_WallCommon.Reference=W-01 Pset_WallCommon.ThermalTransmittance=0.24 Pset_WallCommon.FireResistance=90"
                    + " Quantities (IfcElementQuantity).Length=" + wallLength + " Quantities (IfcElementQuantity).NetSideArea=12 Quantities (IfcElementQuantity).NetVolume=2.4"
                    + " Quantities (IfcElementQuantity).GrossWeight=5760 Pset_ManufacturerTypeInformation.Manufacturer=Brickworks\n" +
                "            colour 0.8,0.1,0.1: 24 vertices, 36 indices\n" +
                "          Slab of Slab at 0,0,-0.2" + info + "Name=Slab" + info + "Element type=IfcSlab" + info + "Location=Ground Floor Pset_SlabCommon.IsExternal=False\n" +
                "            colour 0.6,0.6,0.6: 24 vertices, 36 indices\n" +
                "          group BIMXplorer INTERNAL.IsAggregationGroup=True BIMXplorer INTERNAL.Name=Frame BIMXplorer INTERNAL.Category=IfcElementAssembly"
                    + info + "Name=Frame" + info + "Element type=IfcElementAssembly" + info + "Location=Ground Floor\n" +
                "            Post of Post at 0,1,0" + info + "Name=Post" + info + "Element type=IfcMember" + info + "Location=Ground Floor BIMXplorer INTERNAL.Sub-level=1\n" +
                "              colour 0.6,0.6,0.6: 24 vertices, 36 indices\n" +
                "            Panel of Panel at 0.2,1,0.5" + info + "Name=Panel" + info + "Element type=IfcPlate" + info + "Location=Ground Floor BIMXplorer INTERNAL.Sub-level=1\n" +
                "              colour 0.5,0.8,0.9 transparent: 24 vertices, 36 indices\n" +
                "          Column 1 of Column 1 at 1,2,3" + info + "Name=Column 1" + info + "Element type=IfcColumn" + info + "Location=First Floor Pset_ColumnCommon.Reference=C300\n" +
                "            colour 0.1,0.2,0.9: 24 vertices, 36 indices\n" +
                "          Column 2 of Column 1 at 3,2,3" + info + "Name=Column 2" + info + "Element type=IfcColumn" + info + "Location=First Floor Pset_ColumnCommon.Reference=C300\n" +
                "            colour 0.1,0.2,0.9: 24 vertices, 36 indices\n" +
                "          Radiator of Radiator at 0.5,0.1,3.2" + info + "Name=Radiator" + info + "Element type=IfcBuildingElementProxy" + info + "Location=First Floor"
                    + " System Info.System Name=Heating System Info.System Description=Hot water heating\n" +
                "            colour 0.75,0.75,0.75: 24 vertices, 36 indices\n" +
                "          Desk of Desk at 2,0.5,3" + info + "Name=Desk" + info + "Element type=IfcFurnishingElement" + info + "Location=First Floor\n" +
                "            colour 0.75,0.75,0.75: 24 vertices, 36 indices\n" +
                "storey " + file + " Ground Floor\n" +
                "storey " + file + " First Floor\n";
            // The expected text is written with \n. Describe uses AppendLine, which ends lines
            // with Environment.NewLine, so the expected text is converted before the two are
            // compared.
            Assert.Equal(expected.Replace("\n", Environment.NewLine), Describe(sh));
        }

        // Import options: spaces come in with the see-through room material; without property sets only the general
        // info arrives; a file appended as a link joins the scene, a plain load replaces it.
        [Fact]
        public void ImportOptionsChangeWhatArrives()
        {
            SceneHandlerDotNET sh = NewSceneHandler();
            // Spaces are switched on and property-set extraction is switched off in one load, so
            // both effects show in the same description.
            new XbimInterface(sh).loadIFC(GuiTests.DataFile("model_ifc4.ifc"), new IfcImportOptions { importIfcSpace = true, extractPropertySets = false });
            string scene = Describe(sh);
            Assert.Contains("Room 1 of Room 1 at 0,0,3 IfcElement Information.Name=Room 1 IfcElement Information.Element type=IfcSpace IfcElement Information.Location=First Floor"
                + Environment.NewLine + "            colour 0.3,0.3,0.35 transparent: 24 vertices, 36 indices", scene);
            // This object line ends with a newline right after Location, which proves nothing from
            // Pset_, Quantities or System Info is attached to it.
            Assert.Contains("Wall A of Wall A at 0,0,0 IfcElement Information.Name=Wall A IfcElement Information.Element type=IfcWall IfcElement Information.Location=Ground Floor" + Environment.NewLine, scene);
            Assert.DoesNotContain("Pset_", scene);
            Assert.DoesNotContain("Quantities", scene);
            Assert.DoesNotContain("System Info", scene);

            // Appending as a link keeps the first model in place. Both files then appear as
            // top-level "model" entries, two spaces deep.
            new XbimInterface(sh).loadIFC(GuiTests.DataFile("model_ifc2x3.ifc"), new IfcImportOptions { appendFile = true, createLink = true });
            scene = Describe(sh);
            Assert.Contains("  model model_ifc4.ifc", scene);
            Assert.Contains("  model model_ifc2x3.ifc", scene);
            // The storey lines follow load order: the IFC4 file's last storey is followed directly
            // by the IFC2X3 file's first storey.
            Assert.Contains("storey model_ifc4.ifc First Floor" + Environment.NewLine + "storey model_ifc2x3.ifc Ground Floor", scene);

            // A load with default options replaces the scene. Neither the first file nor its room
            // may remain.
            new XbimInterface(sh).loadIFC(GuiTests.DataFile("model_ifc2x3.ifc"), new IfcImportOptions());
            scene = Describe(sh);
            Assert.DoesNotContain("model_ifc4.ifc", scene);
            Assert.DoesNotContain("Room 1", scene);
        }

        // A file that is not IFC is reported (the exception names it) and the scene stays as it was.
        [Fact]
        public void FileThatIsNotIfcIsReportedAndLeavesTheScene()
        {
            SceneHandlerDotNET sh = NewSceneHandler();
            new XbimInterface(sh).loadIFC(GuiTests.DataFile("model_ifc4.ifc"), new IfcImportOptions());
            string before = Describe(sh);
            string notIfc = Path.Combine(_folder, "notes.ifc");
            // The file has the .ifc extension but plain text content, so only its content can
            // cause the failure.
            File.WriteAllText(notIfc, "These are notes, not a model.");

            // Assert.Throws requires exactly XbimException, not a derived type. The message must
            // contain the full path of the file.
            var error = Assert.Throws<XbimException>(() => new XbimInterface(sh).loadIFC(notIfc, new IfcImportOptions()));
            Assert.Contains(notIfc, error.Message);
            Assert.Equal(before, Describe(sh));
        }

        // The objects of a scene, one line each: name, prototype, position and mesh per material (the properties
        // and categories of a written file are the writer's own: every object is a building element proxy).
        private static List<string> Objects(string scene)
        {
            var objects = new List<string>();
            // Splitting on Environment.NewLine matches what AppendLine wrote. Trimming removes the
            // indentation, so nesting depth does not affect the comparison.
            foreach (string line in scene.Split(new[] { Environment.NewLine }, StringSplitOptions.None).Select(l => l.Trim()))
            {
                // Only object lines contain " of "; group and storey lines do not. Everything from
                // " IfcElement" on is cut off, which drops the properties and keeps the name,
                // prototype and position.
                if (line.Contains(" of "))
                    objects.Add(line.Contains(" IfcElement") ? line.Substring(0, line.IndexOf(" IfcElement")) : line);
                else if (line.StartsWith("colour"))
                    objects[objects.Count - 1] += " " + line;
            }
            return objects;
        }

        // The selected, the visible and all objects of a scene loaded from tests/data are written to IFC; the
        // file read back gives the same objects (the mapped columns still share one prototype) with the same
        // vertex counts and colours.
        [Theory]
        [InlineData(IfcExportMode.Selected, "Wall A,Column 1")]
        [InlineData(IfcExportMode.Visible, "Wall A,Post,Panel,Column 1,Column 2,Radiator,Desk")]
        [InlineData(IfcExportMode.Everything, "Wall A,Slab,Post,Panel,Column 1,Column 2,Radiator,Desk")]
        public void SavedObjectsReadBackTheSame(IfcExportMode mode, string exported)
        {
            SceneHandlerDotNET sh = NewSceneHandler();
            new XbimInterface(sh).loadIFC(GuiTests.DataFile("model_ifc4.ifc"), new IfcImportOptions());
            GroupDotNET root = sh.getDatabase().getOrCreateRootGroup();
            // The Slab is hidden and Wall A and Column 1 are selected. So Selected gives two
            // objects, Visible gives every object except the Slab, and Everything gives all eight.
            FindInstance(root, "Slab").setAsVisible(false);
            FindInstance(root, "Wall A").setAsSelected(true);
            FindInstance(root, "Column 1").setAsSelected(true);
            string file = Path.Combine(_folder, "export.ifc");

            new XbimWriterInterface(sh).saveSelectionAsIFC(file, new IfcExportOptions { exportMode = mode });

            SceneHandlerDotNET back = NewSceneHandler();
            new XbimInterface(back).loadIFC(file, new IfcImportOptions());
            string[] names = exported.Split(',');
            // The expected list is taken from the source scene, keeping the scene's order and
            // matching on the name before " of ".
            List<string> expected = Objects(Describe(sh)).Where(o => names.Contains(o.Substring(0, o.IndexOf(" of ")))).ToList();
            // This check makes a name missing from the source scene fail the test, rather than
            // quietly shrinking both lists.
            Assert.Equal(names.Length, expected.Count);
            // The comparison is ordered and includes prototype names. The read-back columns must
            // therefore still show "Column 2 of Column 1", and every position and colour line must
            // match.
            Assert.Equal(expected, Objects(Describe(back)));
        }

        // A file added to the scene (File > Add, batch mode) keeps its own colours beside the first
        // file's, and everything written to IFC reads back with each object's own vertex counts and colours, each
        // file's prototypes written apart (the two files number their prototypes alike).
        [Fact]
        public void AddedFileKeepsItsOwnColoursAndSavesWithThem()
        {
            SceneHandlerDotNET sh = NewSceneHandler();
            new XbimInterface(sh).loadIFC(GuiTests.DataFile("model_ifc4.ifc"), new IfcImportOptions());
            List<string> first = Objects(Describe(sh));
            new XbimInterface(sh).loadIFC(GuiTests.DataFile("model_ifc2x3.ifc"), new IfcImportOptions { appendFile = true });
            // The IFC2X3 file describes the same objects as the IFC4 file, so after appending, the
            // object list is the first file's list twice over, in load order.
            Assert.Equal(first.Concat(first), Objects(Describe(sh)));
            string file = Path.Combine(_folder, "export.ifc");

            new XbimWriterInterface(sh).saveSelectionAsIFC(file, new IfcExportOptions { exportMode = IfcExportMode.Everything });

            SceneHandlerDotNET back = NewSceneHandler();
            new XbimInterface(back).loadIFC(file, new IfcImportOptions());
            Assert.Equal(first.Concat(first), Objects(Describe(back)));
            // Only object prototypes are counted, not the prototypes of the loaded models. If the
            // writer had merged the two files' prototypes, the re-read database would have a
            // different count from the scene that was written.
            Func<DatabaseDotNET, int> objectPrototypes = db => Enumerable.Range(0, db.getNumberOfPrototypes()).Count(i => !db.getPrototypeAt(i).isModelPrototype());
            Assert.Equal(objectPrototypes(sh.getDatabase()), objectPrototypes(back.getDatabase()));
        }
    }
}
