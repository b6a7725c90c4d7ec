/*
 * Tracks an axis-aligned box as per-axis float minima and maxima, widened point by point through
 * expand.
 */
namespace RevitGL
{
    public class SimpleBoundingBox
    {
        public float _maxX;
        public float _maxY;
        public float _maxZ;
        public float _minX;
        public float _minY;
        public float _minZ;
        /// <summary>
        /// Starts inverted, with max at -10000 and min at 10000, so an untouched box has min above
        /// max. The first point sets both bounds of an axis only if its coordinate lies between
        /// those values; for example, expand(5, -3, 2) makes min and max both (5, -3, 2).
        /// </summary>
        public SimpleBoundingBox()
        {
            float veryFarAway = 10000;
            _maxX = -veryFarAway;
            _maxY = -veryFarAway;
            _maxZ = -veryFarAway;

            _minX = veryFarAway;
            _minY = veryFarAway;
            _minZ = veryFarAway;
        }

        /// <summary>
        /// Each axis is checked on its own, and a point already inside the box changes nothing.
        /// </summary>
        public void expand(float X, float Y, float Z)
        {
            if (X > _maxX)
            {
                _maxX = X;
            }
            if (X < _minX)
            {
                _minX = X;
            }

            if (Y > _maxY)
            {
                _maxY = Y;
            }
            if (Y < _minY)
            {
                _minY = Y;
            }

            if (Z > _maxZ)
            {
                _maxZ = Z;
            }
            if (Z < _minZ)
            {
                _minZ = Z;
            }
        }
    }
}
