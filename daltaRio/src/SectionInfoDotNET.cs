/*
 * Holds two mode values, a plane and two outline-plane Vec4s, a model matrix, a normal, an offset,
 * a state and a mini-model flag, and converts them to and from bytes. Deserialize and Serialize
 * walk the same fixed order, so a new field must be added at the same position in both. The
 * properties expose each field, so callers can build or inspect an instance between conversions.
 */
using System;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace daltaRio
{
public class SectionInfoDotNET : IDisposable
{
	private int _mode;
	private Vec4DotNET _plane;
	private Vec4DotNET _outlinePlaneStart;
	private Vec4DotNET _outlinePlaneEnd;
	private MatrixDotNET _modelMatrix;
	private Vec3DotNET _normal;
	private int _sectionPlaneMode;
	private float _offset;
	private int _state;
	private bool _isMiniModelSection;

	/// <summary>
	/// _mode and _sectionPlaneMode default to 1 and _state to 0. The Vec4, matrix and Vec3 fields
	/// start null, so Serialize throws on a fresh instance until all five have been assigned.
	/// </summary>
	public SectionInfoDotNET()
	{
		_mode = 1;
		_plane = null;
		_outlinePlaneStart = null;
		_outlinePlaneEnd = null;
		_modelMatrix = null;
		_normal = null;
		_sectionPlaneMode = 1;
		_offset = 0F;
		_state = 0;
		_isMiniModelSection = false;
	}

	public static object Deserialize(byte[] data)
	{
		SectionInfoDotNET sectionInfo = new SectionInfoDotNET();
		BinaryReader binaryReader = new BinaryReader(new MemoryStream(data));
		// Layout: int mode, three Vec4 records, matrix, Vec3, int plane mode, float offset, int
		// state, then a one-byte flag. BinaryWriter writes each int and float as four
		// little-endian bytes and the bool as one byte, and BinaryReader reads them back the same
		// way.
		sectionInfo._mode = binaryReader.ReadInt32();
		sectionInfo._plane = new Vec4DotNET();
		sectionInfo._plane.Read(binaryReader);
		sectionInfo._outlinePlaneStart = new Vec4DotNET();
		sectionInfo._outlinePlaneStart.Read(binaryReader);
		sectionInfo._outlinePlaneEnd = new Vec4DotNET();
		sectionInfo._outlinePlaneEnd.Read(binaryReader);
		sectionInfo._modelMatrix = new MatrixDotNET();
		sectionInfo._modelMatrix.Read(binaryReader);
		sectionInfo._normal = new Vec3DotNET();
		sectionInfo._normal.Read(binaryReader);
		sectionInfo._sectionPlaneMode = binaryReader.ReadInt32();
		sectionInfo._offset = binaryReader.ReadSingle();
		sectionInfo._state = binaryReader.ReadInt32();
		// This is the last value read; any bytes after it are left unread.
		sectionInfo._isMiniModelSection = binaryReader.ReadBoolean();
		return sectionInfo;
	}

	public static byte[] Serialize(object customType)
	{
		var memoryStream = new MemoryStream();
		BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
		// The as-cast turns a null or non-SectionInfoDotNET argument into null, so the first field
		// access throws NullReferenceException.
		SectionInfoDotNET sectionInfo = customType as SectionInfoDotNET;
		binaryWriter.Write(sectionInfo._mode);
		sectionInfo._plane.Write(binaryWriter);
		sectionInfo._outlinePlaneStart.Write(binaryWriter);
		sectionInfo._outlinePlaneEnd.Write(binaryWriter);
		sectionInfo._modelMatrix.Write(binaryWriter);
		sectionInfo._normal.Write(binaryWriter);
		binaryWriter.Write(sectionInfo._sectionPlaneMode);
		binaryWriter.Write(sectionInfo._offset);
		binaryWriter.Write(sectionInfo._state);
		binaryWriter.Write(sectionInfo._isMiniModelSection);
		return memoryStream.ToArray();
	}

	public int Mode
	{
		get
		{
			return _mode;
		}
		set
		{
			_mode = value;
		}
	}

	public Vec4DotNET Plane
	{
		get
		{
			return _plane;
		}
		set
		{
			_plane = value;
		}
	}

	public Vec4DotNET OutlinePlaneStart
	{
		get
		{
			return _outlinePlaneStart;
		}
		set
		{
			_outlinePlaneStart = value;
		}
	}

	public Vec4DotNET OutlinePlaneEnd
	{
		get
		{
			return _outlinePlaneEnd;
		}
		set
		{
			_outlinePlaneEnd = value;
		}
	}

	public MatrixDotNET ModelMatrix
	{
		get
		{
			return _modelMatrix;
		}
		set
		{
			_modelMatrix = value;
		}
	}

	public Vec3DotNET Normal
	{
		get
		{
			return _normal;
		}
		set
		{
			_normal = value;
		}
	}

	public int SectionPlaneMode
	{
		get
		{
			return _sectionPlaneMode;
		}
		set
		{
			_sectionPlaneMode = value;
		}
	}

	public float Offset
	{
		get
		{
			return _offset;
		}
		set
		{
			_offset = value;
		}
	}

	public int State
	{
		get
		{
			return _state;
		}
		set
		{
			_state = value;
		}
	}

	public bool IsMiniModelSection
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return _isMiniModelSection;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			_isMiniModelSection = value;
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
