/*
 * Wraps an int array together with a separate element count, and converts it to and from bytes as
 * a 32-bit count followed by that many 32-bit values. Serialize fetches each element through
 * GetValueAt, so the stored count decides how many values are written, not the array's length.
 */
using System;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace daltaRio
{
public class IdListDotNET : IDisposable
{
	private int[] _intArray;
	private int _intArraySize;

	public IdListDotNET()
	{
		_intArray = null;
		_intArraySize = 0;
	}

	public static object Deserialize(byte[] data)
	{
		var idListInfo = new IdListDotNET();
		BinaryReader binaryReader = new BinaryReader(new MemoryStream(data));
		// A count of zero or below leaves the array null, but the count itself, even a negative
		// one, is still stored in _intArraySize.
		int count = binaryReader.ReadInt32();
		idListInfo._intArraySize = count;
		if (count > 0)
		{
			Stream baseStream = binaryReader.BaseStream;
			// Checks the count against the remaining bytes divided by four before allocating. A
			// large count in short data then fails with EndOfStreamException instead of allocating
			// a huge array. Example: with 8 bytes left, a count of up to 2 passes.
			if (count > (baseStream.Length - baseStream.Position) / sizeof(int))
			{
				throw new EndOfStreamException();
			}
			var array = new int[count];
			int num = 0;
			if (0 < count)
			{
				do
				{
					array[num] = binaryReader.ReadInt32();
					num = num + 1;
				}
				while (num < idListInfo._intArraySize);
			}
			idListInfo._intArray = array;
		}
		return idListInfo;
	}

	public static byte[] Serialize(object customType)
	{
		var memoryStream = new MemoryStream();
		BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
		IdListDotNET idListInfo = customType as IdListDotNET;
		binaryWriter.Write(idListInfo._intArraySize);
		if (idListInfo._intArraySize > 0)
		{
			int num = 0;
			if (0 < idListInfo._intArraySize)
			{
				do
				{
					binaryWriter.Write(idListInfo.GetValueAt(num));
					num = num + 1;
				}
				while (num < idListInfo._intArraySize);
			}
		}
		return memoryStream.ToArray();
	}

	/// <summary>
	/// Returns 0 when pos is not below the count or when the array is null; otherwise it indexes
	/// the array directly. ArraySize must therefore not exceed the length of TheArray.
	/// </summary>
	public int GetValueAt(int pos)
	{
		if (pos < _intArraySize)
		{
			int[] intArray = _intArray;
			if (!ReferenceEquals(intArray, null))
			{
				return intArray[pos];
			}
		}
		return 0;
	}

	public int[] TheArray
	{
		get
		{
			return _intArray;
		}
		set
		{
			_intArray = value;
		}
	}

	public int ArraySize
	{
		get
		{
			return _intArraySize;
		}
		set
		{
			_intArraySize = value;
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
	}
}
}
