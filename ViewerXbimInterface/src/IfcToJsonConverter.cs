/*
 * Plain data holders for information taken from an IFC model. They cover a placement frame, a node
 * of the local-placement tree, products grouped under a type name, aggregation lists, per-element
 * general info, type objects, materials and material layers, and property sets with typed values.
 * Apart from one setter and one matrix conversion, the only code is constructors that put every
 * member into a known starting state, mostly null, 0 or an empty list. The containers nest:
 * IfcGeneralInfo and IfcTypeObjectInfo hold lists of IfcPropertySetInfo, each holding
 * IfcPropertyInfo entries. IfcMaterialLayerSetInfo holds layers that each refer to an
 * IfcMaterialInfo.
 */
using daltaRio;
using Serilog;
using Serilog.Core;
using System.Collections.Generic;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Ifc;
using Xbim.Ifc2x3.Kernel;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.ProductExtension;
using Xbim.ModelGeometry.Scene.Extensions;

namespace ViewerXbimInterface
{
   /// <summary>
   /// A frame given by an axis (local Z), a reference direction (local X) and an origin. The
   /// parameterless constructor gives the world frame: Z along (0,0,1), X along (1,0,0), origin at
   /// (0,0,0).
   /// </summary>
   public class PlacementTransformation
   {
      public XbimVector3D _axis;
      public XbimVector3D _refDir;
      public XbimPoint3D _location;

      public PlacementTransformation()
      {
         _axis = new XbimVector3D(0, 0, 1);
         _refDir = new XbimVector3D(1, 0, 0);
         _location = new XbimPoint3D(0, 0, 0);
      }

      /// <summary>
      /// Stores the vectors exactly as given, without normalising them or checking that they are
      /// perpendicular.
      /// </summary>
      public PlacementTransformation(XbimVector3D axis, XbimVector3D refDir, XbimPoint3D location)
      {
         _axis = axis;
         _refDir = refDir;
         _location = location;
      }

      /// <summary>
      /// Overwrites all three values together, as the second constructor does, so an existing
      /// instance can be reused.
      /// </summary>
      public void set(XbimVector3D axis, XbimVector3D refDir, XbimPoint3D location)
      {
         _axis = axis;
         _refDir = refDir;
         _location = location;
      }
   }

   /// <summary>
   /// One local placement in the placement tree: its own relative placement as a matrix, the
   /// node of the placement it is relative to, and the nodes placed relative to it.
   /// </summary>
   public class XbimPlacementNodeDummy
   {
      public XbimMatrix3D Matrix;
      public XbimPlacementNodeDummy Parent;
      public List<XbimPlacementNodeDummy> Children = new List<XbimPlacementNodeDummy>();

      public XbimPlacementNodeDummy(IIfcLocalPlacement placement)
      {
         if (placement.RelativePlacement != null)
         {
            // ToMatrix3D is an Xbim extension that turns the relative axis placement into a
            // matrix. When RelativePlacement is null, Matrix keeps its default value. The
            // constructor does not link Parent or Children; that is left to whoever builds the
            // tree.
            Matrix = placement.RelativePlacement.ToMatrix3D();
         }
      }
   }

   /// <summary>
   /// Collects products sharing one type name; the list starts empty.
   /// </summary>
   public class IfcProductsByTypeName
   {
      [System.ComponentModel.DefaultValue(null)]
      public string _typeName { get; set; }

      public List<IIfcProduct> _ifcProductList;

      public IfcProductsByTypeName(string typeName)
      {
         _typeName = typeName;
         _ifcProductList = new List<IIfcProduct>();
      }
   }

   /// <summary>
   /// EntityLabel starts at 0 until assigned, and the related-object list starts empty.
   /// </summary>
   public class IfcAggregatesInfo
   {
      [System.ComponentModel.DefaultValue(0)]
      public int EntityLabel { get; set; }

      public List<IIfcProduct> _relatedObjectsList;

      public IfcAggregatesInfo()
      {
         EntityLabel = 0;
         _relatedObjectsList = new List<IIfcProduct>();
      }
   }

   public class IfcGeneralInfo
   {
      [System.ComponentModel.DefaultValue(null)]
      public string Name { get; set; }

      [System.ComponentModel.DefaultValue(null)]
      public string ElementType { get; set; }

      [System.ComponentModel.DefaultValue(null)]
      public string Location { get; set; }

      [System.ComponentModel.DefaultValue(0)]
      public int EntityLabel { get; set; }

      [System.ComponentModel.DefaultValue(0)]
      public int RelatedOpeningOrFillElementEntityLabel { get; set; }

      [System.ComponentModel.DefaultValue(0)]
      public int TypeObjectEntityLabel { get; set; }

      [System.ComponentModel.DefaultValue(null)]
      public string GlobalId { get; set; }

      public List<IfcPropertySetInfo> _propertySetInfoList;
      public IntArrayDotNET _relatedOpeningElementEntityLabelArray;

      /// <summary>
      /// With usePropertySets false, _propertySetInfoList is null rather than empty, so readers
      /// must check for null before iterating or adding. _relatedOpeningElementEntityLabelArray
      /// starts null in both cases.
      /// </summary>
      public IfcGeneralInfo(bool usePropertySets)
      {
         Name = null;
         ElementType = null;
         Location = null;
         EntityLabel = 0;
         RelatedOpeningOrFillElementEntityLabel = 0;
         TypeObjectEntityLabel = 0;
         GlobalId = null;
         _relatedOpeningElementEntityLabelArray = null;
         if (usePropertySets)
         {
            _propertySetInfoList = new List<IfcPropertySetInfo>();
         }
         else
         {
            _propertySetInfoList = null;
         }
      }
   }

   /// <summary>
   /// Unlike IfcGeneralInfo, this always gets an empty property set list.
   /// </summary>
   public class IfcTypeObjectInfo
   {
      [System.ComponentModel.DefaultValue(0)]
      public int EntityLabel { get; set; }

      public List<IfcPropertySetInfo> _propertySetInfoList;

      public IfcTypeObjectInfo()
      {
         EntityLabel = 0;
         _propertySetInfoList = new List<IfcPropertySetInfo>();
      }
   }

   public class IfcMaterialInfo
   {
      [System.ComponentModel.DefaultValue(null)]
      public string Name { get; set; }

      public IfcMaterialInfo()
      {
         Name = null;
      }
   }

   /// <summary>
   /// Material starts null, so a layer can exist without a material attached.
   /// </summary>
   public class IfcMaterialLayerInfo
   {
      [System.ComponentModel.DefaultValue(null)]
      public IfcMaterialInfo Material { get; set; }

      [System.ComponentModel.DefaultValue(0)]
      public float Thickness { get; set; }

      public IfcMaterialLayerInfo()
      {
         Material = null;
         Thickness = 0;
      }
   }

   public class IfcMaterialLayerSetInfo
   {
      public List<IfcMaterialLayerInfo> _layerInfoList;

      public IfcMaterialLayerSetInfo()
      {
         _layerInfoList = new List<IfcMaterialLayerInfo>();
      }
   }

   /// <summary>
   /// The codes of IfcPropertyInfo.TypeOfValue.
   /// </summary>
   public static class IfcPropertyType
   {
      public const int Bool = 0;
      public const int Int = 1;
      public const int Float = 2;
      public const int String = 3;
   }

   public class IfcPropertyInfo
   {
      [System.ComponentModel.DefaultValue(null)]
      public string Name { get; set; }

      [System.ComponentModel.DefaultValue(0)]
      public int EntityLabel { get; set; }

      /// <summary>
      /// Holds one of the IfcPropertyType codes, 0 to 3, which pair by name with ValueBool,
      /// ValueInt, ValueFloat and ValueString. The constructor's -1 matches none of them, so a
      /// fresh entry carries no typed value.
      /// </summary>
      [System.ComponentModel.DefaultValue(-1)]
      public int TypeOfValue { get; set; }

      [System.ComponentModel.DefaultValue(false)]
      public bool ValueBool { get; set; }

      [System.ComponentModel.DefaultValue(0)]
      public int ValueInt { get; set; }

      [System.ComponentModel.DefaultValue(0)]
      public float ValueFloat { get; set; }

      [System.ComponentModel.DefaultValue(null)]
      public string ValueString { get; set; }

      public IfcPropertyInfo()
      {
         Name = null;
         EntityLabel = 0;
         TypeOfValue = -1;
         ValueBool = false;
         ValueInt = 0;
         ValueFloat = 0;
         ValueString = null;
      }
   }

   /// <summary>
   /// A named property set with its entity label; its property list starts empty.
   /// </summary>
   public class IfcPropertySetInfo
   {
      [System.ComponentModel.DefaultValue(null)]
      public string Name { get; set; }

      [System.ComponentModel.DefaultValue(0)]
      public int EntityLabel { get; set; }

      public List<IfcPropertyInfo> _propertyInfoList;

      public IfcPropertySetInfo()
      {
         Name = null;
         EntityLabel = 0;
         _propertyInfoList = new List<IfcPropertyInfo>();
      }
   }

}
