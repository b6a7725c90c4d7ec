/*
 * Holds a mode flag, a transformation matrix, and an optional width, Vec4 color and Vec3 array,
 * and converts them to and from bytes. After the matrix, a presence flag records whether _line is
 * set, and only then do the width, color and line follow. When Deserialize reads a record with no
 * line, width keeps its 0.1 default and color and line stay null.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace daltaRio
{
public class Markup3DDotNET : IDisposable
{
	private bool _markupIsInMiniModelMode;
	private MatrixDotNET _transformation;
	private float _width;
	private Vec4DotNET _color;
	private Vec3ArrayDotNET _line;

	public Markup3DDotNET()
	{
		_markupIsInMiniModelMode = false;
		_transformation = null;
		// 0.1 is the width that a deserialized instance keeps when its record carries no line.
		_width = 0.1F;
		_color = null;
		_line = null;
	}

	public static object Deserialize(byte[] data)
	{
		var binaryReader = new BinaryReader(new MemoryStream(data));
		var markup3D = new Markup3DDotNET();
		markup3D._markupIsInMiniModelMode = binaryReader.ReadBoolean();
		markup3D._transformation = new MatrixDotNET();
		markup3D._transformation.Read(binaryReader);
		// This must mirror the flag written by Serialize; when it is false, the record ends right
		// after the matrix.
		if (binaryReader.ReadBoolean())
		{
			markup3D._width = binaryReader.ReadSingle();
			markup3D._color = new Vec4DotNET();
			markup3D._color.Read(binaryReader);
			markup3D._line = new Vec3ArrayDotNET();
			markup3D._line.Read(binaryReader);
		}
		return markup3D;
	}

	public static byte[] Serialize(object customType)
	{
		var memoryStream = new MemoryStream();
		BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
		Markup3DDotNET markup3D = customType as Markup3DDotNET;
		binaryWriter.Write(markup3D._markupIsInMiniModelMode);
		markup3D._transformation.Write(binaryWriter);
		// _line alone decides the flag. A set line therefore requires a non-null color, and a
		// color set without a line is not written.
		if (markup3D._line != null)
		{
			binaryWriter.Write(true);
			binaryWriter.Write(markup3D._width);
			markup3D._color.Write(binaryWriter);
			markup3D._line.Write(binaryWriter);
		}
		else
		{
			binaryWriter.Write(false);
		}
		return memoryStream.ToArray();
	}

	public MatrixDotNET Transformation
	{
		get
		{
			return _transformation;
		}
		set
		{
			_transformation = value;
		}
	}

	public Vec4DotNET Color
	{
		get
		{
			return _color;
		}
		set
		{
			_color = value;
		}
	}

	public float Width
	{
		get
		{
			return _width;
		}
		set
		{
			_width = value;
		}
	}

	public bool MarkupIsInMiniModelMode
	{
		// MarshalAs U1 makes this bool cross interop as a single byte.
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return _markupIsInMiniModelMode;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			_markupIsInMiniModelMode = value;
		}
	}

	public Vec3ArrayDotNET Line
	{
		get
		{
			return _line;
		}
		set
		{
			_line = value;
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
