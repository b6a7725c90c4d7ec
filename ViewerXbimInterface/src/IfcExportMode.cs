/*
 * Five byte-backed IFC export modes, numbered implicitly from 0 (Everything) to 4
 * (EverythingButSelection).
 */
namespace ViewerXbimInterface
{
public enum IfcExportMode : byte
{
    Everything,
    Visible,
    Selected,
    Prefabs,
    EverythingButSelection
}
    }
