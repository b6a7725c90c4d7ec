// Stand-in for the native engine grxCore: the opaque pointee types the wrappers hold pointers to (no fields are read).
namespace grxCore
{
    public struct SceneHandler { }
    public struct Database { }
    public struct FileIOInfoManager { }
    public struct SelectManager { }
    public struct Selection { }
    public struct EventManager { }
    public struct ISpatial { }
    public struct IPropertyHolder { }
    public struct IProperty { }
    public struct Group { }
    public struct SceneObject { }
    public struct Prototype { }
    public struct Instance { }
    public struct PropertySet { }
    public struct PropertyBool { }
    public struct PropertyInt { }
    public struct PropertyFloat { }
    public struct PropertyDouble { }
    public struct PropertyString { }
    public struct PropertyVec3 { }
    public struct PropertyVec4 { }
    public struct NormalSet { }
    public struct Image { }
    public struct BcfManager { }
    public struct BcfSession { }
    public struct BcfMarkup { }
    public struct BcfViewpoint { }
    public struct ColorCodingManager { }
    public struct ColorCodingSet { }
    public struct ColorCodingObject { }
    public struct PropertyManager { }
    public struct PropSetDataObjectCollection { }
    public struct PropSetDataObject { }
    public struct PropDataObject { }
}
