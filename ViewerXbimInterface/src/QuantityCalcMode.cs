/*
 * Byte-backed, mutually exclusive quantity calculation modes with sequential values that do not
 * combine bitwise.
 */
namespace ViewerXbimInterface
{
    public enum QuantityCalcMode : byte
    {
     
        NeverCalc = 0,

        AlwaysCalc = 1,
    
        CalcIfAboveAreaOrVolumeThreshold = 2,

        CalcIfPartOfAssembly = 3,

        CalcIfPartOfCurtainWall = 4,

        CalcIfPartOfWallSlabRoof = 5,

        NeverCalcIfPartOfAssembly = 6,

       
        /// <summary>
        /// This combined condition gets its own value 7, since OR-ing 2 and 3 gives 3.
        /// </summary>
        CalcIfPartOfAssemblyAndAboveAreaOrVolumeThreshold = 7

    
    }
}
