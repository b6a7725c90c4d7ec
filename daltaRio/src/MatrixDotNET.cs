namespace daltaRio {

    /// <summary>
    /// A 4x4 float matrix that travels between sessions as bytes, row by row.
    /// </summary>
    public class MatrixDotNET : System.IDisposable
    {
        private float[] _values;

        public MatrixDotNET()
        {
            _values = new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
        }

        /// <summary>
        /// Writes 64 bytes in row order; Read must keep the same order to round-trip.
        /// </summary>
        public void Write(System.IO.BinaryWriter writer)
        {
            for (int i = 0; i < 16; i++)
            {
                writer.Write(_values[i]);
            }
        }

        public void Read(System.IO.BinaryReader reader)
        {
            for (int i = 0; i < 16; i++)
            {
                _values[i] = reader.ReadSingle();
            }
        }

        public static object Deserialize(byte[] data)
        {
            MatrixDotNET matrix = new MatrixDotNET();
            matrix.Read(new System.IO.BinaryReader(new System.IO.MemoryStream(data)));
            return matrix;
        }

        public static byte[] Serialize(object customType)
        {
            var memoryStream = new System.IO.MemoryStream();
            (customType as MatrixDotNET).Write(new System.IO.BinaryWriter(memoryStream));
            return memoryStream.ToArray();
        }

        public void Dispose()
        {
        }
    }
}
