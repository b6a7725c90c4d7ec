/*
 * Each nonzero value is a distinct power of two, so the conditions combine with bitwise OR.
 */
using System;

namespace ViewerXbimInterface
{
    [Flags]
    public enum QuantityCalcFlags
    {
        /// <summary>
        /// Zero, so HasFlag(NeverCalc) is always true; test it with equality instead.
        /// </summary>
        NeverCalc = 0,
        AlwaysCalc = 1,
        CalcIfAboveAreaThreshold = 2,
        CalcIfAboveVolumeThreshold = 4,
        CalcIfPartOfAssembly = 8,
        CalcIfPartOfCurtainWall = 16,
        CalcIfPartOfWallSlabRoof = 32,
        CalcIfPartOfStair = 64,
        NeverCalcIfPartOfAssembly = 128,

    }
}
