/*
 * Holds a named camera placement as an eye point and a direction in Revit XYZ; the parameterless
 * constructor leaves all three fields null.
 */
using System;
using System.Diagnostics.Contracts;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;

using DravaVan;

namespace RevitGL
{
	public class CameraPosition
	{
		public CameraPosition()
		{
			_name = null;
			_eye = null;
			_dir = null;
		}
		public CameraPosition(String name, Autodesk.Revit.DB.XYZ eye, Autodesk.Revit.DB.XYZ dir)
		{
			_name = name;
			_eye = eye;
			_dir = dir;
		}
		public String _name;
		public Autodesk.Revit.DB.XYZ _eye;
		public Autodesk.Revit.DB.XYZ _dir;
	}
}
