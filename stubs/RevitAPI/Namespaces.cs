// A stand-in for the Revit host program's API: namespaces that the add-in imports and takes no type from.
namespace Autodesk.Revit.DB.Architecture { internal class Namespace { } }
namespace Autodesk.Revit.DB.Structure { internal class Namespace { } }
namespace Autodesk.Revit.DB.Analysis { internal class Namespace { } }
namespace Autodesk.Revit.DB.ExtensibleStorage { internal class Namespace { } }
namespace Autodesk.Revit.DB.Mechanical { internal class Namespace { } }
namespace Autodesk.Revit.Exceptions { internal class Namespace { } }
namespace Autodesk.Revit.UI.Selection { internal class Namespace { } }
namespace Autodesk.Revit.UI.Events { internal class Namespace { } }
