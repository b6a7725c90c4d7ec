/*
 * Carries one event: an event type plus whatever payload the chosen constructor supplies, such as
 * an id, float values, a flag, a string, a unique id, or one of the info objects. Every
 * constructor first calls resetAll, so the fields it doesn't set keep fixed defaults, and then
 * stores its arguments. The getters return the fields unchanged. Only the string, flag, matrix,
 * float, Vec4 and Vec3-array fields can change after construction, through the set methods. This
 * class does no serialization itself; the info objects keep their own byte conversions.
 */
using System;
using System.Drawing.Design;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace daltaRio
{
public class PhotonEventDotNET : IDisposable
{
	private int _evtType;
	private int _id;
	private string _strValue;
	private float _x;
	private float _y;
	private float _z;
	private float _x2;
	private float _y2;
	private float _z2;
	private bool _boolValue;
	private SectionInfoDotNET _sectionInfo;
	private DistLabelInfoDotNET _distLabelInfo;
	private int _uniqueId;
	private Markup3DDotNET _markup3D;
	private MiniModelInfoDotNET _miniModelInfo;
	private IdListDotNET _idListInfo;
	private int _intValue;
	private MatrixDotNET _matrix;
	private float _floatValue;
	private Vec4DotNET _vec4Value;
	private Vec3ArrayDotNET _vec3Array;

	/// <summary>
	/// Sets both _x, _y, _z and _x2, _y2, _z2; the overload with three floats below leaves _x2, _y2
	/// and _z2 at 0.
	/// </summary>
	public PhotonEventDotNET(int evtType, int id, float x, float y, float z, float x2, float y2, float z2)
	{
		resetAll();
		_evtType = evtType;
		_id = id;
		_x = x;
		_y = y;
		_z = z;
		_x2 = x2;
		_y2 = y2;
		_z2 = z2;
	}

	public PhotonEventDotNET(int evtType, int id, float x, float y, float z)
	{
		resetAll();
		_evtType = evtType;
		_id = id;
		_x = x;
		_y = y;
		_z = z;
	}

	public PhotonEventDotNET(int evtType, int id, [MarshalAs(UnmanagedType.U1)] bool bValue)
	{
		resetAll();
		_evtType = evtType;
		_id = id;
		_boolValue = bValue;
	}

	/// <summary>
	/// Overload resolution matters here. A call like new PhotonEventDotNET(t, i, 2f) lands here and
	/// sets _x, while an int third argument such as 2 picks the uniqueId overload and leaves _x at
	/// 0.
	/// </summary>
	public PhotonEventDotNET(int evtType, int id, float x)
	{
		resetAll();
		_evtType = evtType;
		_id = id;
		_x = x;
	}

	public PhotonEventDotNET(int evtType, int id, int uniqueId)
	{
		resetAll();
		_evtType = evtType;
		_id = id;
		_uniqueId = uniqueId;
	}

	public PhotonEventDotNET(int evtType, int id)
	{
		resetAll();
		_evtType = evtType;
		_id = id;
	}

	/// <summary>
	/// No id is passed, so _id stays at the -1 set by resetAll.
	/// </summary>
	public PhotonEventDotNET(int evtType, string strValue)
	{
		resetAll();
		_evtType = evtType;
		_strValue = strValue;
	}

	public PhotonEventDotNET(int evtType, int id, Markup3DDotNET markup3D, int uniqueId)
	{
		resetAll();
		_evtType = evtType;
		_id = id;
		_uniqueId = uniqueId;
		_markup3D = markup3D;
	}

	public PhotonEventDotNET(int evtType, int id, DistLabelInfoDotNET distLabelInfo, int uniqueId)
	{
		resetAll();
		_evtType = evtType;
		_id = id;
		_distLabelInfo = distLabelInfo;
		_uniqueId = uniqueId;
	}

	public PhotonEventDotNET(int evtType, int id, IdListDotNET idList)
	{
		resetAll();
		_evtType = evtType;
		_id = id;
		_idListInfo = idList;
	}

	public PhotonEventDotNET(int evtType, int id, MiniModelInfoDotNET miniModelInfo)
	{
		resetAll();
		_evtType = evtType;
		_id = id;
		_miniModelInfo = miniModelInfo;
	}

	public PhotonEventDotNET(int evtType, int id, SectionInfoDotNET sectionInfo)
	{
		resetAll();
		_evtType = evtType;
		_id = id;
		_sectionInfo = sectionInfo;
	}

	/// <summary>
	/// This is the only constructor that sets _intValue; every other one leaves it at 0.
	/// </summary>
	public PhotonEventDotNET(int evtType, int id, string strValue, [MarshalAs(UnmanagedType.U1)] bool bValue, int iValue)
	{
		resetAll();
		_evtType = evtType;
		_id = id;
		_strValue = strValue;
		_boolValue = bValue;
		_intValue = iValue;
	}

	/// <summary>
	/// The setters don't call resetAll, so they change one field and keep whatever the constructor
	/// stored.
	/// </summary>
	public void setStringValue(string strValue)
	{
		_strValue = strValue;
	}

	public void setBoolValue([MarshalAs(UnmanagedType.U1)] bool bValue)
	{
		_boolValue = bValue;
	}

	public void setMatrix(MatrixDotNET matrix)
	{
		_matrix = matrix;
	}

	public MatrixDotNET getMatrix()
	{
		return _matrix;
	}

	public void setFloatValue(float value)
	{
		_floatValue = value;
	}

	public float getFloatValue()
	{
		return _floatValue;
	}

	public void setVec4Value(Vec4DotNET value)
	{
		_vec4Value = value;
	}

	public Vec4DotNET getVec4Value()
	{
		return _vec4Value;
	}

	public void setVec3Array(Vec3ArrayDotNET value)
	{
		_vec3Array = value;
	}

	public Vec3ArrayDotNET getVec3Array()
	{
		return _vec3Array;
	}

	public string getStringValue()
	{
		return _strValue;
	}

	public SectionInfoDotNET getSectionInfo()
	{
		return _sectionInfo;
	}

	public DistLabelInfoDotNET getDistLabelInfo()
	{
		return _distLabelInfo;
	}

	public Markup3DDotNET getMarkup3D()
	{
		return _markup3D;
	}

	public MiniModelInfoDotNET getMiniModelInfo()
	{
		return _miniModelInfo;
	}

	public IdListDotNET getIdListInfo()
	{
		return _idListInfo;
	}

	public int getUniqueId()
	{
		return _uniqueId;
	}

	public int getEventType()
	{
		return _evtType;
	}

	public int getId()
	{
		return _id;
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

	public float getX2()
	{
		return _x2;
	}

	public float getY2()
	{
		return _y2;
	}

	public float getZ2()
	{
		return _z2;
	}

	/// <summary>
	/// MarshalAs U1 makes the returned bool cross interop as a single byte.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool getBoolValue()
	{
		return _boolValue;
	}

	public int getIntValue()
	{
		return _intValue;
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Sets _evtType, _id and _uniqueId to -1, which differs from a real 0; numbers and the flag to
	/// zero or false; and the string and every object field to null. Calling it after construction
	/// would also wipe the event type.
	/// </summary>
	protected void resetAll()
	{
		_evtType = -1;
		_id = -1;
		_strValue = null;
		_x = 0F;
		_y = 0F;
		_z = 0F;
		_x2 = 0F;
		_y2 = 0F;
		_z2 = 0F;
		_boolValue = false;
		_sectionInfo = null;
		_distLabelInfo = null;
		_uniqueId = -1;
		_markup3D = null;
		_miniModelInfo = null;
		_idListInfo = null;
		_intValue = 0;
		_matrix = null;
		_floatValue = 0F;
		_vec4Value = null;
		_vec3Array = null;
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
	}
}
}
