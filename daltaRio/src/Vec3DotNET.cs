/*
 * Holds a three-component float vector that property grids can expand through
 * ExpandableObjectConverter. Write and Read use the fixed order x, y, z as 4-byte singles, and
 * Serialize and Deserialize wrap them over a byte array, so one vector always takes 12 bytes.
 */
namespace daltaRio {

    [System.ComponentModel.TypeConverter(
		typeof(System.ComponentModel.ExpandableObjectConverter)
		)]
	public class Vec3DotNET : System.IDisposable
	{
		// members for the user API
		/// <summary>
		///  Returns a string representation of the vector
		/// </summary>
		public override string ToString()
		{
			// Each float is formatted with the current culture, so (1.5, 2, 3) gives "(1.5; 2; 3)"
			// or "(1,5; 2; 3)", and the semicolons keep the parts apart either way.
			return "(" + _x + "; " + _y + "; " + _z + ")";
		}

		public Vec3DotNET()
		{
			_x = 0.0f;
			_y = 0.0f;
			_z = 0.0f;
		}

        public Vec3DotNET(float x, float y, float z)
        {
            _x = x;
            _y = y;
            _z = z;
        }

        public void Write(System.IO.BinaryWriter writer)
        {
            writer.Write(_x);
            writer.Write(_y);
            writer.Write(_z);
        }

        public void Read(System.IO.BinaryReader reader)
        {
            _x = reader.ReadSingle();
            _y = reader.ReadSingle();
            _z = reader.ReadSingle();
        }
    

        public static object Deserialize(byte[] data)
        {
            Vec3DotNET value = new Vec3DotNET();
            // Needs at least 12 bytes: a shorter array makes ReadSingle throw
            // EndOfStreamException, and any bytes past the twelfth are ignored.
            value.Read(new System.IO.BinaryReader(new System.IO.MemoryStream(data)));
            return value;
        }

        public static byte[] Serialize(object customType)
        {
            // If customType is not a Vec3DotNET, the as-cast gives null and the Write call throws
            // NullReferenceException.
            var memoryStream = new System.IO.MemoryStream();
            (customType as Vec3DotNET).Write(new System.IO.BinaryWriter(memoryStream));
            return memoryStream.ToArray();
        }

        public void set(float x, float y, float z)
        {
            _x = x;
            _y = y;
            _z = z;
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
        float _x;
        float _y;
        float _z;

        // The getters and setters with target names are to support some ugly bindings.
        public float X
        {
            // X, Y and Z share the fields behind getX, getY, getZ and set, so a change through
            // either path is seen by the other.
            get
            {
                return _x;
            }
            set
            {
                _x = value;
            }
        }

        public float Y
        {
            get
            {
                return _y;
            }
            set
            {
                _y = value;
            }
        }

        public float Z
        {
            get
            {
                return _z;
            }
            set
            {
                _z = value;
            }
        }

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
