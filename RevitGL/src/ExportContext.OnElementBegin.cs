using Autodesk.Revit.DB;

namespace RevitGL
{
    partial class ExportContext
    {
        /// <summary>
        /// Revit calls this first for every element. The element, its id and, for a link, the
        /// linked document are pushed here and popped in OnElementEnd.
        /// </summary>
        public RenderNodeAction OnElementBegin(ElementId elementId)
        {
            Element elem = getCurrentDocument().GetElement(elementId);

            pushElementId(elementId);
            pushElement(elem);
            advanceProgressBar();

            _isProcessingElement = true;
            _isProcessingFurniture = elem is FamilyInstance;

            if (elem is RevitLinkInstance)
            {
                _linkByIdMap[elementId.IntegerValue] = elem;
                pushDocument((elem as RevitLinkInstance).GetLinkDocument());
            }
            else if (elem is FamilyInstance)
            {
                _instanceByIdMap[elementId.IntegerValue] = elem;
            }
            else if (null != elem && null != elem.Category && elem.Category.Name == "Decals")
            {
                _decalByIdMap[elementId.IntegerValue] = elem;
                _isProcessingDecal = true;
            }

            return RenderNodeAction.Proceed;
        }
    }
}
