/*
 * Carries an event type with an optional string, flag or int, chosen by which constructor is
 * called. No field changes after construction, and Dispose releases nothing.
 */
using System;
using System.Drawing.Design;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace daltaRio
{
public class VppEventDotNET : IDisposable
{
	private int _evtType;
	private string _strValue;
	private bool _boolValue;
	private int _intValue;

	/// <summary>
	/// Defaults depend on the overload: constructors without an int store -1, those without a
	/// string store null, and only the bool overload sets the flag. Example: VppEventDotNET(4, "x")
	/// gives getIntValue -1 and getBoolValue false.
	/// </summary>
	public VppEventDotNET(int evtType, int iValue)
	{
		_evtType = evtType;
		_strValue = null;
		_boolValue = false;
		_intValue = iValue;
	}

	public VppEventDotNET(int evtType, [MarshalAs(UnmanagedType.U1)] bool bValue)
	{
		_evtType = evtType;
		_strValue = null;
		_boolValue = bValue;
		_intValue = -1;
	}

	public VppEventDotNET(int evtType)
	{
		_evtType = evtType;
		_strValue = null;
		_boolValue = false;
		_intValue = -1;
	}

	public VppEventDotNET(int evtType, string strValue, int iValue)
	{
		_evtType = evtType;
		_strValue = strValue;
		_boolValue = false;
		_intValue = iValue;
	}

	public VppEventDotNET(int evtType, string strValue)
	{
		_evtType = evtType;
		_strValue = strValue;
		_boolValue = false;
		_intValue = -1;
	}

	public string getStringValue()
	{
		return _strValue;
	}

	public int getEventType()
	{
		return _evtType;
	}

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

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
	}
}
}
