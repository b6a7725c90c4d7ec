/*
 * A plain holder of three public float components, all starting at zero.
 */
namespace daltaRio
{
    public class SimpleVec3DotNET
    {
        public float _X;
        public float _Y;
        public float _Z;

        public SimpleVec3DotNET()
        {
            _X = 0.0F;
            _Y = 0.0F;
            _Z = 0.0F;
        }
    }
}
