/*
 * Shows the engine properties of the current selection, or of a JSON description, in a
 * PropertyGrid and lets the user edit them. Rebuild, run on engine selection or scene events,
 * builds one PropertyBag per selected scene object, instance or group, filing each property under
 * its property set's name. RebuildFromJson builds a single bag from a JSON "data" object instead.
 * Every bag is wired to the same GetValue and SetValue handlers, which read from and write to the
 * engine property objects whenever the grid asks. Closing the form by the user only hides it, so
 * the same instance and its grid can be shown again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


using System.Resources;

using System.IO; // for StreamReader
using System.Collections;


using daltaRio;

using Flobbster.Windows.Forms;

using Newtonsoft.Json.Linq;

namespace ViewerGUIDotNet
{
	public class PropBagTestFormSaS : System.Windows.Forms.Form
	{
		#region Variablen
		/// <summary>
		/// Refreshed from the parent form on every Rebuild, so the form always works with the
		/// parent's current scene handler.
		/// </summary>
		private SceneHandlerDotNET _sceneHandlerDotNET;
		private System.Windows.Forms.PropertyGrid propertyGrid;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Source of the scene handler; when null, both rebuild methods return at once and leave
		/// the grid as it was.
		/// </summary>
		private ViewerGUIMainForm TheParentForm;
		#endregion


		#region EngineInterface
		/// <summary>
		/// Only the two event strings below trigger a rebuild; any other string is ignored.
		/// </summary>
		public void onEngineEvent(string eventTypeStr)
		{
			// if somthing within the mgEngine selection changed, GOTO PANIC MODE!
			if(eventTypeStr=="SELECTION_CHANGED")
			{
				Rebuild();
			}
			if(eventTypeStr=="SCENE_CHANGED")
			{
				Rebuild();
			}
		}
		#endregion

		public PropBagTestFormSaS(ViewerGUIMainForm parent)
		{
			TheParentForm = parent;
			
			InitializeComponent();

			// The handler is attached after InitializeComponent, so it is in place before the form
			// can ever be shown.
			this.FormClosing += new FormClosingEventHandler(PropBagTestForm_FormClosing);
		}

		/// <summary>
		/// A user close is cancelled and turned into a hide, so the form is not disposed and can be
		/// reshown with its grid intact. Closes for any other reason go ahead normally.
		/// </summary>
		private void PropBagTestForm_FormClosing(object sender,System.Windows.Forms.FormClosingEventArgs e)
		{
			if(e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				this.Visible = false;
				this.Hide();
			}
		}

		/// <summary>
		/// Expects an object whose "data" member maps group names to objects holding a "value"
		/// array; each array entry supplies an id at "generalProperty.id" and a string "value". For
		/// example, data { "Light": { "value": [ { "generalProperty": { "id": "color" }, "value":
		/// "red" } ] } } yields one entry "color" = "red" in category "Light".
		/// </summary>
		public void RebuildFromJson(JObject jObjInfo)
		{
			if(TheParentForm == null) return;

			// The grid is cleared before the input is checked, so a null or malformed object
			// leaves it empty rather than showing stale properties.
			propertyGrid.SelectedObjects = null;
			propertyGrid.SelectedObject = null;

			if(jObjInfo == null) return;

			JObject jObjMgmlProperties = jObjInfo.SelectToken("data") as JObject;

			if(jObjMgmlProperties == null) return;

			ArrayList thePropertyBags = new ArrayList();

			PropertyBag theNewPropertyBag = new PropertyBag();
			theNewPropertyBag.GetValue += new PropertySpecEventHandler(thePropertyBag_GetValue);
			theNewPropertyBag.SetValue += new PropertySpecEventHandler(thePropertyBag_SetValue);

			// Group members whose value is not an object, or has no "value" array, are skipped
			// without error.
			foreach(JToken jTokenChild in jObjMgmlProperties.Children())
			{
				if(jTokenChild is JProperty)
				{
					JProperty jPropertyGroup = jTokenChild as JProperty;
					JObject jObjGroup = jPropertyGroup.Value as JObject;
					if(jObjGroup == null) continue;
					JArray jArrayProperties = jObjGroup.SelectToken("value") as JArray;
					if(jArrayProperties == null) continue;
					string jGroupName = jPropertyGroup.Name;

					foreach(JToken jPropProperty in jArrayProperties.Children())
					{
						if(jPropProperty is JObject)
						{
							JObject jObjProperty = jPropProperty as JObject;
							string jPropertyName = (string)jObjProperty.SelectToken("generalProperty.id");
							string jPropertyValue = (string)jObjProperty.SelectToken("value");

							// Entries missing either the id or a value that casts to string are
							// left out.
							if((jPropertyName != null) && ( jPropertyValue!= null))
							{
								PropertyStringDotNET theProp = new PropertyStringDotNET();
								theProp.setName(jPropertyName);
								theProp.setValue(jPropertyValue);
								// The value string is passed last here, where the engine paths
								// pass the engine property; GetValue's plain-string branch matches
								// such entries.
								theNewPropertyBag.Properties.Add(new PropertySpec(jPropertyName,typeof(string),jGroupName,"(String)",""+jPropertyValue+"",jPropertyValue));
							}
						}
					}
				}

			}

			// One bag is always added, even when no entry qualified, so the grid then shows an
			// empty selection.
			thePropertyBags.Add(theNewPropertyBag);

			if(thePropertyBags.Count>0)
			{
				propertyGrid.SelectedObjects=thePropertyBags.ToArray();
			}
		}
		
		/// <summary>
		/// Rebuilds the grid from the engine's current selections, one PropertyBag per selection
		/// that has at least one property set.
		/// </summary>
		public void Rebuild()
		{
			if(TheParentForm == null) return;

			// Cleared first so that every early return below leaves an empty grid instead of the
			// previous selection's properties.
			propertyGrid.SelectedObjects = null;
			propertyGrid.SelectedObject = null;

			_sceneHandlerDotNET = TheParentForm._sceneHandlerDotNET;
			/////если selManager не получен, то выдаём ошибку и выходим
			SelectManagerDotNET SelMan = _sceneHandlerDotNET.getSelectManager();
			if(SelMan == null) 
			{
				MessageBox.Show("selManager == null");
				return;
			}
			// With no selections the grid simply stays empty.
			if(SelMan.getNumberOfSelections()<1) return;
		
			ArrayList thePropertyBags = new ArrayList();

			for(int i=0; i<SelMan.getNumberOfSelections(); i++)
			{
				////проверяем i'ую селекцию
				SelectionDotNET sel = SelMan.getSelectionAt(i);
				// Null selections, selection types other than the three below, and objects the
				// selection cannot be resolved to are skipped without a bag.
				if(sel == null) continue;



				/////если это СЦЕН-ОБЪЕКТ
				if(sel.getSelectionType() == "SCENEOBJECT")
				{
					////получаем сцен-объект из селекции
					SceneObjectDotNET so = sel.getSelectionAsSceneObject();
					if(so == null) continue; // not a SceneObject

					// Objects with no property sets get no bag, so they add nothing to the grid.
					if(((IPropertyHolderDotNET)so).getNumberOfPropertySets()<1) continue;

					PropertyBag theNewPropertyBag = new PropertyBag();
					theNewPropertyBag.GetValue += new PropertySpecEventHandler(thePropertyBag_GetValue);
					theNewPropertyBag.SetValue += new PropertySpecEventHandler(thePropertyBag_SetValue);

					// Each property set's name becomes the grid category of its properties, so a
					// set named "Material" groups all of its properties under that heading.
					for(int num_pset=0; num_pset<((IPropertyHolderDotNET)so).getNumberOfPropertySets(); num_pset++)
					{
						PropertySetDotNET thePropSet = ((IPropertyHolderDotNET)so).getPropertySetAt(num_pset);
						if(thePropSet == null) continue;

						//Ziel: Die Properties aufgelöst in die richtige "Bag" einsetzen

						for(int num_prop=0; num_prop < thePropSet.getNumberOfProperties(); num_prop++)
						{
							// Only the six property classes checked below get an entry; a property
							// of any other class is not listed. The value read here is a snapshot;
							// the grid later reads live values through GetValue.
							if(thePropSet.getPropertyAt(num_prop) is PropertyBoolDotNET)
							{
								PropertyBoolDotNET theProp = thePropSet.getPropertyAt(num_prop) as PropertyBoolDotNET;
								theNewPropertyBag.Properties.Add(new PropertySpec(theProp.getName(),typeof(bool),thePropSet.getName(),"(Boolean)",(bool)theProp.getValue(),theProp));
							}
							else if(thePropSet.getPropertyAt(num_prop) is PropertyIntDotNET)
							{
								PropertyIntDotNET theProp = thePropSet.getPropertyAt(num_prop) as PropertyIntDotNET;
								theNewPropertyBag.Properties.Add(new PropertySpec(theProp.getName(),typeof(int),thePropSet.getName(),"(Int)",(int)theProp.getValue(),theProp));
							}
							else if(thePropSet.getPropertyAt(num_prop) is PropertyFloatDotNET)
							{
								PropertyFloatDotNET theProp = thePropSet.getPropertyAt(num_prop) as PropertyFloatDotNET;
								theNewPropertyBag.Properties.Add(new PropertySpec(theProp.getName(),typeof(float),thePropSet.getName(),"(Float)",(float)theProp.getValue(),theProp));
							}
							else if(thePropSet.getPropertyAt(num_prop) is PropertyDoubleDotNET)
							{
								PropertyDoubleDotNET theProp = thePropSet.getPropertyAt(num_prop) as PropertyDoubleDotNET;
								theNewPropertyBag.Properties.Add(new PropertySpec(theProp.getName(),typeof(double),thePropSet.getName(),"(Double)",(double)theProp.getValue(),theProp));
							}
							else if(thePropSet.getPropertyAt(num_prop) is PropertyStringDotNET)
							{
								PropertyStringDotNET theProp = thePropSet.getPropertyAt(num_prop) as PropertyStringDotNET;
								theNewPropertyBag.Properties.Add(new PropertySpec(theProp.getName(),typeof(string),thePropSet.getName(),"(String)",(string)theProp.getValue(),theProp));
							}
							else if(thePropSet.getPropertyAt(num_prop) is PropertyVec3DotNET)
							{
								PropertyVec3DotNET theProp = thePropSet.getPropertyAt(num_prop) as PropertyVec3DotNET;
								// A Vec3 property is passed as its own object rather than as a
								// copied value.
								theNewPropertyBag.Properties.Add(new PropertySpec(theProp.getName(),typeof(PropertyVec3DotNET),thePropSet.getName(),"(Vec3)",theProp,theProp));
							}
						}

					}

					thePropertyBags.Add(theNewPropertyBag);

				}
				else if(sel.getSelectionType() == "INSTANCE")
				{
					// Same bag building as for scene objects, applied to an instance.
					InstanceDotNET thisInstance = sel.getSelectionAsInstance();
					if(thisInstance == null) continue;

					if(((IPropertyHolderDotNET)thisInstance).getNumberOfPropertySets()<1) continue;

					PropertyBag theNewPropertyBag = new PropertyBag();
					theNewPropertyBag.GetValue += new PropertySpecEventHandler(thePropertyBag_GetValue);
					theNewPropertyBag.SetValue += new PropertySpecEventHandler(thePropertyBag_SetValue);

					for(int num_pset=0; num_pset<((IPropertyHolderDotNET)thisInstance).getNumberOfPropertySets(); num_pset++)
					{
						PropertySetDotNET thePropSet = ((IPropertyHolderDotNET)thisInstance).getPropertySetAt(num_pset);
						if(thePropSet == null) continue;

						//Ziel: Die Properties aufgelöst in die richtige "Bag" einsetzen

						for(int num_prop=0; num_prop < thePropSet.getNumberOfProperties(); num_prop++)
						{
							if(thePropSet.getPropertyAt(num_prop) is PropertyBoolDotNET)
							{
								PropertyBoolDotNET theProp = thePropSet.getPropertyAt(num_prop) as PropertyBoolDotNET;
								theNewPropertyBag.Properties.Add(new PropertySpec(theProp.getName(),typeof(bool),thePropSet.getName(),"(Boolean)",(bool)theProp.getValue(),theProp));
							}
							else if(thePropSet.getPropertyAt(num_prop) is PropertyIntDotNET)
							{
								PropertyIntDotNET theProp = thePropSet.getPropertyAt(num_prop) as PropertyIntDotNET;
								theNewPropertyBag.Properties.Add(new PropertySpec(theProp.getName(),typeof(int),thePropSet.getName(),"(Int)",(int)theProp.getValue(),theProp));
							}
							else if(thePropSet.getPropertyAt(num_prop) is PropertyFloatDotNET)
							{
								PropertyFloatDotNET theProp = thePropSet.getPropertyAt(num_prop) as PropertyFloatDotNET;
								theNewPropertyBag.Properties.Add(new PropertySpec(theProp.getName(),typeof(float),thePropSet.getName(),"(Float)",(float)theProp.getValue(),theProp));
							}
							else if(thePropSet.getPropertyAt(num_prop) is PropertyDoubleDotNET)
							{
								PropertyDoubleDotNET theProp = thePropSet.getPropertyAt(num_prop) as PropertyDoubleDotNET;
								theNewPropertyBag.Properties.Add(new PropertySpec(theProp.getName(),typeof(double),thePropSet.getName(),"(Double)",(double)theProp.getValue(),theProp));
							}
							else if(thePropSet.getPropertyAt(num_prop) is PropertyStringDotNET)
							{
								PropertyStringDotNET theProp = thePropSet.getPropertyAt(num_prop) as PropertyStringDotNET;
								theNewPropertyBag.Properties.Add(new PropertySpec(theProp.getName(),typeof(string),thePropSet.getName(),"(String)",(string)theProp.getValue(),theProp));
							}
							else if(thePropSet.getPropertyAt(num_prop) is PropertyVec3DotNET)
							{
								PropertyVec3DotNET theProp = thePropSet.getPropertyAt(num_prop) as PropertyVec3DotNET;
								theNewPropertyBag.Properties.Add(new PropertySpec(theProp.getName(),typeof(PropertyVec3DotNET),thePropSet.getName(),"(Vec3)",theProp,theProp));
							}
						}
					}


					thePropertyBags.Add(theNewPropertyBag);

				}
				else if(sel.getSelectionType() == "GROUP")
				{
					// Same bag building as for scene objects, applied to a group.
					GroupDotNET thisGroup = sel.getSelectionAsGroup();
					if(thisGroup == null) continue;

					if(((IPropertyHolderDotNET)thisGroup).getNumberOfPropertySets()<1) continue;

					PropertyBag theNewPropertyBag = new PropertyBag();
					theNewPropertyBag.GetValue += new PropertySpecEventHandler(thePropertyBag_GetValue);
					theNewPropertyBag.SetValue += new PropertySpecEventHandler(thePropertyBag_SetValue);

					for(int num_pset=0; num_pset<((IPropertyHolderDotNET)thisGroup).getNumberOfPropertySets(); num_pset++)
					{
						PropertySetDotNET thePropSet = ((IPropertyHolderDotNET)thisGroup).getPropertySetAt(num_pset);
						if(thePropSet == null) continue;

						//Ziel: Die Properties aufgelöst in die richtige "Bag" einsetzen

						for(int num_prop=0; num_prop < thePropSet.getNumberOfProperties(); num_prop++)
						{
							if(thePropSet.getPropertyAt(num_prop) is PropertyBoolDotNET)
							{
								PropertyBoolDotNET theProp = thePropSet.getPropertyAt(num_prop) as PropertyBoolDotNET;
								theNewPropertyBag.Properties.Add(new PropertySpec(theProp.getName(),typeof(bool),thePropSet.getName(),"(Boolean)",(bool)theProp.getValue(),theProp));
							}
							else if(thePropSet.getPropertyAt(num_prop) is PropertyIntDotNET)
							{
								PropertyIntDotNET theProp = thePropSet.getPropertyAt(num_prop) as PropertyIntDotNET;
								theNewPropertyBag.Properties.Add(new PropertySpec(theProp.getName(),typeof(int),thePropSet.getName(),"(Int)",(int)theProp.getValue(),theProp));
							}
							else if(thePropSet.getPropertyAt(num_prop) is PropertyFloatDotNET)
							{
								PropertyFloatDotNET theProp = thePropSet.getPropertyAt(num_prop) as PropertyFloatDotNET;
								theNewPropertyBag.Properties.Add(new PropertySpec(theProp.getName(),typeof(float),thePropSet.getName(),"(Float)",(float)theProp.getValue(),theProp));
							}
							else if(thePropSet.getPropertyAt(num_prop) is PropertyDoubleDotNET)
							{
								PropertyDoubleDotNET theProp = thePropSet.getPropertyAt(num_prop) as PropertyDoubleDotNET;
								theNewPropertyBag.Properties.Add(new PropertySpec(theProp.getName(),typeof(double),thePropSet.getName(),"(Double)",(double)theProp.getValue(),theProp));
							}
							else if(thePropSet.getPropertyAt(num_prop) is PropertyStringDotNET)
							{
								PropertyStringDotNET theProp = thePropSet.getPropertyAt(num_prop) as PropertyStringDotNET;
								theNewPropertyBag.Properties.Add(new PropertySpec(theProp.getName(),typeof(string),thePropSet.getName(),"(String)",(string)theProp.getValue(),theProp));
							}
							else if(thePropSet.getPropertyAt(num_prop) is PropertyVec3DotNET)
							{
								PropertyVec3DotNET theProp = thePropSet.getPropertyAt(num_prop) as PropertyVec3DotNET;
								theNewPropertyBag.Properties.Add(new PropertySpec(theProp.getName(),typeof(PropertyVec3DotNET),thePropSet.getName(),"(Vec3)",theProp,theProp));
							}
						}

					}

					thePropertyBags.Add(theNewPropertyBag);
				}
			}

			// With several bags the PropertyGrid shows only the properties the selected objects
			// have in common, so multi-selection edits apply to all of them at once.
			if(thePropertyBags.Count>0)
			{
				propertyGrid.SelectedObjects=thePropertyBags.ToArray();
			}
		}

		/// <summary>
		/// Releases the designer components container along with the form.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PropBagTestForm));
			this.propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.SuspendLayout();
			// 
			// propertyGrid
			// 
			this.propertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.propertyGrid.CommandsVisibleIfAvailable = true;
			this.propertyGrid.LargeButtons = false;
			this.propertyGrid.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.propertyGrid.Location = new System.Drawing.Point(8, 8);
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.Size = new System.Drawing.Size(354, 379);
			this.propertyGrid.TabIndex = 0;
			this.propertyGrid.Text = "propertyGrid1";
			this.propertyGrid.ViewBackColor = System.Drawing.SystemColors.Window;
			this.propertyGrid.ViewForeColor = System.Drawing.SystemColors.WindowText;
			//
			// PropBagTestForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(371, 397);
			this.Controls.Add(this.propertyGrid);
			this.Name = "PropBagTestForm";
			this.Text = "Properties (SaS)";
			this.ResumeLayout(false);
		}


		/// <summary>
		/// Called by a bag whenever the grid needs a value, so the displayed value comes from the
		/// engine property each time rather than from the snapshot taken at build time. The branch
		/// is chosen by the runtime class of the spec's PropertyObject; a PropertyObject matching
		/// none of the branches leaves e.Value as it was.
		/// </summary>
		private void thePropertyBag_GetValue(object sender, PropertySpecEventArgs e){
			if(e.Property.PropertyObject is PropertyBoolDotNET)
			{
				PropertyBoolDotNET thePropertyBoolDotNET = e.Property.PropertyObject as PropertyBoolDotNET;
				e.Value = thePropertyBoolDotNET.getValue();

			}
			else if(e.Property.PropertyObject is PropertyIntDotNET)
			{
				PropertyIntDotNET thePropertyIntDotNET = e.Property.PropertyObject as PropertyIntDotNET;
				e.Value = thePropertyIntDotNET.getValue();

			}
			else if(e.Property.PropertyObject is PropertyFloatDotNET)
			{
				PropertyFloatDotNET thePropertyFloatDotNET = e.Property.PropertyObject as PropertyFloatDotNET;
				e.Value = thePropertyFloatDotNET.getValue();

			}
			else if(e.Property.PropertyObject is PropertyDoubleDotNET)
			{
				PropertyDoubleDotNET thePropertyDoubleDotNET = e.Property.PropertyObject as PropertyDoubleDotNET;
				e.Value = thePropertyDoubleDotNET.getValue();

			}
			else if(e.Property.PropertyObject is PropertyStringDotNET)
			{
				PropertyStringDotNET thePropertyStringDotNET = e.Property.PropertyObject as PropertyStringDotNET;
				e.Value = thePropertyStringDotNET.getValue();

			}
			else if(e.Property.PropertyObject is PropertyVec3DotNET)
			{
				PropertyVec3DotNET thePropertyVec3DotNET = e.Property.PropertyObject as PropertyVec3DotNET;
				// The Vec3 object itself is handed to the grid, so the grid shows and works on
				// that object.
				e.Value = thePropertyVec3DotNET;
			}
			else if(e.Property.PropertyObject is string)
			{
				// Matches entries whose PropertyObject is a plain string, such as those built by
				// RebuildFromJson.
				string thePropertyString = e.Property.PropertyObject as string;
				e.Value = thePropertyString;
			}


		}

		/// <summary>
		/// Called by a bag when the user commits an edit; the new value is written straight into
		/// the engine property. Each cast unboxes e.Value, so it has to arrive as exactly the type
		/// declared for that spec, such as float for a float property. Object types with no branch
		/// here, including Vec3 and plain strings, are not written back by this handler.
		/// </summary>
		private void thePropertyBag_SetValue(object sender, PropertySpecEventArgs e){
			if(e.Property.PropertyObject is PropertyBoolDotNET)
			{
				(e.Property.PropertyObject as PropertyBoolDotNET).setValue((bool)e.Value);

			}
			else if(e.Property.PropertyObject is PropertyIntDotNET)
			{
				(e.Property.PropertyObject as PropertyIntDotNET).setValue((int)e.Value);

			}
			else if(e.Property.PropertyObject is PropertyFloatDotNET)
			{
				(e.Property.PropertyObject as PropertyFloatDotNET).setValue((float)e.Value);

			}
			else if(e.Property.PropertyObject is PropertyDoubleDotNET)
			{
				(e.Property.PropertyObject as PropertyDoubleDotNET).setValue((double)e.Value);

			}
			else if(e.Property.PropertyObject is PropertyStringDotNET)
			{
				(e.Property.PropertyObject as PropertyStringDotNET).setValue((string)e.Value);
			}

		}

		

		#endregion

	}
}
