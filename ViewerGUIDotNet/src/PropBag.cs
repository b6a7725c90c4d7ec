/*
 * Shows the properties of the engine's current selection in a PropertyGrid and writes grid edits
 * back to the engine. Engine events "SELECTION_CHANGED" and "SCENE_CHANGED" trigger Rebuild.
 * Rebuild reads the parent form's scene handler, walks every selection, and turns each scene
 * object, instance or group into one PropertyBag. Each bag holds one PropertySpec per property,
 * grouped by property set and linked to the engine property object. The bag's GetValue and
 * SetValue events route every grid read and write through that linked object, so the grid always
 * shows live engine values. Long link-like strings open in MultiLineTextEditor, a read-only
 * drop-down whose http and https links can be clicked.
 */
using System;
using System.Linq;

using daltaRio;

using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using Flobbster.Windows.Forms;
using System.Drawing.Design;

using System.Windows.Forms.VisualStyles;
using downloadUtilityDotNET;

using System.Net.Http;
using Newtonsoft.Json.Linq;
using DropDownControls;
using System.Net.Http.Headers;

namespace ViewerGUIDotNet
{
    /// <summary>
    /// A tool window holding a single PropertyGrid. It is hidden rather than destroyed when the
    /// user closes it, so the same instance can be shown again.
    /// </summary>
    public class PropBagTestForm : Form
    {
        /// <summary>
        /// Refreshed from the parent form at every Rebuild, so it always follows whichever scene
        /// handler the parent currently holds.
        /// </summary>
        SceneHandlerDotNET _sceneHandlerDotNET = null;
        PropertyGrid propertyGrid;

        System.ComponentModel.IContainer components;

        /// <summary>
        /// Source of the scene handler. Rebuild does nothing while this is null.
        /// </summary>
        ViewerGUIMainForm TheParentForm;

        public void onEngineEvent(String eventTypeStr)
        {
            // Matching is exact and case-sensitive, and any other event string is ignored. A null
            // eventTypeStr would throw at Equals.
            if (eventTypeStr.Equals("SELECTION_CHANGED"))
            {
                Rebuild();
            }
            if (eventTypeStr.Equals("SCENE_CHANGED"))
            {
                Rebuild();
            }

        }
        public PropBagTestForm(ViewerGUIMainForm parent)
        {
            TheParentForm = parent;

            // Controls are created before the closing handler is attached, and propertyGrid exists
            // from this point on, which Rebuild relies on.
            InitializeComponent();

            this.FormClosing += new FormClosingEventHandler(PropBagTestForm_FormClosing);

        }

        private void PropBagTestForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a close started by the user is cancelled and turned into a hide. Closes for
            // other reasons, such as application exit, go through and dispose the form.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Visible = false;
                this.Hide();
            }

        }

        /// <summary>
        /// Rebuilds the grid's content from the current selection. Each property is wrapped in a
        /// PropertySpec whose category is its property set's name and whose PropertyObject is the
        /// engine property itself. Values are then pulled on demand by thePropertyBag_GetValue.
        /// </summary>
        public void Rebuild()
        {
            if (TheParentForm == null)
                return;
            // Fixed at false, so the typeof(PropertyStringDotNET) branch for strings below is
            // never taken and strings always use the plain or multi-line string specs.
            bool _devDefaultState = false;
            // The grid is cleared first. Every early return below therefore leaves an empty grid
            // instead of the previous selection's properties.
            propertyGrid.SelectedObjects = null;
            propertyGrid.SelectedObject = null;
            // The parent's scene handler must be non-null here, since getSelectManager is called
            // on it without a check.
            _sceneHandlerDotNET = TheParentForm._sceneHandlerDotNET;

            SelectManagerDotNET selManager = _sceneHandlerDotNET.getSelectManager();

            if (selManager == null)
            {
                // Reports the missing select manager to the user and leaves the grid empty.
                MessageBox.Show("selManager == null");
                return;
            }

            if (selManager.getNumberOfSelections() < 1)
                return;

            // Collects one PropertyBag per usable selection. Several bags given together to
            // SelectedObjects make the grid show only the properties they have in common.
            ArrayList arrList = new ArrayList();
            
            for (int i = 0; i < selManager.getNumberOfSelections(); i++)
            {
                SelectionDotNET theSel = selManager.getSelectionAt(i);
                // A null entry is skipped. Each selection type has its own if, and since one
                // string can equal only one of "SCENEOBJECT", "INSTANCE" and "GROUP", each
                // selection enters at most one branch. Unknown types add nothing.
                if (theSel != null)
                {
                    if (theSel.getSelectionType().Equals("SCENEOBJECT"))
                    {
                        SceneObjectDotNET theSceneObj = theSel.getSelectionAsSceneObject();
                        if (theSceneObj != null)
                        {
                            // An object with no property sets adds no bag, and continue moves on
                            // to the next selection.
                            if (theSceneObj.getNumberOfPropertySets() < 1)
                                continue; // if none prop sets

                            PropertyBag theSceneObjPropBag = new PropertyBag();
                            // Both handlers are attached to every bag, so any bag in a
                            // multi-selection reads and writes through the same type dispatch.
                            theSceneObjPropBag.GetValue += new PropertySpecEventHandler(thePropertyBag_GetValue);
                            theSceneObjPropBag.SetValue += new PropertySpecEventHandler(thePropertyBag_SetValue);

                            // A null property set is skipped. Properties of a type not tested
                            // below add no spec.
                            for (int pSetIdx = 0; pSetIdx < theSceneObj.getNumberOfPropertySets(); pSetIdx++)
                            {
                                PropertySetDotNET theProp = theSceneObj.getPropertySetAt(pSetIdx);
                                if (theProp != null)
                                {
                                    for (int pIdx = 0; pIdx < theProp.getNumberOfProperties(); pIdx++)
                                    {
                                        // getPropertyAt is called again for each test and for the
                                        // cast. The first type that matches decides the spec.
                                        if (theProp.getPropertyAt(pIdx) is PropertyBoolDotNET)
                                        {
                                            PropertyBoolDotNET boolProp = theProp.getPropertyAt(pIdx) as PropertyBoolDotNET;

                                            // The arguments are, in order: the property name, the
                                            // value type the grid edits, the set name used as the
                                            // category, a type label, the current value, and the
                                            // engine object that GetValue and SetValue dispatch
                                            // on.
                                            theSceneObjPropBag.Properties.Add(new PropertySpec(boolProp.getName(), typeof(bool),
                                                                                       theProp.getName(), "(Boolean)", boolProp.getValue(), boolProp));
                                        }
                                        else if (theProp.getPropertyAt(pIdx) is PropertyIntDotNET)
                                        {
                                            PropertyIntDotNET intProp = theProp.getPropertyAt(pIdx) as PropertyIntDotNET;

                                            theSceneObjPropBag.Properties.Add(new PropertySpec(intProp.getName(), typeof(int),
                                                                                       theProp.getName(), "(Int)", intProp.getValue(), intProp));
                                        }
                                        else if (theProp.getPropertyAt(pIdx) is PropertyIntArrayDotNET)
                                        {
                                            PropertyIntArrayDotNET intArray = theProp.getPropertyAt(pIdx) as PropertyIntArrayDotNET;

                                            // An int array is shown as one string built by
                                            // getValueAsString, so the grid edits it as text.
                                            theSceneObjPropBag.Properties.Add(new PropertySpec(intArray.getName(), typeof(string),
                                                                                       theProp.getName(), "(Int)", intArray.getValueAsString(), intArray));
                                        }
                                        else if (theProp.getPropertyAt(pIdx) is PropertyFloatDotNET)
                                        {
                                            PropertyFloatDotNET floatProp = theProp.getPropertyAt(pIdx) as PropertyFloatDotNET;

                                            theSceneObjPropBag.Properties.Add(new PropertySpec(floatProp.getName(), typeof(float),
                                                                                       theProp.getName(), "(Float)", floatProp.getValue(), floatProp));
                                        }
                                        else if (theProp.getPropertyAt(pIdx) is PropertyDoubleDotNET)
                                        {
                                            PropertyDoubleDotNET dblProp = theProp.getPropertyAt(pIdx) as PropertyDoubleDotNET;

                                            theSceneObjPropBag.Properties.Add(new PropertySpec(dblProp.getName(), typeof(double),
                                                                                       theProp.getName(), "(Double)", dblProp.getValue(), dblProp));
                                        }
                                        else if (theProp.getPropertyAt(pIdx) is PropertyStringDotNET)
                                        {
                                            PropertyStringDotNET stringProp = theProp.getPropertyAt(pIdx) as PropertyStringDotNET;

                                            // Allow for multiline string editor if string contains a http prefix.
                                            bool editorIsMultiLine = false;
                                            // getValue must not return null here, because Contains
                                            // is called on the result.
                                            string textValue = stringProp.getValue();
                                            if (textValue.Contains("http")) editorIsMultiLine = true;
                                            if (textValue.Contains("www.")) editorIsMultiLine = true;

                                            if (_devDefaultState)
                                            {
                                                theSceneObjPropBag.Properties.Add(new PropertySpec(stringProp.getName(), typeof(PropertyStringDotNET),
                                                                                           theProp.getName(), "(String)", stringProp.getValue(), stringProp));
                                            }
                                            else
                                            {
                                                if (editorIsMultiLine)
                                                {
                                                    // Attaching MultiLineTextEditor gives this row a
                                                    // drop-down that shows the whole text with clickable
                                                    // links.
                                                    theSceneObjPropBag.Properties.Add(new PropertySpec(stringProp.getName(), typeof(string),
                                                                                  theProp.getName(), "(String)", stringProp.getValue(), stringProp, typeof(MultiLineTextEditor), typeof(string)));
                                                }
                                                else
                                                {
                                                    theSceneObjPropBag.Properties.Add(new PropertySpec(stringProp.getName(), typeof(string),
                                                                                           theProp.getName(), "(String)", stringProp.getValue(), stringProp));

                                                }
                                            }
                                        }
                                        else if (theProp.getPropertyAt(pIdx) is PropertyVec3DotNET)
                                        {
                                            PropertyVec3DotNET vec3Prop = theProp.getPropertyAt(pIdx) as PropertyVec3DotNET;

                                            // The engine object serves as both the value and the
                                            // PropertyObject. GetValue likewise returns the
                                            // object, so the grid's display depends on the
                                            // PropertyVec3DotNET type.
                                            theSceneObjPropBag.Properties.Add(new PropertySpec(vec3Prop.getName(), typeof(PropertyVec3DotNET),
                                                                                       theProp.getName(), "(Vec3)", vec3Prop, vec3Prop));
                                        }
                                    }
                                }
                            }
                            // A bag is added even when none of its properties matched a known
                            // type. It then carries no specs and narrows the common set the grid
                            // shows.
                            arrList.Add(theSceneObjPropBag);
                        }
                    }

                    // Same construction as the scene-object branch, applied to an instance
                    // selection.
                    if (theSel.getSelectionType().Equals("INSTANCE"))
                    {
                        InstanceDotNET theSceneObj = theSel.getSelectionAsInstance();
                        if (theSceneObj != null)
                        {
                            if (theSceneObj.getNumberOfPropertySets() < 1)
                                continue; // if none prop sets

                            PropertyBag theSceneObjPropBag = new PropertyBag();
                            theSceneObjPropBag.GetValue += new PropertySpecEventHandler(thePropertyBag_GetValue);
                            theSceneObjPropBag.SetValue += new PropertySpecEventHandler(thePropertyBag_SetValue);

                            for (int pSetIdx = 0; pSetIdx < theSceneObj.getNumberOfPropertySets(); pSetIdx++)
                            {
                                PropertySetDotNET theProp = theSceneObj.getPropertySetAt(pSetIdx);
                                if (theProp != null)
                                {
                                    for (int pIdx = 0; pIdx < theProp.getNumberOfProperties(); pIdx++)
                                    {
                                        if (theProp.getPropertyAt(pIdx) is PropertyBoolDotNET)
                                        {
                                            PropertyBoolDotNET boolProp = theProp.getPropertyAt(pIdx) as PropertyBoolDotNET;

                                            theSceneObjPropBag.Properties.Add(new PropertySpec(boolProp.getName(), typeof(bool),
                                                                                       theProp.getName(), "(Boolean)", boolProp.getValue(), boolProp));
                                        }
                                        else if (theProp.getPropertyAt(pIdx) is PropertyIntDotNET)
                                        {
                                            PropertyIntDotNET intProp = theProp.getPropertyAt(pIdx) as PropertyIntDotNET;

                                            theSceneObjPropBag.Properties.Add(new PropertySpec(intProp.getName(), typeof(int),
                                                                                       theProp.getName(), "(Int)", intProp.getValue(), intProp));
                                        }
                                        else if (theProp.getPropertyAt(pIdx) is PropertyIntArrayDotNET)
                                        {
                                            PropertyIntArrayDotNET intArray = theProp.getPropertyAt(pIdx) as PropertyIntArrayDotNET;

                                            theSceneObjPropBag.Properties.Add(new PropertySpec(intArray.getName(), typeof(string),
                                                                                       theProp.getName(), "(Int)", intArray.getValueAsString(), intArray));
                                        }
                                        else if (theProp.getPropertyAt(pIdx) is PropertyFloatDotNET)
                                        {
                                            PropertyFloatDotNET floatProp = theProp.getPropertyAt(pIdx) as PropertyFloatDotNET;

                                            theSceneObjPropBag.Properties.Add(new PropertySpec(floatProp.getName(), typeof(float),
                                                                                       theProp.getName(), "(Float)", floatProp.getValue(), floatProp));
                                        }
                                        else if (theProp.getPropertyAt(pIdx) is PropertyDoubleDotNET)
                                        {
                                            PropertyDoubleDotNET dblProp = theProp.getPropertyAt(pIdx) as PropertyDoubleDotNET;

                                            theSceneObjPropBag.Properties.Add(new PropertySpec(dblProp.getName(), typeof(double),
                                                                                       theProp.getName(), "(Double)", dblProp.getValue(), dblProp));
                                        }
                                        else if (theProp.getPropertyAt(pIdx) is PropertyStringDotNET)
                                        {
                                            PropertyStringDotNET stringProp = theProp.getPropertyAt(pIdx) as PropertyStringDotNET;

                                            // Allow for multiline string editor if string contains a http prefix.
                                            bool editorIsMultiLine = false;
                                            string textValue = stringProp.getValue();
                                            if (textValue.Contains("http")) editorIsMultiLine = true;
                                            if (textValue.Contains("www.")) editorIsMultiLine = true;

                                            if (_devDefaultState)
                                            {
                                                theSceneObjPropBag.Properties.Add(new PropertySpec(stringProp.getName(), typeof(PropertyStringDotNET),
                                                                                           theProp.getName(), "(String)", stringProp.getValue(), stringProp));
                                            }
                                            else
                                            {
                                                if (editorIsMultiLine)
                                                {
                                                    theSceneObjPropBag.Properties.Add(new PropertySpec(stringProp.getName(), typeof(string),
                                                                                  theProp.getName(), "(String)", stringProp.getValue(), stringProp, typeof(MultiLineTextEditor), typeof(string)));
                                                }
                                                else
                                                {
                                                    theSceneObjPropBag.Properties.Add(new PropertySpec(stringProp.getName(), typeof(string),
                                                                                           theProp.getName(), "(String)", stringProp.getValue(), stringProp));

                                                }
                                            }
                                        }
                                        else if (theProp.getPropertyAt(pIdx) is PropertyVec3DotNET)
                                        {
                                            PropertyVec3DotNET vec3Prop = theProp.getPropertyAt(pIdx) as PropertyVec3DotNET;

                                            theSceneObjPropBag.Properties.Add(new PropertySpec(vec3Prop.getName(), typeof(PropertyVec3DotNET),
                                                                                       theProp.getName(), "(Vec3)", vec3Prop, vec3Prop));
                                        }
                                    }
                                }
                            }
                            arrList.Add(theSceneObjPropBag);
                        }
                    }

                    // Same construction again, applied to a group selection.
                    if (theSel.getSelectionType().Equals("GROUP"))
                    {
                        GroupDotNET theSceneObj = theSel.getSelectionAsGroup();
                        if (theSceneObj != null)
                        {
                            if (theSceneObj.getNumberOfPropertySets() < 1)
                                continue; // if none prop sets

                            PropertyBag theSceneObjPropBag = new PropertyBag();
                            theSceneObjPropBag.GetValue += new PropertySpecEventHandler(thePropertyBag_GetValue);
                            theSceneObjPropBag.SetValue += new PropertySpecEventHandler(thePropertyBag_SetValue);

                            for (int pSetIdx = 0; pSetIdx < theSceneObj.getNumberOfPropertySets(); pSetIdx++)
                            {
                                PropertySetDotNET theProp = theSceneObj.getPropertySetAt(pSetIdx);
                                if (theProp != null)
                                {
                                    for (int pIdx = 0; pIdx < theProp.getNumberOfProperties(); pIdx++)
                                    {
                                        if (theProp.getPropertyAt(pIdx) is PropertyBoolDotNET)
                                        {
                                            PropertyBoolDotNET boolProp = theProp.getPropertyAt(pIdx) as PropertyBoolDotNET;

                                            theSceneObjPropBag.Properties.Add(new PropertySpec(boolProp.getName(), typeof(bool),
                                                                                       theProp.getName(), "(Boolean)", boolProp.getValue(), boolProp));
                                        }
                                        else if (theProp.getPropertyAt(pIdx) is PropertyIntDotNET)
                                        {
                                            PropertyIntDotNET intProp = theProp.getPropertyAt(pIdx) as PropertyIntDotNET;

                                            theSceneObjPropBag.Properties.Add(new PropertySpec(intProp.getName(), typeof(int),
                                                                                       theProp.getName(), "(Int)", intProp.getValue(), intProp));
                                        }
                                        else if (theProp.getPropertyAt(pIdx) is PropertyIntArrayDotNET)
                                        {
                                            PropertyIntArrayDotNET intArray = theProp.getPropertyAt(pIdx) as PropertyIntArrayDotNET;

                                            theSceneObjPropBag.Properties.Add(new PropertySpec(intArray.getName(), typeof(string),
                                                                                       theProp.getName(), "(Int)", intArray.getValueAsString(), intArray));
                                        }
                                        else if (theProp.getPropertyAt(pIdx) is PropertyFloatDotNET)
                                        {
                                            PropertyFloatDotNET floatProp = theProp.getPropertyAt(pIdx) as PropertyFloatDotNET;

                                            theSceneObjPropBag.Properties.Add(new PropertySpec(floatProp.getName(), typeof(float),
                                                                                       theProp.getName(), "(Float)", floatProp.getValue(), floatProp));
                                        }
                                        else if (theProp.getPropertyAt(pIdx) is PropertyDoubleDotNET)
                                        {
                                            PropertyDoubleDotNET dblProp = theProp.getPropertyAt(pIdx) as PropertyDoubleDotNET;

                                            theSceneObjPropBag.Properties.Add(new PropertySpec(dblProp.getName(), typeof(double),
                                                                                       theProp.getName(), "(Double)", dblProp.getValue(), dblProp));
                                        }
                                        else if (theProp.getPropertyAt(pIdx) is PropertyStringDotNET)
                                        {
                                            PropertyStringDotNET stringProp = theProp.getPropertyAt(pIdx) as PropertyStringDotNET;

                                            // Allow for multiline string editor if string contains a http prefix.
                                            bool editorIsMultiLine = false;
                                            string textValue = stringProp.getValue();
                                            if (textValue.Contains("http")) editorIsMultiLine = true;
                                            if (textValue.Contains("www.")) editorIsMultiLine = true;

                                            if (_devDefaultState)
                                            {
                                                theSceneObjPropBag.Properties.Add(new PropertySpec(stringProp.getName(), typeof(PropertyStringDotNET),
                                                                                           theProp.getName(), "(String)", stringProp.getValue(), stringProp));
                                            }
                                            else
                                            {
                                                if (editorIsMultiLine)
                                                {
                                                    theSceneObjPropBag.Properties.Add(new PropertySpec(stringProp.getName(), typeof(string),
                                                                                  theProp.getName(), "(String)", stringProp.getValue(), stringProp, typeof(MultiLineTextEditor), typeof(string)));
                                                }
                                                else
                                                {
                                                    theSceneObjPropBag.Properties.Add(new PropertySpec(stringProp.getName(), typeof(string),
                                                                                           theProp.getName(), "(String)", stringProp.getValue(), stringProp));

                                                }
                                            }
                                        }
                                        else if (theProp.getPropertyAt(pIdx) is PropertyVec3DotNET)
                                        {
                                            PropertyVec3DotNET vec3Prop = theProp.getPropertyAt(pIdx) as PropertyVec3DotNET;

                                            theSceneObjPropBag.Properties.Add(new PropertySpec(vec3Prop.getName(), typeof(PropertyVec3DotNET),
                                                                                       theProp.getName(), "(Vec3)", vec3Prop, vec3Prop));
                                        }
                                    }
                                }
                            }
                            arrList.Add(theSceneObjPropBag);
                        }
                    }
                }
            }

            // SelectedObjects is set only when at least one bag was built. Otherwise the grid
            // stays as cleared at the start.
            if (arrList.Count > 0)
                propertyGrid.SelectedObjects = arrList.ToArray();

            
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose (disposing true). The base class
            // is always given its turn.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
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
            this.Text = "Properties";
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// The grid raises this whenever it needs a value, so it shows the engine's state at read
        /// time rather than the value captured in Rebuild. A PropertyObject of any other type
        /// leaves e.Value as the bag supplied it.
        /// </summary>
        private void thePropertyBag_GetValue(object sender, PropertySpecEventArgs e)
        {
            if (e.Property.PropertyObject is PropertyBoolDotNET)
            {
                PropertyBoolDotNET boolProp = e.Property.PropertyObject as PropertyBoolDotNET;
                // Each branch returns a value whose type matches the type given to that property's
                // spec in Rebuild. For example, an int array comes back as its string form.
                e.Value = boolProp.getValue();
            }
            else if (e.Property.PropertyObject is PropertyIntDotNET)
            {
                PropertyIntDotNET intProp = e.Property.PropertyObject as PropertyIntDotNET;
                e.Value = intProp.getValue();
            }
            else if (e.Property.PropertyObject is PropertyIntArrayDotNET)
            {
                PropertyIntArrayDotNET intArray = e.Property.PropertyObject as PropertyIntArrayDotNET;
                e.Value = intArray.getValueAsString();
            }
            else if (e.Property.PropertyObject is PropertyFloatDotNET)
            {
                PropertyFloatDotNET floatProp = e.Property.PropertyObject as PropertyFloatDotNET;
                e.Value = floatProp.getValue();
            }
            else if (e.Property.PropertyObject is PropertyDoubleDotNET)
            {
                PropertyDoubleDotNET dblProp = e.Property.PropertyObject as PropertyDoubleDotNET;
                e.Value = dblProp.getValue();
            }
            else if (e.Property.PropertyObject is PropertyStringDotNET)
            {
                PropertyStringDotNET strProp = e.Property.PropertyObject as PropertyStringDotNET;
                e.Value = strProp.getValue();
            }
            else if (e.Property.PropertyObject is PropertyVec3DotNET)
            {
                PropertyVec3DotNET v3Prop = e.Property.PropertyObject as PropertyVec3DotNET;
                e.Value = v3Prop;
            }
        }

        /// <summary>
        /// Called after a grid edit. The casts are unboxing conversions and match the value types
        /// declared in Rebuild, such as float for PropertyFloatDotNET. A PropertyObject whose type
        /// has no branch here, including the int array, receives nothing.
        /// </summary>
        private void thePropertyBag_SetValue(object sender, PropertySpecEventArgs e)
        {
            if (e.Property.PropertyObject is PropertyBoolDotNET)
            {
                PropertyBoolDotNET boolProp = e.Property.PropertyObject as PropertyBoolDotNET;
                boolProp.setValue((bool)e.Value);
            }
            else if (e.Property.PropertyObject is PropertyIntDotNET)
            {
                PropertyIntDotNET intProp = e.Property.PropertyObject as PropertyIntDotNET;
                intProp.setValue((int)e.Value);
            }
            else if (e.Property.PropertyObject is PropertyFloatDotNET)
            {
                PropertyFloatDotNET floatProp = e.Property.PropertyObject as PropertyFloatDotNET;
                floatProp.setValue((float)e.Value);
            }
            else if (e.Property.PropertyObject is PropertyDoubleDotNET)
            {
                PropertyDoubleDotNET dblProp = e.Property.PropertyObject as PropertyDoubleDotNET;
                dblProp.setValue((double)e.Value);
            }
            else if (e.Property.PropertyObject is PropertyStringDotNET)
            {
                PropertyStringDotNET strProp = e.Property.PropertyObject as PropertyStringDotNET;
                strProp.setValue((string)e.Value);
            }
            else if (e.Property.PropertyObject is PropertyVec3DotNET)
            {
                // No support for set value yet
                PropertyVec3DotNET v3Prop = e.Property.PropertyObject as PropertyVec3DotNET;
            }
        }

    }

    /// <summary>
    /// A grid editor that shows a string in a read-only RichTextBox drop-down and opens http or
    /// https links clicked inside it.
    /// </summary>
    public class MultiLineTextEditor : UITypeEditor
    {
        /// <summary>
        /// Set anew by every EditValue call. It is kept as a field only so the current call can
        /// show the drop-down.
        /// </summary>
        private IWindowsFormsEditorService _editorService;

        // Indicate that we want to display a drop-down editor
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Makes the grid show an arrow button on the row that opens the control from
            // EditValue.
            return UITypeEditorEditStyle.DropDown;
        }

        // Custom editing code
        public override object EditValue(ITypeDescriptorContext context,
                                         IServiceProvider provider,
                                         object value)
        {
            // Get reference to editor service
            _editorService = (IWindowsFormsEditorService)
                     provider.GetService(typeof(IWindowsFormsEditorService));

            // Create a multiline text box
            RichTextBox mRichTextBox = new RichTextBox();

            mRichTextBox.Multiline = true;
            mRichTextBox.WordWrap = true;
            // Read-only, so the text returned after the drop-down closes is the text that was
            // passed in. RichTextBox highlights URLs by default, which is what raises LinkClicked.
            mRichTextBox.ReadOnly = true;
            mRichTextBox.BorderStyle = BorderStyle.None;

            // A non-string value becomes null through the as cast.
            mRichTextBox.Text = value as string;

            // A new RichTextBox and handler are created on every edit, so no state carries over
            // between drop-downs.
            mRichTextBox.LinkClicked += new LinkClickedEventHandler(mRichTextBox_LinkClicked);

            // Use editor service to display the drop-down
            _editorService.DropDownControl(mRichTextBox);

            // Return edited value
            return mRichTextBox.Text;
        }

        // Open link when clicked
        void mRichTextBox_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            string link = e.LinkText;
            // An empty or null link text opens nothing.
            if (string.IsNullOrEmpty(link))
                return;

            Uri uri;
            if (!Uri.TryCreate(link, UriKind.Absolute, out uri) &&
                link.StartsWith("www.", StringComparison.OrdinalIgnoreCase))
            {
                Uri.TryCreate("http://" + link, UriKind.Absolute, out uri);
            }

            // Only http and https URIs are opened. Other schemes, or a failed parse, are ignored.
            if (uri != null && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                // The absolute URI is handed to Process.Start, which leaves the system to open it.
                Process.Start(uri.AbsoluteUri);
            }
        }

    }
}
