/*
 * Holds four strings (a guid, a property set name, a property name and a value) that are fixed at
 * construction and read back through getters. There are no setters, and Dispose releases nothing.
 */
using System;
using System.Drawing.Design;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace daltaRio
{
public class SasEventDotNET : IDisposable
{
	private string _guid;
	private string _propSetName;
	private string _propName;
	private string _value;

	public SasEventDotNET(string guid, string propSetName, string propName, string value)
	{
		_guid = guid;
		_propSetName = propSetName;
		_propName = propName;
		_value = value;
	}

	public string getGuid()
	{
		return _guid;
	}

	public string getPropSetName()
	{
		return _propSetName;
	}

	public string getPropName()
	{
		return _propName;
	}

	public string getValue()
	{
		return _value;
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
