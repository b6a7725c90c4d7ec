// Stand-in for the native engine grxCore: the functions the object wrappers call (bare Module1 in daltaRio, IMPORT, dot_*_cpp), over the in-memory model.
using System;
using System.Linq;
using grxCore;

namespace daltaRio
{
    internal static unsafe class Module1
    {
        private static T Find<T>(void* p) where T : NativeObject { return NativeObject.Find<T>(p); }

        // BCF and images.
        public static Image* oz(BcfViewpoint* viewpoint) { BcfViewpointNode node = Find<BcfViewpointNode>(viewpoint); return node == null ? null : (Image*)node.Image.Address; }
        public static uint pa(BcfSession* session) { BcfSessionNode node = Find<BcfSessionNode>(session); return node == null ? 0 : (uint)node.Markups.Count; }
        public static BcfMarkup* pb(BcfSession* session, uint pos) { BcfSessionNode node = Find<BcfSessionNode>(session); return node == null || pos >= node.Markups.Count ? null : (BcfMarkup*)node.Markups[(int)pos].Address; }
        public static void pc(BcfSession* session, uint pos)
        {
            BcfSessionNode node = Find<BcfSessionNode>(session);
            BcfManagerNode manager = node == null ? null : node.Manager;
            if (manager != null)
            {
                manager.RemoveMarkup(node, pos);
            }
        }
        public static BcfSession* pe(BcfManager* manager) { BcfManagerNode node = Find<BcfManagerNode>(manager); return node == null ? null : (BcfSession*)node.CurrentSession().Address; }
        public static uint pf(BcfManager* manager) { BcfManagerNode node = Find<BcfManagerNode>(manager); return node == null ? 0 : (uint)node.Sessions.Count; }
        public static BcfSession* pg(BcfManager* manager, uint pos) { BcfManagerNode node = Find<BcfManagerNode>(manager); return node == null || pos >= node.Sessions.Count ? null : (BcfSession*)node.Sessions[(int)pos].Address; }
        public static void ph(BcfManager* manager, uint pos)
        {
            BcfManagerNode node = Find<BcfManagerNode>(manager);
            if (node != null && pos < node.Sessions.Count)
            {
                node.Sessions.RemoveAt((int)pos);
            }
        }
        public static uint pj(BcfManager* manager) { BcfManagerNode node = Find<BcfManagerNode>(manager); return node == null ? 0 : (uint)node.Viewpoints.Count; }
        public static BcfViewpoint* pk(BcfManager* manager, uint pos) { BcfManagerNode node = Find<BcfManagerNode>(manager); return node == null || pos >= node.Viewpoints.Count ? null : (BcfViewpoint*)node.Viewpoints[(int)pos].Address; }
        public static void pl(BcfManager* manager, uint pos)
        {
            BcfManagerNode node = Find<BcfManagerNode>(manager);
            if (node != null && pos < node.Viewpoints.Count)
            {
                node.Viewpoints.RemoveAt((int)pos);
            }
        }
        public static BcfViewpoint* pq(BcfMarkup* markup) { BcfMarkupNode node = Find<BcfMarkupNode>(markup); return node == null ? null : (BcfViewpoint*)node.Viewpoint.Address; }
        public static int pm(Image* image) { ImageNode node = Find<ImageNode>(image); return node == null ? 0 : node.Width; }
        public static int pn(Image* image) { ImageNode node = Find<ImageNode>(image); return node == null ? 0 : node.Height; }
        public static int po(Image* image) { ImageNode node = Find<ImageNode>(image); return node == null ? 0 : node.Channels; }
        public static byte* pp(Image* image) { ImageNode node = Find<ImageNode>(image); return node == null ? null : node.Data(); }

        // Typed property values.
        public static void pu(PropertyBool* property, bool value) { Find<PropertyNode>(property).BoolValue = value; }
        public static bool pv(PropertyBool* property) { return PropertyNode.Readable(property).BoolValue; }
        public static void pw(PropertyInt* property, int value) { Find<PropertyNode>(property).IntValue = value; }
        public static int px(PropertyInt* property) { return PropertyNode.Readable(property).IntValue; }
        public static void py(PropertyFloat* property, float value) { Find<PropertyNode>(property).FloatValue = value; }
        public static float pz(PropertyFloat* property) { return PropertyNode.Readable(property).FloatValue; }
        public static void qb(PropertyVec3* property, float x, float y, float z) { Find<PropertyNode>(property).Vector = new[] { x, y, z, 0 }; }
        public static float* qc(PropertyVec3* property) { PropertyNode node = PropertyNode.Readable(property); return node.Floats("value", node.Vector); }
        public static void qd(PropertyVec4* property, float x, float y, float z, float w) { Find<PropertyNode>(property).Vector = new[] { x, y, z, w }; }
        public static void qf(PropertyDouble* property, double value) { Find<PropertyNode>(property).DoubleValue = value; }
        public static double qg(PropertyDouble* property) { return PropertyNode.Readable(property).DoubleValue; }
        public static void si(PropertyString* property, sbyte* value) { Find<PropertyNode>(property).StringValue = NativeObject.Text(value) ?? ""; }
        public static void sd(IProperty* property, sbyte* name) { Find<PropertyNode>(property).Name = NativeObject.Text(name); }
        public static void sj(PropertySet* set, sbyte* name) { Find<PropertySetNode>(set).Name = NativeObject.Text(name); }
        public static uint sl(PropertySet* set) { PropertySetNode node = Find<PropertySetNode>(set); return node == null ? 0 : (uint)node.Properties.Count; }
        public static uint sq(IPropertyHolder* holder) { HolderNode node = Find<HolderNode>(holder); return node == null ? 0 : (uint)node.PropertySets.Count; }
        public static PropertySet* sr(IPropertyHolder* holder, uint pos) { HolderNode node = Find<HolderNode>(holder); return node == null || pos >= node.PropertySets.Count ? null : (PropertySet*)node.PropertySets[(int)pos].Address; }

        // Scene graph.
        public static int qj(IPropertyHolder* holder) { HolderNode node = Find<HolderNode>(holder); return node == null ? -1 : node.UniqueId; }
        public static uint um(Group* group) { GroupNode node = Find<GroupNode>(group); return node == null ? 0 : (uint)node.Children.Count; }
        public static bool qk(ISpatial* spatial) { SpatialNode node = Find<SpatialNode>(spatial); return node != null && node.Visible; }
        public static bool ql(ISpatial* spatial) { SpatialNode node = Find<SpatialNode>(spatial); return node != null && node.Selected; }
        public static void sf(ISpatial* spatial, bool visible) { SpatialNode node = Find<SpatialNode>(spatial); if (node != null) node.Engine.SetVisible(node, visible); }
        public static void sg(ISpatial* spatial, bool selected) { SpatialNode node = Find<SpatialNode>(spatial); if (node != null) node.Engine.SetSelected(node, selected); }

        // The control's input calls: picking and navigation are the renderer's, so they do nothing here.
        public static void acz(SceneHandler* p, bool fullScreen) { }
        public static void ado(SceneHandler* p, int x, int y, bool ctrl, bool shift) { }
        public static void adp(SceneHandler* p, int x, int y, bool ctrl, bool shift) { }
        public static void adq(SceneHandler* p, int x, int y) { }
        public static void adr(SceneHandler* p, int x, int y) { }
        public static void ads(SceneHandler* p, int x, int y) { }
        public static void adv(SceneHandler* p, int key) { }
        public static void adw(SceneHandler* p, int key) { }
        public static void adx(SceneHandler* p, int key) { }
    }

    internal static unsafe class IMPORT
    {
        public static IndexArray* RxGetIndexArray(TriangularMesh* mesh) { return (IndexArray*)mesh; }
        public static int* RxGetIndexAt(IndexArray* indices, uint pos) { return NativeObject.Find<MeshNode>(indices).IndexAt(pos); }
        public static NormalSet* RxGetNormalSet(TriangularMesh* mesh) { MeshNode node = NativeObject.Find<MeshNode>(mesh); return node == null || node.Normals.Count == 0 ? null : (NormalSet*)mesh; }
        public static uint RxGetNumberOfNormals(NormalSet* normals) { MeshNode node = NativeObject.Find<MeshNode>(normals); return node == null ? 0 : (uint)(node.Normals.Count / 3); }
        public static uint RxGetNormalArrayViewStart(NormalSet* normals) { return 0; }
        public static uint RxGetNumRenderable(GeomObject* geom) { GeomObjectNode node = NativeObject.Find<GeomObjectNode>(geom); return node == null ? 0 : (uint)node.Renderables.Count; }
        public static Renderable* RxGetRenderableAt(GeomObject* geom, uint pos) { GeomObjectNode node = NativeObject.Find<GeomObjectNode>(geom); return node == null || pos >= node.Renderables.Count ? null : (Renderable*)node.Renderables[(int)pos].Address; }
        public static TriangularMesh* RxRenderableGetMesh(Renderable* renderable) { RenderableNode node = NativeObject.Find<RenderableNode>(renderable); return node == null ? null : (TriangularMesh*)node.Mesh.Address; }
        public static int RxGetPrefabManagerNumInstance(PrefabManager* manager) { PrefabManagerNode node = NativeObject.Find<PrefabManagerNode>(manager); return node == null ? 0 : node.Root.Children.Count; }
        public static Group* RxGetPrefabManagerRootGroup(PrefabManager* manager) { PrefabManagerNode node = NativeObject.Find<PrefabManagerNode>(manager); return node == null ? null : (Group*)node.Root.Address; }
        public static void RxSetName(PropertyIntArray* property, sbyte* name) { NativeObject.Find<PropertyNode>(property).Name = NativeObject.Text(name); }
    }

    internal static unsafe class dot_qmodelssharedprototypefunctions_cpp
    {
        public static Prototype* getPrototype(Instance* instance) { InstanceNode node = NativeObject.Find<InstanceNode>(instance); return node == null || node.Prototype == null ? null : (Prototype*)node.Prototype.Address; }
        public static bool isLinkPrototype(Prototype* prototype) { PrototypeNode node = NativeObject.Find<PrototypeNode>(prototype); return node != null && node.IsLink; }
        public static bool isModelPrototype(Prototype* prototype) { PrototypeNode node = NativeObject.Find<PrototypeNode>(prototype); return node != null && node.IsModel; }
        public static uint getNumberOfInstanceReferences(Prototype* prototype) { PrototypeNode node = NativeObject.Find<PrototypeNode>(prototype); return node == null ? 0 : (uint)node.Instances.Count; }
        public static Instance* getInstanceReferenceAt(Prototype* prototype, uint pos) { PrototypeNode node = NativeObject.Find<PrototypeNode>(prototype); return node == null || pos >= node.Instances.Count ? null : (Instance*)node.Instances[(int)pos].Address; }
        public static int getLayerId(Prototype* prototype) { PrototypeNode node = NativeObject.Find<PrototypeNode>(prototype); return node == null ? -1 : node.LayerId; }
        public static void setLayerId(Prototype* prototype, int layerId) { PrototypeNode node = NativeObject.Find<PrototypeNode>(prototype); if (node != null) node.LayerId = layerId; }
    }

    internal static unsafe class dot_qmodelsshared_propertypropertymanager_cpp
    {
        private static PropertyManagerNode Manager(PropertyManager* manager) { return NativeObject.Find<PropertyManagerNode>(manager); }
        public static uint getNumberOfPropSetDataObjectCollections(PropertyManager* manager) { return (uint)Manager(manager).Collections.Count; }
        public static PropSetDataObjectCollection* getPropSetDataObjectCollectionAt(PropertyManager* manager, uint pos) { var list = Manager(manager).Collections; return pos < list.Count ? (PropSetDataObjectCollection*)list[(int)pos].Address : null; }
        public static uint getNumberOfElementTypeNames(PropertyManager* manager) { return (uint)Manager(manager).ElementTypeNames.Count; }
        public static uint getNumberOfPropertySetNames(PropertyManager* manager) { return (uint)Manager(manager).PropertySetNames.Count; }
        public static uint getNumberOfPropertyNames(PropertyManager* manager) { return (uint)Manager(manager).PropertyNames.Count; }
        public static uint getNumberOfLinkNames(PropertyManager* manager) { return (uint)Manager(manager).LinkNames.Count; }
        public static uint getNumberOfPropSetDataObjects(PropSetDataObjectCollection* collection) { return (uint)NativeObject.Find<PropSetDataCollectionNode>(collection).PropertySets.Count; }
        public static PropSetDataObject* getPropSetDataObjectAt(PropSetDataObjectCollection* collection, uint pos) { var list = NativeObject.Find<PropSetDataCollectionNode>(collection).PropertySets; return pos < list.Count ? (PropSetDataObject*)list[(int)pos].Address : null; }
        public static uint getNumberOfPropDataObjects(PropSetDataObject* set) { return (uint)NativeObject.Find<PropSetDataNode>(set).Properties.Count; }
        public static PropDataObject* getPropDataObjectAt(PropSetDataObject* set, uint pos) { var list = NativeObject.Find<PropSetDataNode>(set).Properties; return pos < list.Count ? (PropDataObject*)list[(int)pos].Address : null; }
        public static int getDataType(PropDataObject* property) { return NativeObject.Find<PropDataNode>(property).DataType; }
    }

    internal static unsafe class dot_qmodelsshared_colorcoding_cpp
    {
        private static ColorCodingSetNode Set(ColorCodingSet* set) { return NativeObject.Find<ColorCodingSetNode>(set); }
        private static ColorCodingObjectNode Obj(ColorCodingObject* obj) { return NativeObject.Find<ColorCodingObjectNode>(obj); }

        public static int createAndAddNewColorCodingObject(ColorCodingSet* set) { Set(set).Objects.Add(new ColorCodingObjectNode()); return Set(set).Objects.Count - 1; }
        public static uint getNumberOfColorCodingObjects(ColorCodingSet* set) { return (uint)Set(set).Objects.Count; }
        public static ColorCodingObject* getColorCodingObjectAt(ColorCodingSet* set, uint pos) { var list = Set(set).Objects; return pos < list.Count ? (ColorCodingObject*)list[(int)pos].Address : null; }
        public static void removeColorCodingObjectAt(ColorCodingSet* set, uint pos) { var list = Set(set).Objects; if (pos < list.Count) list.RemoveAt((int)pos); }
        public static void moveUp(ColorCodingSet* set, uint pos) { ColorCodingSetNode.Move(Set(set).Objects, (int)pos, (int)pos - 1); }
        public static void moveDown(ColorCodingSet* set, uint pos) { ColorCodingSetNode.Move(Set(set).Objects, (int)pos, (int)pos + 1); }
        public static bool isEnabled(ColorCodingSet* set) { return Set(set).Enabled; }
        public static void setEnabled(ColorCodingSet* set, bool value) { Set(set).Enabled = value; }
        public static bool isActive(ColorCodingSet* set) { return Set(set).Active; }
        public static void setActive(ColorCodingSet* set, bool value) { Set(set).Active = value; }
        public static void setName(ColorCodingSet* set, sbyte* name) { Set(set).Name = NativeObject.Text(name) ?? ""; }
        public static int getLinkNameOperatorTypeAsInt(ColorCodingSet* set) { return Set(set).LinkNameOperatorType; }
        public static void setLinkNameOperatorTypeWithInt(ColorCodingSet* set, int value) { Set(set).LinkNameOperatorType = value; }
        public static void setLinkNameReferenceValue(ColorCodingSet* set, sbyte* value) { Set(set).LinkNameReferenceValue = NativeObject.Text(value) ?? ""; }
        public static uint getNumberOfElementTypeNames(ColorCodingSet* set) { return (uint)Set(set).Manager.PropertyIndex().ElementTypeNames.Count; }
        public static uint getNumberOfPropSetDataObjectCollections(ColorCodingSet* set) { return (uint)Set(set).Manager.PropertyIndex().Collections.Count; }
        public static PropSetDataObjectCollection* getPropSetDataObjectCollectionAt(ColorCodingSet* set, uint pos) { var list = Set(set).Manager.PropertyIndex().Collections; return pos < list.Count ? (PropSetDataObjectCollection*)list[(int)pos].Address : null; }

        public static void setMaterial(ColorCodingObject* obj, float r, float g, float b, int transparencyLevel, bool useReflection)
        {
            ColorCodingObjectNode node = Obj(obj);
            node.Color = new[] { r, g, b, 1 - transparencyLevel / 100f };
            node.TransparencyLevel = transparencyLevel;
            node.UseReflection = useReflection;
        }
        public static byte* getColorRaw(ColorCodingObject* obj) { ColorCodingObjectNode node = Obj(obj); return (byte*)node.Floats("color", node.Color); }
        public static float* getColorR(ColorCodingObject* obj) { ColorCodingObjectNode node = Obj(obj); return node.Floats("red", node.Color[0]); }
        public static int getTransparencyLevel(ColorCodingObject* obj) { return Obj(obj).TransparencyLevel; }
        public static bool getUseReflection(ColorCodingObject* obj) { return Obj(obj).UseReflection; }
        public static int getDataTypeAsInt(ColorCodingObject* obj) { return Obj(obj).DataType; }
        public static void setDataTypeWithInt(ColorCodingObject* obj, int value) { Obj(obj).DataType = value; }
        public static int getOperatorTypeAsInt(ColorCodingObject* obj) { return Obj(obj).OperatorType; }
        public static void setOperatorTypeWithInt(ColorCodingObject* obj, int value) { Obj(obj).OperatorType = value; }
        public static int getActionTypeAsInt(ColorCodingObject* obj) { return Obj(obj).ActionType; }
        public static void setActionTypeWithInt(ColorCodingObject* obj, int value) { Obj(obj).ActionType = value; }
        public static void setElementType(ColorCodingObject* obj, sbyte* value) { Obj(obj).ElementType = NativeObject.Text(value) ?? ""; }
        public static void setPropSet(ColorCodingObject* obj, sbyte* value) { Obj(obj).PropSet = NativeObject.Text(value) ?? ""; }
        public static void setProp(ColorCodingObject* obj, sbyte* value) { Obj(obj).Prop = NativeObject.Text(value) ?? ""; }
        public static void setReferenceValueString(ColorCodingObject* obj, sbyte* value) { Obj(obj).ReferenceString = NativeObject.Text(value) ?? ""; Obj(obj).HasString = true; }
        public static void setReferenceValueBool(ColorCodingObject* obj, bool value) { Obj(obj).ReferenceBool = value; Obj(obj).HasBool = true; }
        public static void setReferenceValueInt(ColorCodingObject* obj, int value) { Obj(obj).ReferenceInt = value; Obj(obj).HasInt = true; }
        public static void setReferenceValueFloat(ColorCodingObject* obj, float value) { Obj(obj).ReferenceFloat = value; Obj(obj).HasFloat = true; }
        public static void setReferenceValueIsDefined(ColorCodingObject* obj, bool value) { Obj(obj).ReferenceIsDefined = value; }
        public static bool getReferenceValueIsDefined(ColorCodingObject* obj) { return Obj(obj).ReferenceIsDefined; }
        public static bool getReferenceValueBool(ColorCodingObject* obj) { return Obj(obj).ReferenceBool; }
        public static int getReferenceValueInt(ColorCodingObject* obj) { return Obj(obj).ReferenceInt; }
        public static float getReferenceValueFloat(ColorCodingObject* obj) { return Obj(obj).ReferenceFloat; }
        public static bool hasReferenceValueAsBool(ColorCodingObject* obj) { return Obj(obj).HasBool; }
        public static bool hasReferenceValueAsInt(ColorCodingObject* obj) { return Obj(obj).HasInt; }
        public static bool hasReferenceValueAsFloat(ColorCodingObject* obj) { return Obj(obj).HasFloat; }
        public static bool hasReferenceValueAsString(ColorCodingObject* obj) { return Obj(obj).HasString; }
        public static void resetAllReferences(ColorCodingObject* obj) { Obj(obj).ResetReferences(); }
    }
}

namespace grxCore
{
    internal static unsafe class dot_igrxspatialdeclaration_cpp
    {
        public static void setAsVisible(ISpatial* spatial, bool visible) { daltaRio.Module1.sf(spatial, visible); }
        public static bool isVisible(ISpatial* spatial) { return daltaRio.Module1.qk(spatial); }
        public static void setAsSelected(ISpatial* spatial, bool selected) { daltaRio.Module1.sg(spatial, selected); }
        public static bool isSelected(ISpatial* spatial) { return daltaRio.Module1.ql(spatial); }
    }
}
