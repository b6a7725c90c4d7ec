/*
 * Holds a flat float array of vectors, three floats each, and converts it to and from a byte
 * stream. Write emits a 32-bit count followed by three floats per vector; Read checks that count
 * and then replaces the contents with the floats it reads. Serialize and Deserialize wrap these in
 * MemoryStream byte arrays; for example, two vectors take 4 + 24 = 28 bytes.
 */
using System;

namespace daltaRio
{
    public class Vec3ArrayDotNET : IDisposable
    {
        /// <summary>
        /// Number of vectors; _floatArray holds three times as many floats.
        /// </summary>
        private int _numVec3s;
        private float[] _floatArray = null;

        public Vec3ArrayDotNET()
        {
            _floatArray = null;
            _numVec3s = 0;
        }
        
        public void Write(System.IO.BinaryWriter writer)
        {
            // BinaryWriter writes the count as a little-endian Int32; an empty array writes only a
            // zero count.
            writer.Write(_numVec3s);

            int count = _numVec3s * 3;
            int index = 0;
            if (index < count)
            {
                do
                {
                    writer.Write(_floatArray[index]);
                    index = index + 1;
                }
                while (index < count);
            }
        }
        public void Read(System.IO.BinaryReader reader)
        {
            int numVec3s = reader.ReadInt32();
            // The upper limit keeps numVec3s * 3 within int range: 715827882 * 3 = 2147483646
            // fits, while 715827883 would overflow.
            if (numVec3s < 0 || numVec3s > int.MaxValue / 3)
            {
                throw new System.IO.InvalidDataException("Invalid number of vectors in stream.");
            }

            System.IO.Stream stream = reader.BaseStream;
            // For seekable streams, a count larger than the bytes left fails before any
            // allocation; for example, a count of 10 needs 120 bytes. Unseekable streams rely on
            // ReadSingle throwing at the end instead.
            if (stream != null && stream.CanSeek && (long)numVec3s * 3 * sizeof(float) > stream.Length - stream.Position)
            {
                throw new System.IO.EndOfStreamException();
            }

            // State changes only after both checks, so a rejected header leaves the old contents
            // in place. If the stream ends during the loop, the new count is kept with a partly
            // filled array.
            _numVec3s = numVec3s;

            int count = _numVec3s * 3;
            _floatArray = new float[count];
            int index = 0;
            if (index < count)
            {
                do
                {
                    ref var element = ref _floatArray[index];
                    element = reader.ReadSingle();
                    index = index + 1;
                }
                while (index < count);
            }
        }
        /// <summary>
        /// data must hold bytes in the format Write produces; bad input raises the exceptions that
        /// Read throws.
        /// </summary>
        public static object Deserialize(byte[] data)
        {
            Vec3ArrayDotNET value = new Vec3ArrayDotNET();
            value.Read(new System.IO.BinaryReader(new System.IO.MemoryStream(data)));
            return value;
        }

        public static byte[] Serialize(object customType)
        {
            // customType must be a Vec3ArrayDotNET: the as-cast gives null for any other object,
            // and calling Write on null throws NullReferenceException.
            var memoryStream = new System.IO.MemoryStream();
            (customType as Vec3ArrayDotNET).Write(new System.IO.BinaryWriter(memoryStream));
            return memoryStream.ToArray();
        }

        public int getNumVec3s()
        {
            return _numVec3s;
        }

        /// <summary>
        /// Nothing to release; the array lives in managed memory.
        /// </summary>
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
        }
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize((object)this);
        }
    }
}
