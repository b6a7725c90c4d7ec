/*
 * Holds a basis matrix, an offset direction, the points _p1 and _p2, and two reference point
 * pairs, each pair with its own flag, and converts all of it to and from a flat byte array.
 * Deserialize and Serialize walk the fields in the same fixed order and read or write every Vec3
 * and the matrix whatever the flags say. The layout therefore never depends on the flag values.
 * The properties only expose the fields, so callers can build or inspect an instance between the
 * two conversions.
 */
using System;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace daltaRio
{
public class DistLabelInfoDotNET : IDisposable
{
	private MatrixDotNET _basisMat;
	private Vec3DotNET _offsetDir;
	private Vec3DotNET _p1;
	private Vec3DotNET _p2;
	/// <summary>
	/// _hasRef1 and _hasRef2 are stored and round-tripped next to their pairs, but nothing in this
	/// class reads them to decide what gets written.
	/// </summary>
	private bool _hasRef1;
	private Vec3DotNET _p1Ref1;
	private Vec3DotNET _p2Ref1;
	private bool _hasRef2;
	private Vec3DotNET _p1Ref2;
	private Vec3DotNET _p2Ref2;
	
	/// <summary>
	/// Every reference field starts null, so Serialize on a fresh instance throws until the matrix
	/// and all six Vec3 fields have been assigned.
	/// </summary>
	public DistLabelInfoDotNET()
	{
		_basisMat = null;
		_offsetDir = null;
		_p1 = null;
		_p2 = null;
		_hasRef1 = false;
		_p1Ref1 = null;
		_p2Ref1 = null;
		_hasRef2 = false;
		_p1Ref2 = null;
		_p2Ref2 = null;
	}

	/// <summary>
	/// Reads in this order: basis matrix, offset direction, _p1, _p2, flag, ref-1 pair, flag, ref-2
	/// pair. This order must stay the mirror of Serialize. A new Vec3 is created for every pair
	/// even when its flag is false, because the pair's bytes are always present in the stream.
	/// </summary>
	public static object Deserialize(byte[] data)
	{
		DistLabelInfoDotNET distLabelInfo = new DistLabelInfoDotNET();
		BinaryReader binaryReader = new BinaryReader(new MemoryStream(data));
		distLabelInfo._basisMat = new MatrixDotNET();
		distLabelInfo._basisMat.Read(binaryReader);
		distLabelInfo._offsetDir = new Vec3DotNET();
		distLabelInfo._offsetDir.Read(binaryReader);
		distLabelInfo._p1 = new Vec3DotNET();
		distLabelInfo._p1.Read(binaryReader);
		distLabelInfo._p2 = new Vec3DotNET();
		distLabelInfo._p2.Read(binaryReader);
		distLabelInfo._hasRef1 = binaryReader.ReadBoolean();
		distLabelInfo._p1Ref1 = new Vec3DotNET();
		distLabelInfo._p1Ref1.Read(binaryReader);
		distLabelInfo._p2Ref1 = new Vec3DotNET();
		distLabelInfo._p2Ref1.Read(binaryReader);
		distLabelInfo._hasRef2 = binaryReader.ReadBoolean();
		distLabelInfo._p1Ref2 = new Vec3DotNET();
		distLabelInfo._p1Ref2.Read(binaryReader);
		distLabelInfo._p2Ref2 = new Vec3DotNET();
		distLabelInfo._p2Ref2.Read(binaryReader);
		return distLabelInfo;
	}

	/// <summary>
	/// The as-cast turns a null or differently typed argument into null, so the first member access
	/// throws NullReferenceException. Every reference field must also be non-null. The result is
	/// only the bytes as written, with no length prefix or marker in front.
	/// </summary>
	public static byte[] Serialize(object customType)
	{
		var memoryStream = new MemoryStream();
		BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
		var distLabelInfo = customType as DistLabelInfoDotNET;

		distLabelInfo._basisMat.Write(binaryWriter);
		distLabelInfo._offsetDir.Write(binaryWriter);
		distLabelInfo._p1.Write(binaryWriter);
		distLabelInfo._p2.Write(binaryWriter);
		binaryWriter.Write(distLabelInfo._hasRef1);
		distLabelInfo._p1Ref1.Write(binaryWriter);
		distLabelInfo._p2Ref1.Write(binaryWriter);
		binaryWriter.Write(distLabelInfo._hasRef2);
		distLabelInfo._p1Ref2.Write(binaryWriter);
		distLabelInfo._p2Ref2.Write(binaryWriter);
		return memoryStream.ToArray();
	}

	public MatrixDotNET BasisMat
	{
		get
		{
			return _basisMat;
		}
		set
		{
			_basisMat = value;
		}
	}

	public Vec3DotNET OffsetDir
	{
		get
		{
			return _offsetDir;
		}
		set
		{
			_offsetDir = value;
		}
	}

	public Vec3DotNET P1
	{
		get
		{
			return _p1;
		}
		set
		{
			_p1 = value;
		}
	}

	public Vec3DotNET P2
	{
		get
		{
			return _p2;
		}
		set
		{
			_p2 = value;
		}
	}

	public bool HasRef1
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return _hasRef1;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			_hasRef1 = value;
		}
	}

	public Vec3DotNET P1Ref1
	{
		get
		{
			return _p1Ref1;
		}
		set
		{
			_p1Ref1 = value;
		}
	}

	public Vec3DotNET P2Ref1
	{
		get
		{
			return _p2Ref1;
		}
		set
		{
			_p2Ref1 = value;
		}
	}

	public bool HasRef2
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return _hasRef2;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			_hasRef2 = value;
		}
	}

	public Vec3DotNET P1Ref2
	{
		get
		{
			return _p1Ref2;
		}
		set
		{
			_p1Ref2 = value;
		}
	}

	public Vec3DotNET P2Ref2
	{
		get
		{
			return _p2Ref2;
		}
		set
		{
			_p2Ref2 = value;
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// The body is empty, so disposing releases nothing and Dispose() only suppresses finalization.
	/// A subclass can override this to add cleanup.
	/// </summary>
	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
	}
}
}
