/*
 * Drives a scene handler with the call sequences an import makes, then turns its database into
 * indented text so that whole scenes can be compared as strings. ImportSmallModel builds one fixed
 * scene. PropertiesOf, the two Describe overloads and DescribeColorCoding render the database or
 * the colour-coding manager as text, so a test can compare a scene after import, after a save and
 * reload, after linking another file, or in a second scene handler. Persistence is checked by
 * letting one handler write files under _folder and a fresh handler from NewSceneHandler read
 * them. RecordingForm takes the main form's place and collects the engine events that renderScene
 * passes on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using daltaRio;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Every test takes its scene handlers from NewSceneHandler and writes its files under _folder,
    /// both inherited from SceneHandlerTests.
    /// </summary>
    public class EngineTests : SceneHandlerTests
    {
        public EngineTests() : base("engine-tests-")
        {
        }

        // The calls an IFC import makes (XbimInterface.loadIFC): model import, site and building groups, a storey,
        // materials, a type property holder, a wall prototype with a two-part mesh and two instances.
        private static void ImportSmallModel(SceneHandlerDotNET sh, float blue = 0f)
        {
            sh.beginModelImport("IFC", false);
            sh.pushGroup("IfcSite");
            sh.pushGroup("IfcBuilding");
            // Both storeys are recorded under the file name later given to endModelImport, so
            // Describe prints "storey model.ifc Level 1" and "storey model.ifc Level 2".
            sh.addStoreyInfo("Level 1", 0f);
            sh.addStoreyInfo("Level 2", 3f);
            // Material 1 takes its blue channel from the argument. Describe prints only the
            // colour's _Z, so this value is what tells the two files apart in the link test: 0
            // here and 0.5 for the other file.
            sh.beginMaterial(1);
            sh.setDiffuseColor(1f, 0f, blue);
            sh.endMaterial();
            sh.beginMaterial(2);
            // Alpha 0.5 with the transparent flag reads back as "material 2 1 True", meaning blue
            // 1 and transparent.
            sh.setDiffuseColor(0f, 0f, 1f, 0.5f);
            sh.setTransparent(true);
            sh.endMaterial();
            // The holder is registered as ("model.ifc", 7) and carries the type-level Reference.
            // Each instance later copies it in with transferPropsFromPropertyHolder, so it prints
            // after the instance's own sets.
            sh.beginPropertyHolder("7");
            sh.setStringProperty("Pset_WallType", "Reference", "W-1", false, true);
            sh.endPropertyHolder("model.ifc", 7);

            sh.pushGroup("IfcWall");
            // The prototype key does not exist before endSceneObjectAsPrototype; the first test
            // checks that it does afterwards.
            Assert.False(sh.hasPrototypeById("model.ifc", 42));
            sh.beginSceneObject(0, "Wall", "IfcWall");
            sh.beginTriangleMesh();
            // Indices are per material and must count on from the vertices already in that
            // material. In the first pass start=0, giving indices 0,1,2 with vertex X 0,1,0. In
            // the second pass start=3, giving indices 3,4,5 with X 1,2,1. Together that is the
            // expected line "0 1 0 1 2 1 i0 i1 i2 i3 i4 i5".
            foreach (float offset in new[] { 0f, 1f })
            {
                // Each shape's indices start at the vertex count so far, as extractFromShapeGeom does.
                int start = sh.getVertexArraySizeForMaterialId(1);
                sh.addVertex(1, offset, 0f, 0f);
                sh.addVertex(1, offset + 1f, 0f, 0f);
                sh.addVertex(1, offset, 0f, 1f);
                sh.addIndex(1, start);
                sh.addIndex(1, start + 1);
                sh.addIndex(1, start + 2);
            }
            // Material 2 has no vertices yet, so its indices start again at 0, and its renderable
            // reads back as "0 1 0 i0 i1 i2".
            sh.addVertex(2, 0f, 1f, 0f);
            sh.addVertex(2, 1f, 1f, 0f);
            sh.addVertex(2, 0f, 1f, 1f);
            sh.addIndex(2, 0);
            sh.addIndex(2, 1);
            sh.addIndex(2, 2);
            sh.endTriangleMesh(false);
            // Only the prototype holds the mesh; the two instances below share it, so the Wall
            // prototype reports two instance references.
            sh.endSceneObjectAsPrototype("model.ifc", 42);
            foreach (string name in new[] { "Wall A", "Wall B" })
            {
                sh.beginInstance(0, "model.ifc", 42, name, "IfcWall");
                // The two matrices differ in a single entry, which Describe does not print, so
                // both instances read back with identical text.
                sh.setInstanceMatrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, name == "Wall A" ? 0f : 5f, 0, 0, 1);
                sh.setStringProperty("Pset_WallCommon", "GlobalId", "guid-" + name, false);
                sh.setIntProperty("Pset_WallCommon", "Layers", 2, false);
                sh.setFloatProperty("Pset_WallCommon", "Width", 0.25f, false);
                // PropertiesOf writes only string, int and float properties, so IsExternal is
                // missing from the expected scene text; the last test still sees it as a boolean
                // in the colour-coding data.
                sh.setBoolProperty("Pset_WallCommon", "IsExternal", true);
                sh.transferPropsFromPropertyHolder("model.ifc", 7, false);
                sh.endInstance();
            }
            // Set after the instances with the last argument true, this property lands on the
            // IfcWall group, which is the group line carrying Name=Walls in the expected text.
            sh.setStringProperty("BIMXplorer INTERNAL", "Name", "Walls", true);
            // There is one pop per push (IfcWall, IfcBuilding, IfcSite). Under the model instance
            // Describe then shows four nested groups: the outer one plus the three pushed.
            sh.popGroup();
            sh.popGroup();
            sh.popGroup();
            // This wraps the import as the model prototype "model.ifc" with one instance under the
            // root group; Describe lists it after the Wall prototype.
            sh.endModelImport("model.ifc", "IFC", "project-guid", "2026-01-01", false);
        }

        /// <summary>
        /// Flattens a holder's property sets, in stored order, into "Set.Name=value;" pairs. Only
        /// string, int and float properties are written and any other type is skipped. A holder
        /// without sets gives an empty string, which is why most group lines end in a bare space.
        /// </summary>
        private static string PropertiesOf(IPropertyHolderDotNET holder)
        {
            var text = new StringBuilder();
            for (int i = 0; i < holder.getNumberOfPropertySets(); i++)
            {
                PropertySetDotNET set = holder.getPropertySetAt(i);
                for (int j = 0; j < set.getNumberOfProperties(); j++)
                {
                    IPropertyDotNET property = set.getPropertyAt(j);
                    if (property is PropertyStringDotNET)
                        text.Append(set.getName() + "." + ((PropertyStringDotNET)property).getName() + "=" + ((PropertyStringDotNET)property).getValue() + ";");
                    else if (property is PropertyIntDotNET)
                        text.Append(set.getName() + "." + ((PropertyIntDotNET)property).getName() + "=" + ((PropertyIntDotNET)property).getValue() + ";");
                    else if (property is PropertyFloatDotNET)
                        text.Append(set.getName() + "." + ((PropertyFloatDotNET)property).getName() + "=" + ((PropertyFloatDotNET)property).getValue() + ";");
                }
            }
            return text.ToString();
        }

        // The scene as the IFC export (XbimWriterInterface) walks it: groups, instances through their
        // prototypes, scene objects with their meshes per material, and the properties on each.
        private static void Describe(GroupDotNET group, StringBuilder text, string indent)
        {
            // A hidden group gets "hidden " before its properties, so visibility changes show up
            // when scenes are compared.
            text.AppendLine(indent + "group " + (group.isVisible() ? "" : "hidden ") + PropertiesOf(group));
            for (int i = 0; i < group.getNumberOfChildren(); i++)
            {
                if (group.isChildGroupAt(i))
                {
                    // Each nesting level adds two spaces, and an instance's own content goes two
                    // further in.
                    Describe(group.getChildAsGroupAt(i), text, indent + "  ");
                }
                else if (group.isChildInstanceAt(i))
                {
                    InstanceDotNET instance = group.getChildAsInstanceAt(i);
                    text.AppendLine(indent + "  instance " + instance.getName() + " of " + instance.getPrototype().getName() + "/" + instance.getPrototype().getUniqueId()
                        + (instance.isVisible() ? " " : " hidden ") + PropertiesOf(instance));
                    // An instance points either at a group, which is described recursively, or at
                    // a scene object, whose renderables are listed; any other kind prints only the
                    // instance line.
                    if (instance.isInstanceGroup())
                    {
                        Describe(instance.getInstanceAsGroup(), text, indent + "    ");
                    }
                    else if (instance.isInstanceSceneObject())
                    {
                        SceneObjectDotNET sceneObject = instance.getInstanceAsSceneObject();
                        GeomObjectDotNET geom = sceneObject.getGeomObject();
                        for (int r = 0; r < geom.getNumberOfRenderables(); r++)
                        {
                            RenderableDotNET renderable = geom.getRenderableAt(r);
                            TriangularMeshDotNET mesh = renderable.getMesh();
                            // For each renderable this prints the material id, the colour's blue
                            // component and the transparency flag, then only the X of each vertex
                            // and every index. Vertices that differ only in Y or Z print the same,
                            // so this text checks counts, order and index offsets rather than full
                            // positions.
                            text.Append(indent + "    material " + renderable.getMaterialId() + " " + renderable.getMaterialColor()._Z + " " + renderable.isMaterialTransparent() + ":");
                            for (int v = 0; v < mesh.getNumberOfVertices(); v++)
                            {
                                text.Append(" " + mesh.getVertexAt(v)._X);
                            }
                            for (int n = 0; n < mesh.getNumberOfIndices(); n++)
                            {
                                text.Append(" i" + mesh.getIndexAt(n));
                            }
                            text.AppendLine();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The tree under the root group comes first, then the prototypes in database order, then
        /// the storeys of each imported file. After ImportSmallModel the Wall prototype is at index
        /// 0, which the tests rely on when they fetch Wall A and Wall B with getPrototypeAt(0).
        /// </summary>
        private static string Describe(SceneHandlerDotNET sh)
        {
            var text = new StringBuilder();
            DatabaseDotNET db = sh.getDatabase();
            Describe(db.getOrCreateRootGroup(), text, "");
            for (int i = 0; i < db.getNumberOfPrototypes(); i++)
            {
                PrototypeDotNET prototype = db.getPrototypeAt(i);
                text.AppendLine("prototype " + prototype.getName() + " model=" + prototype.isModelPrototype() + " instances=" + prototype.getNumberOfInstanceReferences());
            }
            for (int i = 0; i < db.getNumberOfIfcFileStoreyInfo(); i++)
            {
                IfcFileStoreyInfoDotNET storeys = db.getIfcFileStoreyAt(i);
                for (int j = 0; j < storeys.getNumStoreys(); j++)
                {
                    text.AppendLine("storey " + storeys.getFileName() + " " + storeys.getStoreyNameAt(j));
                }
            }
            return text.ToString();
        }

        // An imported model reads back through the database: the model instance, its groups, the
        // prototype shared by two instances, the mesh with its running index offsets, materials and properties.
        [Fact]
        public void ImportedModelReadsBackThroughTheDatabase()
        {
            SceneHandlerDotNET sh = NewSceneHandler();
            ImportSmallModel(sh);

            string expected =
                "group \n" +
                "  instance model.ifc of model.ifc/13 \n" +
                "    group \n" +
                "      group \n" +
                "        group \n" +
                "          group BIMXplorer INTERNAL.Name=Walls;\n" +
                "            instance Wall A of Wall/10 Pset_WallCommon.GlobalId=guid-Wall A;Pset_WallCommon.Layers=2;Pset_WallCommon.Width=0.25;Pset_WallType.Reference=W-1;\n" +
                "              material 1 0 False: 0 1 0 1 2 1 i0 i1 i2 i3 i4 i5\n" +
                "              material 2 1 True: 0 1 0 i0 i1 i2\n" +
                "            instance Wall B of Wall/10 Pset_WallCommon.GlobalId=guid-Wall B;Pset_WallCommon.Layers=2;Pset_WallCommon.Width=0.25;Pset_WallType.Reference=W-1;\n" +
                "              material 1 0 False: 0 1 0 1 2 1 i0 i1 i2 i3 i4 i5\n" +
                "              material 2 1 True: 0 1 0 i0 i1 i2\n" +
                "prototype Wall model=False instances=2\n" +
                "prototype model.ifc model=True instances=1\n" +
                "storey model.ifc Level 1\n" +
                "storey model.ifc Level 2\n";
            // The expected text is written with \n and converted, because AppendLine ends lines
            // with Environment.NewLine.
            Assert.Equal(expected.Replace("\n", Environment.NewLine), Describe(sh));
            // hasPrototypeById is keyed by the file name and the id passed at import, not by the
            // unique id printed in the scene text.
            Assert.True(sh.hasPrototypeById("model.ifc", 42));
            Assert.True(sh.hasMaterialById(2));
        }

        // A scene saved to .bmx and opened by a new scene handler is the same scene, and the
        // opened file becomes the current file with no changes.
        [Fact]
        public void SavedSceneOpensTheSameInANewSceneHandler()
        {
            SceneHandlerDotNET sh = NewSceneHandler();
            ImportSmallModel(sh);
            // Reference 1 of prototype 0 is Wall B. Hiding it before saving makes the comparison
            // also cover visibility, which prints as "hidden".
            InstanceDotNET wallB = sh.getDatabase().getPrototypeAt(0).getInstanceReferenceAt(1);
            wallB.setAsVisible(false);
            string file = Path.Combine(_folder, "scene.bmx");
            sh.saveBinaryFile(file, false);

            SceneHandlerDotNET opened = NewSceneHandler();
            opened.loadBinaryFile(file);

            // One comparison of the two texts covers groups, properties, meshes, materials,
            // prototypes and storeys.
            Assert.Equal(Describe(sh), Describe(opened));
            FileIOInfoManagerDotNET fileIO = opened.getFileIOInfoManager();
            // The .bmx path just opened is reported as the current file.
            Assert.Equal(file, fileIO.getFileNameGrz());
            Assert.False(fileIO.hasAnyChanges());

            // Adding another file as a link (File > Add) adds a link prototype with one instance beside the model;
            // its materials, whose ids clash with the scene's, keep their own colours under new ids.
            SceneHandlerDotNET other = NewSceneHandler();
            // The other file's material 1 gets blue 0.5 so that it can be told apart from the
            // scene's material after linking.
            ImportSmallModel(other, 0.5f);
            string otherFile = Path.Combine(_folder, "other.bmx");
            other.saveBinaryFile(otherFile, false);
            opened.loadBinaryFile_New(otherFile, true, true, false);
            DatabaseDotNET db = opened.getDatabase();
            // The link prototype is expected last, named after the file without its extension.
            PrototypeDotNET link = db.getPrototypeAt(db.getNumberOfPrototypes() - 1);
            Assert.True(link.isLinkPrototype());
            Assert.Equal("other", link.getName());
            // The root group then holds two children: the model instance and the link's instance.
            Assert.Equal(2, db.getOrCreateRootGroup().getNumberOfChildren());
            string scene = Describe(opened);
            // Counts how often each material line occurs, since splitting on a label gives one
            // more part than it has occurrences. Each label appears twice, once per wall instance.
            // The linked file's materials 1 and 2 read back as ids 3 and 4, the first still with
            // blue 0.5.
            Assert.Equal(new[] { 2, 2, 2, 2 }, new[] { "material 1 0 False", "material 2 1 True", "material 3 0.5 False", "material 4 1 True" }.Select(m => scene.Split(new[] { m }, StringSplitOptions.None).Length - 1));
            // Adding a file counts as a geometry change to the open scene.
            Assert.True(fileIO.hasGeometryChanges());
        }

        /// <summary>
        /// Takes the main form's place. Only onEngineEvent records anything, as "type/sender".
        /// </summary>
        private class RecordingForm : IViewerGUIMainFormDotNET
        {
            public readonly List<string> Events = new List<string>();
            public bool isFullScreen() { return false; }
            public bool isOculusDualFullScreen() { return false; }
            public void toggleFullScreen() { }
            public void toggleOculusDualFullScreen() { }
            public void setScreenResolutionStatusBarPanel(int width, int height) { }
            public void onEngineEvent(string eventTypeStr, int sender) { Events.Add(eventTypeStr + "/" + sender); }
        }

        // Hiding, unhiding and deleting change the scene and the file-change flags as done, and the
        // render step hands the engine's events to the form.
        [Fact]
        public void EditsFollowTheSceneAndTheChangeFlags()
        {
            SceneHandlerDotNET sh = NewSceneHandler();
            var form = new RecordingForm();
            sh.setViewerGUIMainForm(form);
            ImportSmallModel(sh);
            // Saving first leaves a current file with no changes, so the flags below come from the
            // edits alone.
            sh.saveBinaryFile(Path.Combine(_folder, "scene.bmx"), false);
            sh.renderScene();
            // Events from the import and the save are delivered by this render and then dropped,
            // so the later list holds only the edits' events.
            form.Events.Clear();
            FileIOInfoManagerDotNET fileIO = sh.getFileIOInfoManager();
            PrototypeDotNET wall = sh.getDatabase().getPrototypeAt(0);
            InstanceDotNET wallA = wall.getInstanceReferenceAt(0);
            InstanceDotNET wallB = wall.getInstanceReferenceAt(1);

            wallA.setAsSelected(true);
            // Hiding acts on the selected instance. It marks the file changed but not its
            // geometry, and the selection stays as it was.
            sh.hideSelectedObject();
            Assert.False(wallA.isVisible());
            Assert.True(wallB.isVisible());
            Assert.True(fileIO.hasAnyChanges());
            Assert.False(fileIO.hasGeometryChanges());
            Assert.Equal(1, sh.getSelectManager().getNumberOfSelections());
            Assert.Equal("INSTANCE", sh.getSelectManager().getSelectionAt(0).getSelectionType());
            Assert.True(sh.getSelectManager().getSelectionAt(0).getSelectionAsInstance().isSameAs(wallA));

            sh.unhideAllObjects();
            Assert.True(wallA.isVisible());

            // Deleting takes the instance out of its prototype's references and counts as a
            // geometry change.
            sh.deleteInstance(wallB);
            Assert.Equal(1, wall.getNumberOfInstanceReferences());
            Assert.True(wall.getInstanceReferenceAt(0).isSameAs(wallA));
            Assert.True(fileIO.hasGeometryChanges());

            sh.renderScene();
            // The events reach the form only at this render: one selection change, then three
            // scene changes matching hide, unhide and delete.
            Assert.Equal(new[] { "SELECTION_CHANGED/0", "SCENE_CHANGED/0", "SCENE_CHANGED/0", "SCENE_CHANGED/0" }, form.Events);

            // Saves back to the file last saved, after which no change is pending.
            Assert.True(sh.saveGrzFileChanges());
            Assert.False(fileIO.hasAnyChanges());
        }
        /// <summary>
        /// Data type and operator are printed as numbers with no separator, so "23" is data type 2
        /// with operator 3. The reference value is the string when the rule has one, else the
        /// float. The colour's three components are run together, then transparency and reflection,
        /// so "100 50False" means colour 1, 0, 0 with transparency 50 and no reflection.
        /// </summary>
        private static string DescribeColorCoding(SceneHandlerDotNET sh)
        {
            var text = new StringBuilder();
            ColorCodingManagerDotNET manager = sh.getDatabase().getOrCreateColorCodingManager();
            for (int i = 0; i < manager.getNumberOfColorCodingSets(); i++)
            {
                ColorCodingSetDotNET set = manager.getColorCodingSetAt(i);
                text.AppendLine(set.getName() + " enabled=" + set.isEnabled());
                for (int j = 0; j < set.getNumberOfColorCodingObjects(); j++)
                {
                    ColorCodingObjectDotNET rule = set.getColorCodingObjectAt(j);
                    SimpleVec3DotNET color = rule.getColor();
                    text.AppendLine("  " + rule.getElementType() + " " + rule.getPropSetName() + "." + rule.getPropName() + " " + rule.getDataTypeAsInt() + rule.getOperatorTypeAsInt()
                        + " " + (rule.hasReferenceValueAsString() ? rule.getReferenceValueString() : rule.getReferenceValueFloat().ToString())
                        + " " + color._X + color._Y + color._Z + " " + rule.getTransparencyLevel() + rule.getUseReflection());
                }
            }
            return text.ToString();
        }

        // Colour-coding sets and their rules, renamed, duplicated and moved in the manager, come back
        // the same from their files in the next scene handler.
        [Fact]
        public void ColorCodingSetsComeBackFromTheirFiles()
        {
            SceneHandlerDotNET sh = NewSceneHandler();
            ColorCodingManagerDotNET manager = sh.getDatabase().getOrCreateColorCodingManager();
            // A name containing a slash is refused as a file name.
            Assert.False(manager.isFileNameSuitable("a/b"));
            int pos = manager.createAndAddNewColorCodingSet("Walls");
            // With "Walls" in place, "walls" is refused too, so names clash regardless of case.
            Assert.False(manager.isFileNameSuitable("walls"));
            // A second set with the same name is refused with a negative position instead of an
            // index.
            Assert.True(manager.createAndAddNewColorCodingSet("Walls") < 0);

            ColorCodingSetDotNET set = manager.getColorCodingSetAt(pos);
            // createAndAddNewColorCodingObject returns the new rule's index, which is used here to
            // fetch it.
            ColorCodingObjectDotNET wide = set.getColorCodingObjectAt(set.createAndAddNewColorCodingObject());
            wide.setElementType("IfcWall");
            wide.setPropSetName("Pset_WallCommon");
            wide.setPropName("Width");
            wide.setDataTypeAsInt(2);
            wide.setOperatorTypeAsInt(3);
            wide.setReferenceValueFloat(0.2f);
            wide.setMaterial(1f, 0f, 0f, 50, false);
            ColorCodingObjectDotNET door = set.getColorCodingObjectAt(set.createAndAddNewColorCodingObject());
            door.setElementType("IfcDoor");
            door.setPropSetName("Pset_DoorCommon");
            door.setPropName("Reference");
            // Left at the default data type and operator, this rule prints "00" and shows its
            // string reference value.
            door.setReferenceValueString("D-1");
            door.setMaterial(0f, 1f, 0f, 0, true);
            // Moves the door rule from index 1 to 0, so it is listed first in both sets.
            set.moveUp(1);
            manager.saveColorCodingSetFileAt(pos);

            // After duplicating, renaming the original and moving it down, the copy is first and
            // the renamed set second, so the set disabled at index 1 is the renamed one.
            manager.duplicateColorCodingSetAt(pos, "Walls copy");
            manager.renameColorCodingSetAt(pos, "Walls and doors");
            manager.moveDown(pos);
            manager.enableColorCodingSetAt(1, false);
            // saveConfigFile writes the list state that the second check, made in a new handler,
            // reads back.
            manager.saveConfigFile();

            string expected =
                "Walls copy enabled=True\n" +
                "  IfcDoor Pset_DoorCommon.Reference 00 D-1 010 0True\n" +
                "  IfcWall Pset_WallCommon.Width 23 0.2 100 50False\n" +
                "Walls and doors enabled=False\n" +
                "  IfcDoor Pset_DoorCommon.Reference 00 D-1 010 0True\n" +
                "  IfcWall Pset_WallCommon.Width 23 0.2 100 50False\n";
            Assert.Equal(expected.Replace("\n", Environment.NewLine), DescribeColorCoding(sh));
            Assert.Equal(expected.Replace("\n", Environment.NewLine), DescribeColorCoding(NewSceneHandler()));
        }

        // A BCF snapshot adds a markup with an image of the view's size, the session exports as a
        // .bcfzip with its version file and the issue's three files, removal deletes it, and viewpoints come back from a saved file.
        [Fact]
        public void BcfIssuesAreAddedExportedAndRemoved()
        {
            SceneHandlerDotNET sh = NewSceneHandler();
            var form = new RecordingForm();
            sh.setViewerGUIMainForm(form);
            // The viewport size becomes the snapshot image size: width 64 now, and height 48 for
            // the viewpoint read back at the end.
            sh.setViewport(64, 48);
            BcfSessionDotNET session = sh.getBcfManager().getOrCreateCurrentSession();
            sh.takeBcfSnapshot(0);
            Assert.Equal(1, session.getNumberOfMarkups());
            Assert.Equal(64, session.getMarkupAt(0).getViewpoint().getImage().getWidth());

            string zip = Path.Combine(_folder, "issues.bcfzip");
            session.saveSessionAsBcfZip(zip);
            using (var archive = new ZipArchive(File.OpenRead(zip)))
            {
                // Entries are compared by name only, sorted, so the folder layout is checked
                // separately.
                Assert.Equal(new[] { "bcf.version", "markup.bcf", "snapshot.png", "viewpoint.bcfv" }, archive.Entries.Select(e => e.Name).OrderBy(n => n).ToArray());
                // The first path segment of bcf.version is its own name, while the three issue
                // files share their folder name. Two distinct values therefore mean a version file
                // at the top and one issue folder.
                Assert.Equal(2, archive.Entries.Select(e => e.FullName.Split('/')[0]).Distinct().Count());
            }

            session.removeAndDeleteMarkupAt(0);
            Assert.Equal(0, session.getNumberOfMarkups());
            sh.renderScene();
            // Both issue events are delivered together at this render, in the order the issue was
            // added and then removed.
            Assert.Equal(new[] { "ISSUE_ADDED/0", "ISSUE_REMOVED/0" }, form.Events);

            sh.takeVpSnapshot();
            string file = Path.Combine(_folder, "viewpoints.bmx");
            sh.saveBinaryFile(file, false);
            SceneHandlerDotNET other = NewSceneHandler();
            // Only the BCF and viewpoint data are read from the saved file into the other handler.
            other.loadBcfAndViewpointsFromBinaryFile(file, 0);
            Assert.Equal(1, other.getBcfManager().getNumberOfViewpoints());
            Assert.Equal(48, other.getBcfManager().getViewpointAt(0).getImage().getHeight());
        }

        // Settings written through the write calls are read back by the next scene handler.
        [Fact]
        public void WrittenSettingsAreReadBackByTheNextSceneHandler()
        {
            SceneHandlerDotNET sh = NewSceneHandler();
            sh.setUseShadows(false);
            sh.setShadowMapSize(1024);
            // Each write call persists one group of settings, and the new handler below reads them
            // without any explicit load.
            sh.writeShadowSettings();
            sh.setFloatVariableByName("CAM_FOV", 60f);
            sh.writeCameraSettingsFile();
            // The Unicode string, with characters outside ASCII, is checked only within this
            // handler.
            sh.setUnicodeString("\u65e5\u672c\u8a9e \u00e6\u00f8\u00e5");
            Assert.Equal("\u65e5\u672c\u8a9e \u00e6\u00f8\u00e5", sh.getUnicodeString());

            SceneHandlerDotNET next = NewSceneHandler();
            Assert.False(next.getUseShadows());
            Assert.Equal(1024, next.getShadowMapSize());
            Assert.Equal(60f, next.getFloatVariableByName("CAM_FOV"));
        }

        // What jobs rest on in the engine. Selection Info's grid reads the properties it shows as it repaints,
        // also after File > Open has replaced their scene and before the new scene's event; a short foreign file
        // is refused by Open, Add Viewpoints from File and "vicode fix normals"; that command fixes the chosen file
        // and leaves the open scene as it is; the rule editor gets its data types (1 boolean, 2 integer, 3 float, 4 text).
        [Fact]
        public void ReplacedScenesForeignFilesFixedFilesAndRuleTypes()
        {
            SceneHandlerDotNET sh = NewSceneHandler();
            ImportSmallModel(sh);
            ColorCodingManagerDotNET manager = sh.getDatabase().getOrCreateColorCodingManager();
            ColorCodingSetDotNET set = manager.getColorCodingSetAt(manager.createAndAddNewColorCodingSet("Walls"));
            // A new set exposes, per element type, the property sets and properties found in the
            // scene. Single fails unless exactly one IfcWall collection and one Pset_WallCommon
            // entry exist.
            PropSetDataObjectCollectionDotNET walls = Enumerable.Range(0, set.getNumberOfPropSetDataObjectCollections()).Select(set.getPropSetDataObjectCollectionAt).Single(c => c.getCollectionName() == "IfcWall");
            PropSetDataObjectDotNET common = Enumerable.Range(0, walls.getNumberOfPropSetDataObjects()).Select(walls.getPropSetDataObjectAt).Single(c => c.getPropSetName() == "Pset_WallCommon");
            // Properties come sorted by name rather than in the order they were set, each with its
            // data type: 4 text, 1 boolean, 2 integer, 3 float. This covers all four setters used
            // on the walls.
            Assert.Equal(new[] { "GlobalId 4", "IsExternal 1", "Layers 2", "Width 3" }, Enumerable.Range(0, common.getNumberOfPropDataObjects()).Select(common.getPropDataObjectAt).Select(p => p.getPropertyName() + " " + p.getDataType()));

            string file = Path.Combine(_folder, "scene.bmx");
            sh.saveBinaryFile(file, false);
            // The property objects are taken before loading, in the order the walls set them:
            // string, int, float, bool.
            PropertySetDotNET shown = Helpers.Object(sh, "Wall A").getPropertySetAt(0);
            List<IPropertyDotNET> properties = Enumerable.Range(0, shown.getNumberOfProperties()).Select(shown.getPropertyAt).ToList();
            sh.loadBinaryFile(file);
            // After the reload has replaced the scene, the objects taken from the old one still
            // answer, with empty or zero values.
            Assert.Equal(new object[] { "", 0, 0f, false }, new object[] { ((PropertyStringDotNET)properties[0]).getValue(), ((PropertyIntDotNET)properties[1]).getValue(),
                ((PropertyFloatDotNET)properties[2]).getValue(), ((PropertyBoolDotNET)properties[3]).getValue() });

            string foreign = Path.Combine(_folder, "short.grz");
            // A short text file that is not a saved scene; neither load call below may throw on
            // it.
            File.WriteAllText(foreign, "not a grz\n");
            sh.loadBinaryFile(foreign);
            sh.loadBcfAndViewpointsFromBinaryFile(foreign, 0);
            Assert.False(sh.runCommand("vicode fix normals", foreign));
            // The refused command leaves the file byte for byte as it was.
            Assert.Equal("not a grz\n", File.ReadAllText(foreign));

            string other = Path.Combine(_folder, "other.grz");
            File.Copy(file, other);
            // Hiding Wall A gives the open scene a pending change, which the command must leave in
            // place.
            Helpers.Object(sh, "Wall A").setAsVisible(false);
            Assert.True(sh.runCommand("vicode fix normals", other));
            Assert.Equal(file, sh.getFileIOInfoManager().getFileNameGrz());
            Assert.True(sh.getFileIOInfoManager().hasAnyChanges());
            SceneHandlerDotNET fixedFile = NewSceneHandler();
            fixedFile.loadBinaryFile(other);
            // The open scene's Wall A renderable still has no normals, while the fixed file's has
            // six, one per vertex of material 1.
            Assert.Equal(new[] { 0, 6 }, new[] { sh, fixedFile }.Select(s => Helpers.Object(s, "Wall A").getInstanceAsSceneObject().getGeomObject().getRenderableAt(0).getMesh().getNumberOfNormals()));
        }
    }
}
