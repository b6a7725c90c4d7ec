/*
 * Holds four floats with the same byte scheme as Vec3DotNET, with w appended. Write and Read move
 * 16 bytes in the order x, y, z, w, and Deserialize throws EndOfStreamException if the array is
 * shorter than that.
 */
namespace daltaRio {

    public class Vec4DotNET : System.IDisposable
	{
		public Vec4DotNET()
		{
			_x = 0.0f;
			_y = 0.0f;
			_z = 0.0f;
			_w = 0.0f;
		}

        public Vec4DotNET(float x, float y, float z, float w)
        {
            _x = x;
            _y = y;
            _z = z;
            _w = w;
        }

        public void Write(System.IO.BinaryWriter writer)
        {
            writer.Write(_x);
            writer.Write(_y);
            writer.Write(_z);
            writer.Write(_w);
        }

        public void Read(System.IO.BinaryReader reader)
        {
            _x = reader.ReadSingle();
            _y = reader.ReadSingle();
            _z = reader.ReadSingle();
            _w = reader.ReadSingle();
        }
    

        public static object Deserialize(byte[] data)
        {
            Vec4DotNET value = new Vec4DotNET();
            value.Read(new System.IO.BinaryReader(new System.IO.MemoryStream(data)));
            return value;
        }

        public static byte[] Serialize(object customType)
        {
            // If customType is not a Vec4DotNET, the as-cast yields null and Write throws
            // NullReferenceException; otherwise ToArray returns the 16 bytes written.
            var memoryStream = new System.IO.MemoryStream();
            (customType as Vec4DotNET).Write(new System.IO.BinaryWriter(memoryStream));
            return memoryStream.ToArray();
        }

        public void set(float x, float y, float z, float w)
        {
            _x = x;
            _y = y;
            _z = z;
            _w = w;
        }
        public float getX()
        {
            return _x;
        }
        public float getY()
        {
            return _y;
        }
        public float getZ()
        {
            return _z;
        }
        public float getW()
        {
            return _w;
        }
        float _x;
        float _y;
        float _z;
        float _w;

        /// <summary>
        /// Dispose(bool) is empty, so Dispose only suppresses finalization and the values stay
        /// readable afterwards.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
} 
