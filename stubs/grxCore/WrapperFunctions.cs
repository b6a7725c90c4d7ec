// Stand-in for the native engine grxCore: engine functions with plain names for wrapper members that had no native call.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace grxCore
{
    internal static unsafe partial class Module1
    {
        private static T Find<T>(void* p) where T : NativeObject { return NativeObject.Find<T>(p); }

        // Scene handler.
        public static sbyte* getNextEngineEvent(SceneHandler* p)
        {
            Engine engine = E(p);
            lock (engine.Events)
            {
                return engine.Events.Count == 0 ? null : engine.AnsiText("event", engine.Events.Dequeue());
            }
        }
        public static void setupForBatchMode(SceneHandler* p) { }
        public static sbyte* getRendererName(SceneHandler* p) { return E(p).AnsiText("renderer", "grxCore stand-in (no GPU renderer)"); }
        public static sbyte* getInMemoryLog(SceneHandler* p) { return E(p).AnsiText("log", string.Join("\n", E(p).ConsoleLog)); }
        public static void setUnicodeString(SceneHandler* p, char* text) { Set(p, "state.unicodeString", new string(text)); }
        public static char* getUnicodeString(SceneHandler* p) { return E(p).UnicodeText("state.unicodeString", Get(p, "state.unicodeString", "")); }
        public static void loadBcfAndViewpointsFromBinaryFile(SceneHandler* p, sbyte* fileName, int mode) { E(p).LoadBcfAndViewpoints(S(fileName)); }
        public static bool runCommand(SceneHandler* p, sbyte* command, sbyte* argument, int mode) { return E(p).RunCommand(S(command), S(argument)); }
        public static void setCreateMarkupMode(SceneHandler* p, bool on) { Set(p, "state.createMarkupMode", on); }
        public static void setCreateMarkupSettings(SceneHandler* p, float penRadius, bool planeMarkup, bool intersectionMarkup, float r, float g, float b)
        {
            Set(p, "state.markupPenRadius", penRadius); Set(p, "state.markupOnPlane", planeMarkup); Set(p, "state.markupOnIntersection", intersectionMarkup); Set(p, "state.markupColor", M(r, g, b));
        }
        public static void sendCreateMarkupCommand(SceneHandler* p, int command)
        {
            int markups = Get(p, "state.markupCount", 0);
            Set(p, "state.markupCount", command == 0 ? markups + 1 : Math.Max(markups - 1, 0));
        }
        public static void setCreatePrefabMode(SceneHandler* p, bool on, int pivotSelectionMode, int pivotOrientationMode, float azimuth, float elevation)
        {
            Set(p, "state.createPrefabMode", on);
        }
        public static PrefabManager* getPrefabManager(SceneHandler* p) { return (PrefabManager*)E(p).Prefabs.Address; }
        public static float* getSiteWcsRow(SceneHandler* p, int row)
        {
            Engine engine = E(p);
            GroupNode site = engine.Database.AllNodes().OfType<GroupNode>().FirstOrDefault(g => g.XbimWcs != null);
            double[] wcs = site != null ? site.XbimWcs : SpatialNode.Identity().Select(f => (double)f).ToArray();
            return engine.Floats("siteWcs" + row, (float)wcs[row * 4], (float)wcs[row * 4 + 1], (float)wcs[row * 4 + 2]);
        }
        public static float* getHorizonColor(SceneHandler* p) { return E(p).Floats("horizonColor", Get(p, "horizonColor", M(0.8f, 0.85f, 0.9f))); }
        public static float* getSkyColor(SceneHandler* p) { return E(p).Floats("skyColor", Get(p, "skyColor", M(0.4f, 0.6f, 0.9f))); }
        public static int getWhisperModel(SceneHandler* p) { return Get(p, "whisperModel", 0); }
        public static void setWhisperModel(SceneHandler* p, int model) { Set(p, "whisperModel", model); }
        public static void setCurrentGroupAsAggregationGroup(SceneHandler* p, bool isAggregationGroup) { E(p).CurrentGroup.IsAggregationGroup = isAggregationGroup; }
        public static void setIntArrayProperty(SceneHandler* p, sbyte* set, sbyte* name, int* values, int count, bool onGroup)
        {
            PropertyNode property = E(p).SetProperty(S(set), S(name), PropertyKind.IntArray, onGroup, false);
            property.IntArray = new List<int>();
            for (int i = 0; i < count; i++)
            {
                property.IntArray.Add(values[i]);
            }
        }

        // File state.
        public static bool hasAnyChanges(FileIOInfoManager* fileIO) { return Find<FileIOInfoNode>(fileIO).AnyChanges; }
        public static bool hasGeometryChanges(FileIOInfoManager* fileIO) { return Find<FileIOInfoNode>(fileIO).GeometryChanges; }
        public static bool hasFileNameGrz(FileIOInfoManager* fileIO) { return Find<FileIOInfoNode>(fileIO).FileName != ""; }
        public static sbyte* getFileNameGrz(FileIOInfoManager* fileIO) { FileIOInfoNode node = Find<FileIOInfoNode>(fileIO); return node.AnsiText("fileName", node.FileName); }

        // Selection.
        public static uint getNumberOfSelections(SelectManager* manager) { return (uint)Find<SelectManagerNode>(manager).Refresh().Count; }
        public static Selection* getSelectionAt(SelectManager* manager, uint pos) { SelectionNode node = Find<SelectManagerNode>(manager).At((int)pos); return node == null ? null : (Selection*)node.Address; }
        public static int getApproxNumberOfSceneObjectsSelected(SelectManager* manager) { return Find<SelectManagerNode>(manager).ApproxSceneObjectCount(); }
        public static sbyte* getSelectionType(Selection* selection) { SelectionNode node = Find<SelectionNode>(selection); return node.AnsiText("type", node.Type); }
        public static SceneObject* getSelectionAsSceneObject(Selection* selection) { SelectionNode node = Find<SelectionNode>(selection); return node.Node is SceneObjectNode ? (SceneObject*)node.Node.Address : null; }
        public static Instance* getSelectionAsInstance(Selection* selection) { SelectionNode node = Find<SelectionNode>(selection); return node.Node is InstanceNode ? (Instance*)node.Node.Address : null; }
        public static Group* getSelectionAsGroup(Selection* selection) { SelectionNode node = Find<SelectionNode>(selection); return node.Node is GroupNode ? (Group*)node.Node.Address : null; }

        // Database.
        public static Group* getOrCreateRootGroup(Database* database) { return (Group*)Find<DatabaseNode>(database).Root.Address; }
        public static int getNumberOfSceneObjects(Database* database) { return Find<DatabaseNode>(database).AllNodes().Count(n => n is SceneObjectNode); }
        public static uint getNumberOfPrototypes(Database* database) { return (uint)Find<DatabaseNode>(database).Prototypes.Count; }
        public static Prototype* getPrototypeAt(Database* database, uint pos) { var list = Find<DatabaseNode>(database).Prototypes; return pos < list.Count ? (Prototype*)list[(int)pos].Address : null; }
        public static ColorCodingManager* getOrCreateColorCodingManager(Database* database) { return (ColorCodingManager*)Find<DatabaseNode>(database).Engine.ColorCoding.Address; }
        public static PropertyManager* getOrCreatePropertyManager(Database* database) { return (PropertyManager*)Find<DatabaseNode>(database).Engine.PropertyManager.Refresh().Address; }
        public static uint getNumberOfIfcFileStoreyInfos(Database* database) { return (uint)Find<DatabaseNode>(database).StoreyFiles.Count; }
        public static StoreyInfo* getIfcFileStoreyInfoAt(Database* database, uint pos) { var list = Find<DatabaseNode>(database).StoreyFiles; return pos < list.Count ? (StoreyInfo*)list[(int)pos].Address : null; }

        /// <summary>Objects are found by the value of their "GlobalId" property, in any property set.</summary>
        public static void addSasPropertyByGuid(Database* database, sbyte* guid, sbyte* set, sbyte* name, sbyte* value)
        {
            DatabaseNode node = Find<DatabaseNode>(database);
            string globalId = S(guid);
            foreach (SpatialNode spatial in node.AllNodes().Where(n => n.PropertySets.Any(s => s.Properties.Any(pr => pr.Name == "GlobalId" && pr.ValueAsString() == globalId))).ToList())
            {
                spatial.GetOrAddSet(S(set)).GetOrAdd(S(name), PropertyKind.String).StringValue = S(value) ?? "";
                node.Engine.Changed(false);
            }
        }
        public static sbyte* getStoreyInfoFileName(StoreyInfo* storeys) { StoreyFileNode node = Find<StoreyFileNode>(storeys); return node.AnsiText("fileName", node.FileName); }
        public static uint getStoreyInfoNumberOfStoreys(StoreyInfo* storeys) { return (uint)Find<StoreyFileNode>(storeys).Names.Count; }
        public static sbyte* getStoreyInfoNameAt(StoreyInfo* storeys, uint pos) { StoreyFileNode node = Find<StoreyFileNode>(storeys); return node.AnsiText("name", node.Names[(int)pos]); }

        // Properties.
        public static sbyte* getPropertyName(IProperty* property) { PropertyNode node = Find<PropertyNode>(property); return node.AnsiText("name", node.Name); }
        public static int getPropertyKind(IProperty* property) { return (int)Find<PropertyNode>(property).Kind; }
        public static IProperty* getPropertyAt(PropertySet* set, uint pos) { var list = Find<PropertySetNode>(set).Properties; return pos < list.Count ? (IProperty*)list[(int)pos].Address : null; }
        public static sbyte* getPropertySetName(PropertySet* set) { PropertySetNode node = Find<PropertySetNode>(set); return node.AnsiText("name", node.Name); }
        public static sbyte* getPropertyStringValue(PropertyString* property) { PropertyNode node = PropertyNode.Readable(property); return node.AnsiText("value", node.StringValue); }
        public static sbyte* getPropertyIntArrayValueAsString(PropertyIntArray* property) { PropertyNode node = PropertyNode.Readable(property); return node.AnsiText("value", node.ValueAsString()); }

        // Scene graph.
        public static ISpatial* getChildAt(Group* group, uint pos) { var list = Find<GroupNode>(group).Children; return pos < list.Count ? (ISpatial*)list[(int)pos].Address : null; }
        public static int getSpatialKind(ISpatial* spatial)
        {
            SpatialNode node = Find<SpatialNode>(spatial);
            return node is GroupNode ? 0 : node is SceneObjectNode ? 1 : node is InstanceNode ? 2 : -1;
        }
        public static sbyte* getHolderName(IPropertyHolder* holder) { HolderNode node = Find<HolderNode>(holder); return node.AnsiText("name", node.Name); }
        public static sbyte* getPrototypeName(Prototype* prototype) { PrototypeNode node = Find<PrototypeNode>(prototype); return node.AnsiText("name", node.Name); }
        public static int getPrototypeUniqueId(Prototype* prototype) { return Find<PrototypeNode>(prototype).UniqueId; }
        public static ISpatial* getInstanceContent(Instance* instance) { SpatialNode content = Find<InstanceNode>(instance).Content(); return content == null ? null : (ISpatial*)content.Address; }
        public static GeomObject* getGeomObject(SceneObject* sceneObject) { return (GeomObject*)Find<SceneObjectNode>(sceneObject).Geom.Address; }
        public static float* getSpatialMatrix(ISpatial* spatial) { SpatialNode node = Find<SpatialNode>(spatial); return node.Floats("matrix", node.WorldMatrix); }

        // Renderables and meshes.
        private static MaterialInfo MaterialOf(Renderable* renderable)
        {
            RenderableNode node = Find<RenderableNode>(renderable);
            MaterialInfo material = null;
            if (node.Geom.Owner != null)
            {
                node.Geom.Owner.Engine.Database.Materials.TryGetValue(node.MaterialId, out material);
            }
            return material;
        }
        public static int getRenderableMaterialId(Renderable* renderable) { return Find<RenderableNode>(renderable).MaterialId; }
        public static bool renderableHasMaterial(Renderable* renderable) { return MaterialOf(renderable) != null; }
        public static float* getRenderableMaterialColor(Renderable* renderable) { return Find<RenderableNode>(renderable).Floats("color", MaterialOf(renderable).Diffuse); }
        public static bool isRenderableMaterialTransparent(Renderable* renderable) { return MaterialOf(renderable).Transparent; }
        public static int getNumberOfVertices(TriangularMesh* mesh) { return Find<MeshNode>(mesh).VertexCount; }
        public static int getVertexArrayViewStart(TriangularMesh* mesh) { return 0; }
        public static float* getVertexAt(TriangularMesh* mesh, uint pos)
        {
            MeshNode node = Find<MeshNode>(mesh);
            int at = (int)pos * 3;
            return node.Floats("vertex", node.Vertices[at], node.Vertices[at + 1], node.Vertices[at + 2]);
        }
        public static int getNumberOfIndices(TriangularMesh* mesh) { return Find<MeshNode>(mesh).Indices.Count; }

        // Colour coding.
        private static ColorCodingManagerNode Manager(ColorCodingManager* manager) { return Find<ColorCodingManagerNode>(manager); }
        public static uint getNumberOfColorCodingSets(ColorCodingManager* manager) { return (uint)Manager(manager).Sets.Count; }
        public static ColorCodingSet* getColorCodingSetAt(ColorCodingManager* manager, uint pos) { ColorCodingSetNode set = Manager(manager).At((int)pos); return set == null ? null : (ColorCodingSet*)set.Address; }
        public static int createAndAddNewColorCodingSet(ColorCodingManager* manager, sbyte* name) { return Manager(manager).Create(S(name)); }
        public static void duplicateColorCodingSetAt(ColorCodingManager* manager, uint pos, sbyte* name) { Manager(manager).Duplicate((int)pos, S(name)); }
        public static void deleteColorCodingSetAt(ColorCodingManager* manager, uint pos) { Manager(manager).Delete((int)pos); }
        public static void renameColorCodingSetAt(ColorCodingManager* manager, uint pos, sbyte* name) { Manager(manager).Rename((int)pos, S(name)); }
        public static void enableColorCodingSetAt(ColorCodingManager* manager, uint pos, bool enable) { ColorCodingSetNode set = Manager(manager).At((int)pos); if (set != null) set.Enabled = enable; }
        public static void activateColorCodingSetAt(ColorCodingManager* manager, uint pos, bool activate) { ColorCodingSetNode set = Manager(manager).At((int)pos); if (set != null) set.Active = activate; }
        public static void moveColorCodingSet(ColorCodingManager* manager, uint from, uint to) { Manager(manager).MoveSet((int)from, (int)to); }
        public static void applyColorCoding(ColorCodingManager* manager) { }
        public static void saveColorCodingSetFileAt(ColorCodingManager* manager, uint pos) { Manager(manager).SaveSet((int)pos); }
        public static void saveColorCodingConfigFile(ColorCodingManager* manager) { Manager(manager).SaveConfig(); }
        public static bool isColorCodingFileNameSuitable(ColorCodingManager* manager, sbyte* name) { return Manager(manager).IsFileNameSuitable(S(name)); }
        public static sbyte* getColorCodingSetName(ColorCodingSet* set) { ColorCodingSetNode node = Find<ColorCodingSetNode>(set); return node.AnsiText("name", node.Name); }
        public static sbyte* getColorCodingSetLinkNameReferenceValue(ColorCodingSet* set) { ColorCodingSetNode node = Find<ColorCodingSetNode>(set); return node.AnsiText("linkName", node.LinkNameReferenceValue); }
        public static sbyte* getColorCodingSetElementTypeNameAt(ColorCodingSet* set, uint pos) { ColorCodingSetNode node = Find<ColorCodingSetNode>(set); return node.AnsiText("elementType", node.Manager.PropertyIndex().ElementTypeNames[(int)pos]); }

        /// <summary>Texts of a rule: 0 element type, 1 property set, 2 property, 3 reference value.</summary>
        public static sbyte* getColorCodingObjectText(ColorCodingObject* obj, int which)
        {
            ColorCodingObjectNode node = Find<ColorCodingObjectNode>(obj);
            string[] texts = { node.ElementType, node.PropSet, node.Prop, node.ReferenceString };
            return node.AnsiText("text" + which, texts[which]);
        }

        // The property-manager index.
        public static sbyte* getPropertyManagerNameAt(PropertyManager* manager, int list, uint pos)
        {
            PropertyManagerNode node = Find<PropertyManagerNode>(manager);
            List<string> names = new[] { node.ElementTypeNames, node.PropertySetNames, node.PropertyNames, node.LinkNames }[list];
            return pos < names.Count ? node.AnsiText("name" + list, names[(int)pos]) : null;
        }
        public static sbyte* getCollectionName(PropSetDataObjectCollection* collection) { PropSetDataCollectionNode node = Find<PropSetDataCollectionNode>(collection); return node.AnsiText("name", node.Name); }
        public static sbyte* getPropSetDataObjectName(PropSetDataObject* set) { PropSetDataNode node = Find<PropSetDataNode>(set); return node.AnsiText("name", node.Name); }
        public static sbyte* getPropDataObjectName(PropDataObject* property) { PropDataNode node = Find<PropDataNode>(property); return node.AnsiText("name", node.Name); }

        // BCF.
        public static sbyte* getSessionStartDateTime(BcfSession* session) { BcfSessionNode node = Find<BcfSessionNode>(session); return node.AnsiText("start", node.StartDateTime); }
        public static void saveSessionAsBcfZip(BcfSession* session, sbyte* fileName) { Find<BcfSessionNode>(session).SaveAsBcfZip(S(fileName)); }
    }
}
