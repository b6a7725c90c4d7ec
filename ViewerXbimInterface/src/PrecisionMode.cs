/*
 * Two byte-backed precision choices: FilePrecision is 0 and CustomPrecision is 1.
 */
namespace ViewerXbimInterface
{ 
    public enum PrecisionMode : byte
    {
        FilePrecision, 
        CustomPrecision
    }
}
