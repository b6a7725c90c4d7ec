/*
 * Stores a scale pivot, a podium offset and a scale factor, and converts them to and from bytes as
 * two Vec3 records followed by one 32-bit float. Deserialize fills every field, replacing the
 * constructor defaults.
 */
using System;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace daltaRio
{
public class MiniModelInfoDotNET : IDisposable
{
	private Vec3DotNET _scalePivot;
	private Vec3DotNET _podiumOffset;
	private float _scale;

	public MiniModelInfoDotNET()
	{
		_scalePivot = null;
		_podiumOffset = null;
		// 0.25 holds only until a value is assigned or deserialized. Serialize needs _scalePivot
		// and _podiumOffset to be set, and the constructor leaves both null.
		_scale = 0.25F;
	}

	public static object Deserialize(byte[] data)
	{
		var miniModelInfo = new MiniModelInfoDotNET();
		BinaryReader binaryReader = new BinaryReader(new MemoryStream(data));
		miniModelInfo._scalePivot = new Vec3DotNET();
		miniModelInfo._scalePivot.Read(binaryReader);
		miniModelInfo._podiumOffset = new Vec3DotNET();
		miniModelInfo._podiumOffset.Read(binaryReader);
		// The scale is read last, matching the order in Serialize, and takes four bytes in the
		// stream.
		miniModelInfo._scale = binaryReader.ReadSingle();
		return miniModelInfo;
	}

	public static byte[] Serialize(object customType)
	{
		var memoryStream = new MemoryStream();
		BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
		var miniModelInfo = customType as MiniModelInfoDotNET;
		miniModelInfo._scalePivot.Write(binaryWriter);
		miniModelInfo._podiumOffset.Write(binaryWriter);
		binaryWriter.Write(miniModelInfo._scale);
		return memoryStream.ToArray();
	}

	public Vec3DotNET ScalePivot
	{
		get
		{
			return _scalePivot;
		}
		set
		{
			_scalePivot = value;
		}
	}

	public Vec3DotNET PodiumOffset
	{
		get
		{
			return _podiumOffset;
		}
		set
		{
			_podiumOffset = value;
		}
	}

	public float Scale
	{
		get
		{
			return _scale;
		}
		set
		{
			_scale = value;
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
