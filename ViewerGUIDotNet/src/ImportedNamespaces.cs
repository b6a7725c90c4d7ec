// Namespaces that the files import but take nothing from.
namespace downloadUtilityDotNET
{
}

namespace mapViewerDotNet
{
}
