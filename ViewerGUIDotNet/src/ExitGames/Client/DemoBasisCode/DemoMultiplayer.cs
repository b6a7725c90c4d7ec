/*
 * Hand-written binary round trip for a sample nested type. Serialize writes Id0, then the
 * sub-object's float, length-prefixed string and Int32, then Id2. Deserialize reads the same
 * fields in the same order, so any change to field order or types must be made on both sides.
 */
using Photon.Realtime;
using ExitGames.Client.Photon;
using System.IO;

namespace ExitGames.Client.DemoBasisCode
{
	public class MyDummySubType
	{
		public float _float { get; set; }
		public string _string { get; set; }
		public int _int { get; set; }

		public void Write ( BinaryWriter writer )
		{
			writer.Write ( _float );
			writer.Write ( _string );
			writer.Write ( _int );
		}

		public void Read ( BinaryReader reader )
		{
			_float = reader.ReadSingle ();
			_string = reader.ReadString ();
			_int = reader.ReadInt32 ();
		}
	}

	public class MyDummyType
	{
		public byte Id0 { get; set; }
		public MyDummySubType _subType { get; set; }
		public byte Id2 { get; set; }

		/// <summary>
		/// A short or malformed array makes the reader throw EndOfStreamException partway through.
		/// </summary>
		public static object Deserialize ( byte [] data )
		{
			MyDummyType result = new MyDummyType ();

			using ( MemoryStream memStream = new MemoryStream ( data ) )
			{
				using ( BinaryReader reader = new BinaryReader ( memStream ) )
				{
					result.Id0 = reader.ReadByte ();
					result._subType = new MyDummySubType ();
					result._subType.Read ( reader );
					result.Id2 = reader.ReadByte ();
				}
			}
			return result;
		}

		public static byte [] Serialize ( object customType )
		{
			// The cast throws InvalidCastException for any other type, and a null _subType fails
			// at the Write call below.
			MyDummyType c = ( MyDummyType ) customType;
			byte [] bytes = null;
			using ( MemoryStream memStream = new MemoryStream () )
			{
				using ( BinaryWriter writer = new BinaryWriter ( memStream ) )
				{
					writer.Write ( c.Id0 );
					c._subType.Write ( writer );
					writer.Write ( c.Id2 );
				}
				// ToArray still works after the writer has flushed and closed the stream.
				bytes = memStream.ToArray ();
			}
			return bytes;
		}
	}
}
