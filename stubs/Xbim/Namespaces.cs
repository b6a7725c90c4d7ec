// Stand-in for the xbim IFC toolkit (not served here): namespaces that the importer only imports; an internal class makes each one exist.

namespace Xbim.IO.Esent { class NamespaceMarker { } }
namespace Xbim.IO.Memory { class NamespaceMarker { } }
namespace Xbim.Common.Configuration { class NamespaceMarker { } }
namespace Xbim.Ifc4.ActorResource { class NamespaceMarker { } }
namespace Xbim.Ifc4.ProfileResource { class NamespaceMarker { } }
namespace Xbim.Ifc4.PresentationOrganizationResource { class NamespaceMarker { } }
namespace Xbim.Ifc4.TopologyResource { class NamespaceMarker { } }
namespace Xbim.Ifc2x3.ActorResource { class NamespaceMarker { } }
namespace Xbim.Ifc2x3.BuildingElements { class NamespaceMarker { } }
namespace Xbim.Ifc2x3.GeometricModelResource { class NamespaceMarker { } }
namespace Xbim.Ifc2x3.Interfaces { class NamespaceMarker { } }
namespace Xbim.Ifc2x3.MaterialResource { class NamespaceMarker { } }
namespace Xbim.Ifc2x3.ProfileResource { class NamespaceMarker { } }
namespace Xbim.Ifc2x3.SharedBldgElements { class NamespaceMarker { } }
namespace Xbim.Ifc2x3.TopologyResource { class NamespaceMarker { } }
