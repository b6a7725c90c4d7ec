/*
 * Lets the user edit the geometry and feature import options of an IfcSettingsManager in a
 * fixed-size modal form. The constructor snapshots the options, builds the controls, fills them
 * from the options and only then subscribes the handlers. From then on, each checkbox or radio
 * change, and each text box Leave, writes that control's value into the shared options object and
 * raises a modified flag. Text entries are parsed with the current culture, a rejected entry
 * brings back the stored value, and the three deflection values must also be positive. OK saves
 * the settings file when the flag is set, Cancel copies the snapshot back, and Defaults resets the
 * options and refills the controls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ViewerXbimInterface;

namespace ViewerGUIDotNet
{
    /// <summary>
    /// Modal editor for the advanced geometry options. Every control handler writes straight into
    /// the shared live options object, so changes take effect before OK. Cancel undoes them from a
    /// snapshot, and OK only persists them to the settings file.
    /// </summary>
    public class IfcOptionsDialogAdvanced : Form
    {
        /// <summary>
        /// The manager whose ifcImportOptions member every handler reads and writes. The dialog
        /// assigns this reference once in the constructor and never replaces it.
        /// </summary>
        IfcSettingsManager _ifcSettingsManager;

        /// <summary>
        /// The open-time state that Cancel restores. It is written only in the constructor, and
        /// Defaults does not touch it either, so Cancel after Defaults still brings back the values
        /// from when the dialog opened.
        /// </summary>
        IfcImportOptions _ifcImportOptionsUnmodified;

        /// <summary>
        /// ifcSettingsMngr is dereferenced at once, so a null argument throws before any control
        /// exists. The order of the steps inside is fixed: snapshot, controls, values, then
        /// handlers.
        /// </summary>
        public IfcOptionsDialogAdvanced(IfcSettingsManager ifcSettingsMngr)
        {
            // Starting false means OK on a dialog the user never touched writes nothing to the
            // settings file.
            _hasBeenModified = false; 

            _ifcSettingsManager = ifcSettingsMngr;

            // The snapshot must be taken before InitializeComponent and before any handler can
            // edit the live options. It is a deep copy, so later edits to the live object cannot
            // reach it. Cancel relies on it being the state at open time.
            _ifcImportOptionsUnmodified = _ifcSettingsManager.ifcImportOptions.CreateDeepCopy();

            // This creates every control with its designer values and wires only groupBox1_Enter.
            // The designer's Checked defaults therefore produce no writes into the options.
            InitializeComponent();

            // This runs before any handler is wired below. Setting Checked and Text here therefore
            // neither writes back into the options nor sets _hasBeenModified. Wiring the handlers
            // first would mark a freshly opened, untouched dialog as modified.
            transferValuesFromSettings(); 

            radioButton_FileTolerance_Geometry.CheckedChanged += new EventHandler(RadioButton_FileTolerance_Geometry_CheckedChanged);

            // Text boxes commit on Leave rather than on TextChanged. Partial input is parsed only
            // when focus moves away, and the Text assignments the handlers make themselves never
            // re-enter them.
            textBox_CustomTolerance_Geometry.Leave += new EventHandler(TextBox_CustomTolerance_Geometry_Leave);
            textBox_FuzzyFactor_Geometry.Leave += new EventHandler(TextBox_FuzzyFactor_Geometry_Leave);

            radioButton_Multiple_Geometry.CheckedChanged += new EventHandler(RadioButtons_BoolOp_Geometry_CheckedChanged);
            radioButton_Individual_Geometry.CheckedChanged += new EventHandler(RadioButtons_BoolOp_Geometry_CheckedChanged);
            radioButton_Fallback_Geometry.CheckedChanged += new EventHandler(RadioButtons_BoolOp_Geometry_CheckedChanged);

            checkBox_Topology_Geometry.CheckedChanged += new EventHandler(CheckBox_Topology_Geometry_CheckedChanged);
            checkBox_Unify_Geometry.CheckedChanged += new EventHandler(CheckBox_Unify_Geometry_CheckedChanged);


            // The feature group repeats the geometry wiring control for control, with each handler
            // writing the Feature-suffixed option.
            radioButton_FileTolerance_Feature.CheckedChanged += new EventHandler(RadioButton_FileTolerance_Feature_CheckedChanged);

            textBox_CustomTolerance_Feature.Leave += new EventHandler(TextBox_CustomTolerance_Feature_Leave);
            textBox_FuzzyFactor_Feature.Leave += new EventHandler(TextBox_FuzzyFactor_Feature_Leave);

            radioButton_Multiple_Feature.CheckedChanged += new EventHandler(RadioButtons_BoolOp_Feature_CheckedChanged);
            radioButton_Individual_Feature.CheckedChanged += new EventHandler(RadioButtons_BoolOp_Feature_CheckedChanged);
            radioButton_Fallback_Feature.CheckedChanged += new EventHandler(RadioButtons_BoolOp_Feature_CheckedChanged);

            checkBox_Topology_Feature.CheckedChanged += new EventHandler(CheckBox_Topology_Feature_CheckedChanged);
            checkBox_Unify_Feature.CheckedChanged += new EventHandler(CheckBox_Unify_Feature_CheckedChanged);


            // The three deflection boxes sit outside both group boxes. Their handlers add a
            // positive-value check that the tolerance and fuzzy-factor handlers lack.
            textBox_LinearDeflection.Leave += new EventHandler(TextBox_LinearDeflection_Leave);
            textBox_AngularDeflection.Leave += new EventHandler(TextBox_AngularDeflection_Leave);
            textBox_RebarFactor.Leave += new EventHandler(TextBox_RebarFactor_Leave);

            button_Defaults.Click += new EventHandler(Button_Defaults_Click);

            button_Cancel.Click += new EventHandler(Button_Cancel_Click);

            button_OK.Click += new EventHandler(Button_OK_Click);
        }

        /// <summary>
        /// These six deflection controls are declared outside the designer region, but
        /// InitializeComponent creates, places and adds them like all the others.
        /// </summary>
        Label label_linearDeflection;
        TextBox textBox_LinearDeflection;
        Label label_AngularDeflection;
        TextBox textBox_AngularDeflection;
        Label label_RebarFactor;
        TextBox textBox_RebarFactor;

        /// <summary>
        /// Set by every edit handler and by Defaults, and cleared only after a save. It is set even
        /// when the typed text is rejected, so a rejected entry still leads to a save on OK.
        /// </summary>
        bool _hasBeenModified;  

        /// <summary>
        /// This commits the rebar-and-railing angular deflection and has three outcomes. For
        /// example, "abc" shows the numeric message and restores the box, "0" or "-1" shows the
        /// positive message and restores it, and "2" is stored as 2 and shown again.
        /// </summary>
        void TextBox_RebarFactor_Leave(object sender, EventArgs e)
        {
            _hasBeenModified = true;

            double newValue;

            // TryParse and ToString both use the current culture, so entry and display stay
            // consistent with each other. That is also why the designer texts use a comma, as in
            // "1,5".
            if (!double.TryParse(textBox_RebarFactor.Text, out newValue))
            {
                // MessageBox.Show blocks inside the Leave handler, so the text is restored only
                // after the user dismisses the message.
                MessageBox.Show("Must enter numeric value!");

                // On a rejected entry the box shows the last accepted value again, so the text
                // never disagrees with the options object.
                textBox_RebarFactor.Text =
                    _ifcSettingsManager.ifcImportOptions.RebarAndRailingAngularDeflection.ToString();

                return;
            }

            // The deflection values must be strictly positive. Zero and negatives are refused, and
            // the text box reverts to the stored value.
            if (newValue <= 0.0)
            {
                MessageBox.Show("Value must be positive!");

                textBox_RebarFactor.Text =
                    _ifcSettingsManager.ifcImportOptions.RebarAndRailingAngularDeflection.ToString();

                return;
            }

            // Only a value that passed both the parse and the range check reaches the options
            // object.
            _ifcSettingsManager.ifcImportOptions.RebarAndRailingAngularDeflection = newValue;

            // Rewriting the text normalises the display. For example "0,50" is shown again as
            // "0,5".
            textBox_RebarFactor.Text =
                _ifcSettingsManager.ifcImportOptions.RebarAndRailingAngularDeflection.ToString();
        }

        /// <summary>
        /// This is the same parse, range check and restore path as the rebar handler, applied to
        /// AngularDeflection. For example, typing "0" shows the positive-value message and puts the
        /// previous angle back into the box.
        /// </summary>
        void TextBox_AngularDeflection_Leave(object sender, EventArgs e)
        {
            _hasBeenModified = true;

            double newValue;

            if (!double.TryParse(textBox_AngularDeflection.Text, out newValue))
            {
                MessageBox.Show("Must enter numeric value!");

                textBox_AngularDeflection.Text =
                    _ifcSettingsManager.ifcImportOptions.AngularDeflection.ToString();

                return;
            }

            if (newValue <= 0.0)
            {
                MessageBox.Show("Value must be positive!");

                textBox_AngularDeflection.Text =
                    _ifcSettingsManager.ifcImportOptions.AngularDeflection.ToString();

                return;
            }

            _ifcSettingsManager.ifcImportOptions.AngularDeflection = newValue;

            textBox_AngularDeflection.Text =
                _ifcSettingsManager.ifcImportOptions.AngularDeflection.ToString();
        }

        /// <summary>
        /// This is the same path again for LinearDeflection. Non-numeric text, and any value at or
        /// below zero, is refused and replaced by the stored value.
        /// </summary>
        void TextBox_LinearDeflection_Leave(object sender, EventArgs e)
        {
            _hasBeenModified = true;

            double newValue;

            if (!double.TryParse(textBox_LinearDeflection.Text, out newValue))
            {
                MessageBox.Show("Must enter numeric value!");

                textBox_LinearDeflection.Text =
                    _ifcSettingsManager.ifcImportOptions.LinearDeflection.ToString();

                return;
            }

            if (newValue <= 0.0)
            {
                MessageBox.Show("Value must be positive!");

                textBox_LinearDeflection.Text =
                    _ifcSettingsManager.ifcImportOptions.LinearDeflection.ToString();

                return;
            }

            _ifcSettingsManager.ifcImportOptions.LinearDeflection = newValue;

            textBox_LinearDeflection.Text =
                _ifcSettingsManager.ifcImportOptions.LinearDeflection.ToString();
        }

        /// <summary>
        /// Enter reaches this handler too, because button_OK is the form's AcceptButton. When the
        /// flag is clear no file write happens, yet the dialog still closes with OK. Clearing the
        /// flag after the save means a repeated OK on the same instance saves again only after a
        /// new edit.
        /// </summary>
        void Button_OK_Click(object sender, EventArgs e)
        {
            button_OK.Focus();

            if (_hasBeenModified)
            {
                // Focus is taken from the text box being edited above, so its Leave handler
                // has already stored the value and set the flag. That is why the last edit is
                // included in the save. Closing follows from the button's DialogResult.
                _ifcSettingsManager.SaveSettingsFile();

                _hasBeenModified = false; 
            }
        }

        /// <summary>
        /// The live options object keeps its identity, and only its parameters are copied back from
        /// the snapshot. Nothing is saved here, so the settings file keeps its contents from before
        /// the dialog opened. Esc reaches this handler too, through CancelButton.
        /// </summary>
        void Button_Cancel_Click(object sender, EventArgs e)
        {
            // Clicking Cancel moves focus, so a pending text box Leave runs first and commits its
            // value. This restore then overwrites that value along with every other edit. The
            // button's DialogResult closes the form after this handler returns.
            _ifcSettingsManager.ifcImportOptions.CopyParametersFrom(_ifcImportOptionsUnmodified);
        }

        /// <summary>
        /// SetDefaultsAdvanced changes only the live options. Nothing reaches the file until OK,
        /// and Cancel still restores the open-time snapshot.
        /// </summary>
        void Button_Defaults_Click(object sender, EventArgs e)
        {
            _ifcSettingsManager.ifcImportOptions.SetDefaultsAdvanced();

            // The handlers are wired by now, so setting Checked here fires CheckedChanged. Those
            // handlers write the just-defaulted values back unchanged and set the flag. Text
            // changes fire no Leave, so the text boxes are not re-parsed.
            transferValuesFromSettings();

            // The flag is set explicitly here. Checkbox and radio handlers fire only for controls
            // whose state actually changed, and the text boxes fire none, so if every default
            // already matched the screen, nothing else would raise it.
            _hasBeenModified = true; 
        }

        /// <summary>
        /// A checkbox raises CheckedChanged only on an actual change. Setting Checked to its
        /// current value fires nothing and sets no flag.
        /// </summary>
        void CheckBox_Unify_Geometry_CheckedChanged(object sender, EventArgs e)
        {
            // The if/else stores the box's state as a bool, so after this handler runs
            // UnifyGeometry equals Checked.
            if (checkBox_Unify_Geometry.Checked)
            {
                _ifcSettingsManager.ifcImportOptions.UnifyGeometry = true;
            }
            else
            {
                _ifcSettingsManager.ifcImportOptions.UnifyGeometry = false;
            }

            _hasBeenModified = true; 
        }

        /// <summary>
        /// This follows the same pattern as the unify handler, for CheckTopologyGeometry.
        /// importPropertySets below reads this same checkbox.
        /// </summary>
        void CheckBox_Topology_Geometry_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox_Topology_Geometry.Checked)
            {
                _ifcSettingsManager.ifcImportOptions.CheckTopologyGeometry = true;
            }
            else
            {
                _ifcSettingsManager.ifcImportOptions.CheckTopologyGeometry = false;
            }

            _hasBeenModified = true; 
        }

        /// <summary>
        /// All three radios share this handler, and a switch raises CheckedChanged on both the old
        /// and the new button. The handler reads the group's current state rather than the sender,
        /// so both calls store the same mode.
        /// </summary>
        void RadioButtons_BoolOp_Geometry_CheckedChanged(object sender, EventArgs e)
        {
            // If no radio in the group is checked, no branch matches and
            // BooleanOperationModeGeometry keeps its previous value, though the flag is still set
            // below.
            if (radioButton_Multiple_Geometry.Checked)
            {
                _ifcSettingsManager.ifcImportOptions.BooleanOperationModeGeometry =
                    BooleanOperationMode.Multiple;
            }
            else if (radioButton_Individual_Geometry.Checked)
            {
                _ifcSettingsManager.ifcImportOptions.BooleanOperationModeGeometry =
                    BooleanOperationMode.Individual;

            }
            else if (radioButton_Fallback_Geometry.Checked)
            {
                _ifcSettingsManager.ifcImportOptions.BooleanOperationModeGeometry =
                    BooleanOperationMode.MultipleWithIndividualFallback;
            }

            _hasBeenModified = true; 
        }

        /// <summary>
        /// This parses and stores FuzzyFactorGeometry. For example, "6" stores 6, while "x" shows
        /// the numeric message and restores the stored fuzzy factor.
        /// </summary>
        void TextBox_FuzzyFactor_Geometry_Leave(object sender, EventArgs e)
        {
            _hasBeenModified = true;

            double fuzzyFactorNew;

            if (!double.TryParse(textBox_FuzzyFactor_Geometry.Text, out fuzzyFactorNew))
            {
                MessageBox.Show("Must enter numeric value!");

                textBox_FuzzyFactor_Geometry.Text =
                    _ifcSettingsManager.ifcImportOptions.FuzzyFactorGeometry.ToString();

                return;
            }

            // The fuzzy factor has no range check: zero or a negative number is stored as typed.
            // Only non-numeric text is rejected.
            _ifcSettingsManager.ifcImportOptions.FuzzyFactorGeometry = fuzzyFactorNew;

            textBox_FuzzyFactor_Geometry.Text = _ifcSettingsManager.ifcImportOptions.FuzzyFactorGeometry.ToString();
        }

        /// <summary>
        /// This parses and stores CustomPrecisionGeometry through the same parse-or-restore path as
        /// the fuzzy factor. The handler never changes precisionModeGeometry; only the radio
        /// handler below does.
        /// </summary>
        void TextBox_CustomTolerance_Geometry_Leave(object sender, EventArgs e)
        {
            _hasBeenModified = true;

            double customPrecisionNew;

            if (!double.TryParse(textBox_CustomTolerance_Geometry.Text, out customPrecisionNew))
            {
                MessageBox.Show("Must enter numeric value!");

                textBox_CustomTolerance_Geometry.Text =
                    _ifcSettingsManager.ifcImportOptions.CustomPrecisionGeometry.ToString();

                return;
            }

            // The custom tolerance has no range check either. It is stored even while file
            // tolerance is selected and the box is disabled, so it is kept for later use.
            _ifcSettingsManager.ifcImportOptions.CustomPrecisionGeometry = customPrecisionNew;

            textBox_CustomTolerance_Geometry.Text =
                _ifcSettingsManager.ifcImportOptions.CustomPrecisionGeometry.ToString();


        }

        /// <summary>
        /// Only the file-tolerance radio is subscribed. It also raises CheckedChanged when it
        /// becomes unchecked, which is how choosing custom tolerance reaches the else branch.
        /// </summary>
        void RadioButton_FileTolerance_Geometry_CheckedChanged(object sender, EventArgs e)
        {
            // For example, clicking "Use custom tolerance" unchecks this radio, so the else branch
            // stores CustomPrecision and enables the value box. Clicking back checks it again and
            // runs the if branch.
            if (radioButton_FileTolerance_Geometry.Checked)
            {
                _ifcSettingsManager.ifcImportOptions.precisionModeGeometry = PrecisionMode.FilePrecision;

                // The custom value box is editable only in custom mode. transferValuesFromSettings
                // keeps this same rule when it loads values.
                textBox_CustomTolerance_Geometry.Enabled = false;
            }
            else
            {
                _ifcSettingsManager.ifcImportOptions.precisionModeGeometry = PrecisionMode.CustomPrecision;

                textBox_CustomTolerance_Geometry.Enabled = true;
            }

            _hasBeenModified = true;
        }

        /// <summary>
        /// This is the feature counterpart of the geometry unify handler. It stores the box's state
        /// in UnifyFeature and raises the flag.
        /// </summary>
        void CheckBox_Unify_Feature_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox_Unify_Feature.Checked)
            {
                _ifcSettingsManager.ifcImportOptions.UnifyFeature = true;
            }
            else
            {
                _ifcSettingsManager.ifcImportOptions.UnifyFeature = false;
            }

            _hasBeenModified = true;
        }

        /// <summary>
        /// This is the feature counterpart of the geometry topology handler. It stores the box's
        /// state in CheckTopologyFeature.
        /// </summary>
        void CheckBox_Topology_Feature_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox_Topology_Feature.Checked)
            {
                _ifcSettingsManager.ifcImportOptions.CheckTopologyFeature = true;
            }
            else
            {
                _ifcSettingsManager.ifcImportOptions.CheckTopologyFeature = false;
            }

            _hasBeenModified = true;
        }

        /// <summary>
        /// This mirrors the geometry boolean-mode handler, writing BooleanOperationModeFeature
        /// instead.
        /// </summary>
        void RadioButtons_BoolOp_Feature_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton_Multiple_Feature.Checked)
            {
                _ifcSettingsManager.ifcImportOptions.BooleanOperationModeFeature =
                    BooleanOperationMode.Multiple;
            }
            else if (radioButton_Individual_Feature.Checked)
            {
                _ifcSettingsManager.ifcImportOptions.BooleanOperationModeFeature =
                    BooleanOperationMode.Individual;

            }
            else if (radioButton_Fallback_Feature.Checked)
            {
                _ifcSettingsManager.ifcImportOptions.BooleanOperationModeFeature =
                    BooleanOperationMode.MultipleWithIndividualFallback;
            }

            _hasBeenModified = true;
        }

        /// <summary>
        /// This parses and stores FuzzyFactorFeature with no range check. Non-numeric text brings
        /// back the stored value.
        /// </summary>
        void TextBox_FuzzyFactor_Feature_Leave(object sender, EventArgs e)
        {
            _hasBeenModified = true;

            double fuzzyFactorNew;

            if (!double.TryParse(textBox_FuzzyFactor_Feature.Text, out fuzzyFactorNew))
            {
                MessageBox.Show("Must enter numeric value!");

                textBox_FuzzyFactor_Feature.Text =
                    _ifcSettingsManager.ifcImportOptions.FuzzyFactorFeature.ToString();

                return;
            }

            _ifcSettingsManager.ifcImportOptions.FuzzyFactorFeature = fuzzyFactorNew;

            textBox_FuzzyFactor_Feature.Text = _ifcSettingsManager.ifcImportOptions.FuzzyFactorFeature.ToString();
        }

        /// <summary>
        /// This parses and stores CustomPrecisionFeature. As with geometry, it leaves
        /// precisionModeFeature to the file-tolerance radio handler.
        /// </summary>
        void TextBox_CustomTolerance_Feature_Leave(object sender, EventArgs e)
        {
            _hasBeenModified = true;

            double customPrecisionNew;

            if (!double.TryParse(textBox_CustomTolerance_Feature.Text, out customPrecisionNew))
            {
                MessageBox.Show("Must enter numeric value!");

                textBox_CustomTolerance_Feature.Text =
                    _ifcSettingsManager.ifcImportOptions.CustomPrecisionFeature.ToString();

                return;
            }

            _ifcSettingsManager.ifcImportOptions.CustomPrecisionFeature = customPrecisionNew;

            textBox_CustomTolerance_Feature.Text =
                _ifcSettingsManager.ifcImportOptions.CustomPrecisionFeature.ToString();


        }

        /// <summary>
        /// This mirrors the geometry handler, using the feature options and controls.
        /// </summary>
        void RadioButton_FileTolerance_Feature_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton_FileTolerance_Feature.Checked)
            {
                _ifcSettingsManager.ifcImportOptions.precisionModeFeature = PrecisionMode.FilePrecision;

                textBox_CustomTolerance_Feature.Enabled = false;
            }
            else
            {
                _ifcSettingsManager.ifcImportOptions.precisionModeFeature = PrecisionMode.CustomPrecision;

                textBox_CustomTolerance_Feature.Enabled = true;
            }

            _hasBeenModified = true;
        }

        /// <summary>
        /// Pushes the live options into the controls. The constructor and Defaults use it. Any
        /// option missing here would show its designer default instead of the stored value.
        /// </summary>
        void transferValuesFromSettings()
        {
            // Both precision radios share one group box, so checking one lets Windows Forms
            // uncheck the other. Only the radio matching the stored mode is therefore set here.
            if (_ifcSettingsManager.ifcImportOptions.precisionModeGeometry ==
                PrecisionMode.FilePrecision)
            {
                radioButton_FileTolerance_Geometry.Checked = true;

                // The custom value is shown in both modes so that it is not lost when switching to
                // custom.
                textBox_CustomTolerance_Geometry.Text =
                    _ifcSettingsManager.ifcImportOptions.CustomPrecisionGeometry.ToString();

                textBox_CustomTolerance_Geometry.Enabled = false;
            }
            else
            {
                radioButton_CustomTolerance_Geometry.Checked = true;

                textBox_CustomTolerance_Geometry.Text =
                    _ifcSettingsManager.ifcImportOptions.CustomPrecisionGeometry.ToString();

                textBox_CustomTolerance_Geometry.Enabled = true;
            }

            // These texts use the same current-culture ToString as the Leave handlers, so what is
            // shown and what is parsed on the next Leave agree on the decimal separator.
            textBox_LinearDeflection.Text = _ifcSettingsManager.ifcImportOptions.LinearDeflection.ToString();

            textBox_AngularDeflection.Text = _ifcSettingsManager.ifcImportOptions.AngularDeflection.ToString();

            textBox_RebarFactor.Text = _ifcSettingsManager.ifcImportOptions.RebarAndRailingAngularDeflection.ToString();

            textBox_FuzzyFactor_Geometry.Text =
                _ifcSettingsManager.ifcImportOptions.FuzzyFactorGeometry.ToString();

            // If the stored mode matches none of the three values, no radio is set. The designer
            // default, Multiple, or the previous selection then stays visible without being
            // written back.
            if (_ifcSettingsManager.ifcImportOptions.BooleanOperationModeGeometry ==
                BooleanOperationMode.Multiple)
            {
                radioButton_Multiple_Geometry.Checked = true;
            }
            else if (_ifcSettingsManager.ifcImportOptions.BooleanOperationModeGeometry ==
                     BooleanOperationMode.Individual)
            {
                radioButton_Individual_Geometry.Checked = true;
            }
            else if (_ifcSettingsManager.ifcImportOptions.BooleanOperationModeGeometry ==
                     BooleanOperationMode.MultipleWithIndividualFallback)
            {
                radioButton_Fallback_Geometry.Checked = true;
            }

            // Both branches assign Checked, so the box matches the option whatever the designer
            // default was. The designer leaves geometry topology checked and feature topology
            // unchecked.
            if (_ifcSettingsManager.ifcImportOptions.CheckTopologyGeometry)
            {
                checkBox_Topology_Geometry.Checked = true;
            }
            else
            {
                checkBox_Topology_Geometry.Checked = false;
            }

            if (_ifcSettingsManager.ifcImportOptions.UnifyGeometry)
            {
                checkBox_Unify_Geometry.Checked = true;
            }
            else
            {
                checkBox_Unify_Geometry.Checked = false;
            }

            // The feature section repeats the geometry section against the Feature-suffixed
            // options and controls. Its designer default is custom tolerance, which this block
            // overrides when the stored mode is file precision.
            if (_ifcSettingsManager.ifcImportOptions.precisionModeFeature ==
                PrecisionMode.FilePrecision)
            {
                radioButton_FileTolerance_Feature.Checked = true;

                textBox_CustomTolerance_Feature.Text =
                    _ifcSettingsManager.ifcImportOptions.CustomPrecisionFeature.ToString();

                textBox_CustomTolerance_Feature.Enabled = false;
            }
            else
            {
                radioButton_CustomTolerance_Feature.Checked = true;

                textBox_CustomTolerance_Feature.Text =
                    _ifcSettingsManager.ifcImportOptions.CustomPrecisionFeature.ToString();

                textBox_CustomTolerance_Feature.Enabled = true;
            }

            textBox_FuzzyFactor_Feature.Text =
                _ifcSettingsManager.ifcImportOptions.FuzzyFactorFeature.ToString();

            if (_ifcSettingsManager.ifcImportOptions.BooleanOperationModeFeature ==
                BooleanOperationMode.Multiple)
            {
                radioButton_Multiple_Feature.Checked = true;
            }
            else if (_ifcSettingsManager.ifcImportOptions.BooleanOperationModeFeature ==
                     BooleanOperationMode.Individual)
            {
                radioButton_Individual_Feature.Checked = true;
            }
            else if (_ifcSettingsManager.ifcImportOptions.BooleanOperationModeFeature ==
                     BooleanOperationMode.MultipleWithIndividualFallback)
            {
                radioButton_Fallback_Feature.Checked = true;
            }

            if (_ifcSettingsManager.ifcImportOptions.CheckTopologyFeature)
            {
                checkBox_Topology_Feature.Checked = true;
            }
            else
            {
                checkBox_Topology_Feature.Checked = false;
            }

            if (_ifcSettingsManager.ifcImportOptions.UnifyFeature)
            {
                checkBox_Unify_Feature.Checked = true;
            }
            else
            {
                checkBox_Unify_Feature.Checked = false;
            }
        }

        /// <summary>
        /// This returns the checked state of the geometry file-tolerance radio. It reads the
        /// control, not ifcImportOptions.
        /// </summary>
        public bool useDatabase()
        {
            if (radioButton_FileTolerance_Geometry.Checked)
            {
                return true;
            }

            return false;  
        }

        /// <summary>
        /// This returns the checked state of the geometry topology checkbox, read from the control.
        /// </summary>
        public bool importPropertySets()
        {
            if (checkBox_Topology_Geometry.Checked)
            {
                return true;
            }

            return false;   
        }

        /// <summary>
        /// This returns false regardless of any control or option.
        /// </summary>
        public bool importIfcSpace()
        {
            return false; 
        }

        /// <summary>
        /// This returns the checked state of the geometry unify checkbox, read from the control.
        /// </summary>
        public bool IgnoreSweptDiskSolidParams()
        {
            if (checkBox_Unify_Geometry.Checked)
            {
                return true; 
            }

            return false; 
        }

        /// <summary>
        /// The standard designer disposal of the components container, followed by the base form
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// This container is never assigned in InitializeComponent, so Dispose skips it. The child
        /// controls are disposed through the form's Controls collection by base.Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Both buttons set DialogResult in InitializeComponent and serve as the form's
        /// AcceptButton and CancelButton, so Enter and Esc reach the same handlers as a click.
        /// </summary>
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_OK;
        /// <summary>
        /// The Checked and Text values the designer gives these geometry controls are overwritten
        /// by transferValuesFromSettings before any option handler is attached.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBox_Topology_Geometry;
        private System.Windows.Forms.GroupBox groupBox_Geometry;
        private System.Windows.Forms.CheckBox checkBox_Unify_Geometry;
        private TextBox textBox_CustomTolerance_Geometry;
        private RadioButton radioButton_CustomTolerance_Geometry;
        private RadioButton radioButton_FileTolerance_Geometry;
        private GroupBox groupBox_Precision_Geometry;
        private GroupBox groupBox_BoolOp_Geometry;
        private RadioButton radioButton_Fallback_Geometry;
        private RadioButton radioButton_Individual_Geometry;
        private RadioButton radioButton_Multiple_Geometry;
        private TextBox textBox_FuzzyFactor_Geometry;
        private Label label_FuzzyFactor_Geometry;
        /// <summary>
        /// The feature controls mirror the geometry ones in type, position within their group box
        /// and tab order.
        /// </summary>
        private GroupBox groupBox_Feature;
        private GroupBox groupBox_Precision_Feature;
        private RadioButton radioButton_FileTolerance_Feature;
        private RadioButton radioButton_CustomTolerance_Feature;
        private TextBox textBox_CustomTolerance_Feature;
        private GroupBox groupBox_BoolOp_Feature;
        private RadioButton radioButton_Fallback_Feature;
        private RadioButton radioButton_Individual_Feature;
        private RadioButton radioButton_Multiple_Feature;
        private CheckBox checkBox_Unify_Feature;
        private TextBox textBox_FuzzyFactor_Feature;
        private CheckBox checkBox_Topology_Feature;
        private Label label_FuzzyFactor_Feature;
        /// <summary>
        /// No DialogResult is assigned to this button, unlike OK and Cancel, so clicking it keeps
        /// the dialog open.
        /// </summary>
        private Button button_Defaults;

        /// <summary>
        /// This builds two 329 by 348 group boxes side by side. Each holds a precision group, a
        /// fuzzy-factor row, a boolean-mode group and two checkboxes, with the deflection rows and
        /// the buttons placed below. Layout is suspended while the controls are added and resumed
        /// at the end. The form is a fixed dialog without minimize or maximize boxes, and it scales
        /// with the font.
        /// </summary>
        private void InitializeComponent()
        {
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.checkBox_Topology_Geometry = new System.Windows.Forms.CheckBox();
            this.groupBox_Geometry = new System.Windows.Forms.GroupBox();
            this.groupBox_Precision_Geometry = new System.Windows.Forms.GroupBox();
            this.radioButton_FileTolerance_Geometry = new System.Windows.Forms.RadioButton();
            this.radioButton_CustomTolerance_Geometry = new System.Windows.Forms.RadioButton();
            this.textBox_CustomTolerance_Geometry = new System.Windows.Forms.TextBox();
            this.groupBox_BoolOp_Geometry = new System.Windows.Forms.GroupBox();
            this.radioButton_Fallback_Geometry = new System.Windows.Forms.RadioButton();
            this.radioButton_Individual_Geometry = new System.Windows.Forms.RadioButton();
            this.radioButton_Multiple_Geometry = new System.Windows.Forms.RadioButton();
            this.checkBox_Unify_Geometry = new System.Windows.Forms.CheckBox();
            this.textBox_FuzzyFactor_Geometry = new System.Windows.Forms.TextBox();
            this.label_FuzzyFactor_Geometry = new System.Windows.Forms.Label();
            this.groupBox_Feature = new System.Windows.Forms.GroupBox();
            this.groupBox_Precision_Feature = new System.Windows.Forms.GroupBox();
            this.radioButton_FileTolerance_Feature = new System.Windows.Forms.RadioButton();
            this.radioButton_CustomTolerance_Feature = new System.Windows.Forms.RadioButton();
            this.textBox_CustomTolerance_Feature = new System.Windows.Forms.TextBox();
            this.groupBox_BoolOp_Feature = new System.Windows.Forms.GroupBox();
            this.radioButton_Fallback_Feature = new System.Windows.Forms.RadioButton();
            this.radioButton_Individual_Feature = new System.Windows.Forms.RadioButton();
            this.radioButton_Multiple_Feature = new System.Windows.Forms.RadioButton();
            this.checkBox_Unify_Feature = new System.Windows.Forms.CheckBox();
            this.textBox_FuzzyFactor_Feature = new System.Windows.Forms.TextBox();
            this.checkBox_Topology_Feature = new System.Windows.Forms.CheckBox();
            this.label_FuzzyFactor_Feature = new System.Windows.Forms.Label();
            this.button_Defaults = new System.Windows.Forms.Button();
            this.label_linearDeflection = new System.Windows.Forms.Label();
            this.textBox_LinearDeflection = new System.Windows.Forms.TextBox();
            this.label_AngularDeflection = new System.Windows.Forms.Label();
            this.textBox_AngularDeflection = new System.Windows.Forms.TextBox();
            this.label_RebarFactor = new System.Windows.Forms.Label();
            this.textBox_RebarFactor = new System.Windows.Forms.TextBox();
            this.groupBox_Geometry.SuspendLayout();
            this.groupBox_Precision_Geometry.SuspendLayout();
            this.groupBox_BoolOp_Geometry.SuspendLayout();
            this.groupBox_Feature.SuspendLayout();
            this.groupBox_Precision_Feature.SuspendLayout();
            this.groupBox_BoolOp_Feature.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_Cancel
            // 
            this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(622, 451);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 4;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // button_OK
            // 
            this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(541, 451);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 3;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // checkBox_Topology_Geometry
            // 
            this.checkBox_Topology_Geometry.AutoSize = true;
            this.checkBox_Topology_Geometry.Checked = true;
            this.checkBox_Topology_Geometry.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_Topology_Geometry.Location = new System.Drawing.Point(6, 285);
            this.checkBox_Topology_Geometry.Name = "checkBox_Topology_Geometry";
            this.checkBox_Topology_Geometry.Size = new System.Drawing.Size(127, 21);
            this.checkBox_Topology_Geometry.TabIndex = 2;
            this.checkBox_Topology_Geometry.Text = "Check topology";
            this.checkBox_Topology_Geometry.UseVisualStyleBackColor = true;
            // 
            // groupBox_Geometry
            // 
            this.groupBox_Geometry.Controls.Add(this.groupBox_Precision_Geometry);
            this.groupBox_Geometry.Controls.Add(this.groupBox_BoolOp_Geometry);
            this.groupBox_Geometry.Controls.Add(this.checkBox_Unify_Geometry);
            this.groupBox_Geometry.Controls.Add(this.textBox_FuzzyFactor_Geometry);
            this.groupBox_Geometry.Controls.Add(this.checkBox_Topology_Geometry);
            this.groupBox_Geometry.Controls.Add(this.label_FuzzyFactor_Geometry);
            this.groupBox_Geometry.Location = new System.Drawing.Point(12, 13);
            this.groupBox_Geometry.Name = "groupBox_Geometry";
            this.groupBox_Geometry.Size = new System.Drawing.Size(329, 348);
            this.groupBox_Geometry.TabIndex = 11;
            this.groupBox_Geometry.TabStop = false;
            this.groupBox_Geometry.Text = "Geometry (shapes)";
            this.groupBox_Geometry.Enter += new System.EventHandler(this.groupBox1_Enter);
            // 
            // groupBox_Precision_Geometry
            // 
            this.groupBox_Precision_Geometry.Controls.Add(this.radioButton_FileTolerance_Geometry);
            this.groupBox_Precision_Geometry.Controls.Add(this.radioButton_CustomTolerance_Geometry);
            this.groupBox_Precision_Geometry.Controls.Add(this.textBox_CustomTolerance_Geometry);
            this.groupBox_Precision_Geometry.Location = new System.Drawing.Point(6, 26);
            this.groupBox_Precision_Geometry.Name = "groupBox_Precision_Geometry";
            this.groupBox_Precision_Geometry.Size = new System.Drawing.Size(313, 81);
            this.groupBox_Precision_Geometry.TabIndex = 15;
            this.groupBox_Precision_Geometry.TabStop = false;
            this.groupBox_Precision_Geometry.Text = "Precision/Tolerance";
            // 
            // radioButton_FileTolerance_Geometry
            // 
            this.radioButton_FileTolerance_Geometry.AutoSize = true;
            this.radioButton_FileTolerance_Geometry.Checked = true;
            this.radioButton_FileTolerance_Geometry.Location = new System.Drawing.Point(6, 21);
            this.radioButton_FileTolerance_Geometry.Name = "radioButton_FileTolerance_Geometry";
            this.radioButton_FileTolerance_Geometry.Size = new System.Drawing.Size(139, 21);
            this.radioButton_FileTolerance_Geometry.TabIndex = 0;
            this.radioButton_FileTolerance_Geometry.TabStop = true;
            this.radioButton_FileTolerance_Geometry.Text = "Use file tolerance";
            this.radioButton_FileTolerance_Geometry.UseVisualStyleBackColor = true;
            // 
            // radioButton_CustomTolerance_Geometry
            // 
            this.radioButton_CustomTolerance_Geometry.AutoSize = true;
            this.radioButton_CustomTolerance_Geometry.Location = new System.Drawing.Point(6, 48);
            this.radioButton_CustomTolerance_Geometry.Name = "radioButton_CustomTolerance_Geometry";
            this.radioButton_CustomTolerance_Geometry.Size = new System.Drawing.Size(170, 21);
            this.radioButton_CustomTolerance_Geometry.TabIndex = 1;
            this.radioButton_CustomTolerance_Geometry.Text = "Use custom tolerance:";
            this.radioButton_CustomTolerance_Geometry.UseVisualStyleBackColor = true;
            // 
            // textBox_CustomTolerance_Geometry
            // 
            this.textBox_CustomTolerance_Geometry.Location = new System.Drawing.Point(182, 47);
            this.textBox_CustomTolerance_Geometry.Name = "textBox_CustomTolerance_Geometry";
            this.textBox_CustomTolerance_Geometry.Size = new System.Drawing.Size(54, 22);
            this.textBox_CustomTolerance_Geometry.TabIndex = 3;
            this.textBox_CustomTolerance_Geometry.Text = "0,03";
            // 
            // groupBox_BoolOp_Geometry
            // 
            this.groupBox_BoolOp_Geometry.Controls.Add(this.radioButton_Fallback_Geometry);
            this.groupBox_BoolOp_Geometry.Controls.Add(this.radioButton_Individual_Geometry);
            this.groupBox_BoolOp_Geometry.Controls.Add(this.radioButton_Multiple_Geometry);
            this.groupBox_BoolOp_Geometry.Location = new System.Drawing.Point(6, 155);
            this.groupBox_BoolOp_Geometry.Name = "groupBox_BoolOp_Geometry";
            this.groupBox_BoolOp_Geometry.Size = new System.Drawing.Size(313, 115);
            this.groupBox_BoolOp_Geometry.TabIndex = 14;
            this.groupBox_BoolOp_Geometry.TabStop = false;
            this.groupBox_BoolOp_Geometry.Text = "Boolean Operation Mode";
            // 
            // radioButton_Fallback_Geometry
            // 
            this.radioButton_Fallback_Geometry.AutoSize = true;
            this.radioButton_Fallback_Geometry.Location = new System.Drawing.Point(7, 76);
            this.radioButton_Fallback_Geometry.Name = "radioButton_Fallback_Geometry";
            this.radioButton_Fallback_Geometry.Size = new System.Drawing.Size(300, 21);
            this.radioButton_Fallback_Geometry.TabIndex = 2;
            this.radioButton_Fallback_Geometry.Text = "Multiple with individual fallback on warnings";
            this.radioButton_Fallback_Geometry.UseVisualStyleBackColor = true;
            // 
            // radioButton_Individual_Geometry
            // 
            this.radioButton_Individual_Geometry.AutoSize = true;
            this.radioButton_Individual_Geometry.Location = new System.Drawing.Point(7, 49);
            this.radioButton_Individual_Geometry.Name = "radioButton_Individual_Geometry";
            this.radioButton_Individual_Geometry.Size = new System.Drawing.Size(88, 21);
            this.radioButton_Individual_Geometry.TabIndex = 1;
            this.radioButton_Individual_Geometry.Text = "Individual";
            this.radioButton_Individual_Geometry.UseVisualStyleBackColor = true;
            // 
            // radioButton_Multiple_Geometry
            // 
            this.radioButton_Multiple_Geometry.AutoSize = true;
            this.radioButton_Multiple_Geometry.Checked = true;
            this.radioButton_Multiple_Geometry.Location = new System.Drawing.Point(7, 22);
            this.radioButton_Multiple_Geometry.Name = "radioButton_Multiple_Geometry";
            this.radioButton_Multiple_Geometry.Size = new System.Drawing.Size(128, 21);
            this.radioButton_Multiple_Geometry.TabIndex = 0;
            this.radioButton_Multiple_Geometry.TabStop = true;
            this.radioButton_Multiple_Geometry.Text = "Multiple at once";
            this.radioButton_Multiple_Geometry.UseVisualStyleBackColor = true;
            // 
            // checkBox_Unify_Geometry
            // 
            this.checkBox_Unify_Geometry.AutoSize = true;
            this.checkBox_Unify_Geometry.Checked = true;
            this.checkBox_Unify_Geometry.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_Unify_Geometry.Location = new System.Drawing.Point(6, 312);
            this.checkBox_Unify_Geometry.Name = "checkBox_Unify_Geometry";
            this.checkBox_Unify_Geometry.Size = new System.Drawing.Size(105, 21);
            this.checkBox_Unify_Geometry.TabIndex = 13;
            this.checkBox_Unify_Geometry.Text = "Unify shape";
            this.checkBox_Unify_Geometry.UseVisualStyleBackColor = true;
            // 
            // textBox_FuzzyFactor_Geometry
            // 
            this.textBox_FuzzyFactor_Geometry.Location = new System.Drawing.Point(96, 119);
            this.textBox_FuzzyFactor_Geometry.Name = "textBox_FuzzyFactor_Geometry";
            this.textBox_FuzzyFactor_Geometry.Size = new System.Drawing.Size(55, 22);
            this.textBox_FuzzyFactor_Geometry.TabIndex = 5;
            this.textBox_FuzzyFactor_Geometry.Text = "6";
            // 
            // label_FuzzyFactor_Geometry
            // 
            this.label_FuzzyFactor_Geometry.AutoSize = true;
            this.label_FuzzyFactor_Geometry.Location = new System.Drawing.Point(3, 122);
            this.label_FuzzyFactor_Geometry.Name = "label_FuzzyFactor_Geometry";
            this.label_FuzzyFactor_Geometry.Size = new System.Drawing.Size(89, 17);
            this.label_FuzzyFactor_Geometry.TabIndex = 4;
            this.label_FuzzyFactor_Geometry.Text = "Fuzzy factor:";
            // 
            // groupBox_Feature
            // 
            this.groupBox_Feature.Controls.Add(this.groupBox_Precision_Feature);
            this.groupBox_Feature.Controls.Add(this.groupBox_BoolOp_Feature);
            this.groupBox_Feature.Controls.Add(this.checkBox_Unify_Feature);
            this.groupBox_Feature.Controls.Add(this.textBox_FuzzyFactor_Feature);
            this.groupBox_Feature.Controls.Add(this.checkBox_Topology_Feature);
            this.groupBox_Feature.Controls.Add(this.label_FuzzyFactor_Feature);
            this.groupBox_Feature.Location = new System.Drawing.Point(367, 13);
            this.groupBox_Feature.Name = "groupBox_Feature";
            this.groupBox_Feature.Size = new System.Drawing.Size(329, 348);
            this.groupBox_Feature.TabIndex = 16;
            this.groupBox_Feature.TabStop = false;
            this.groupBox_Feature.Text = "Feature elements (i.e. opening cuts)";
            // 
            // groupBox_Precision_Feature
            // 
            this.groupBox_Precision_Feature.Controls.Add(this.radioButton_FileTolerance_Feature);
            this.groupBox_Precision_Feature.Controls.Add(this.radioButton_CustomTolerance_Feature);
            this.groupBox_Precision_Feature.Controls.Add(this.textBox_CustomTolerance_Feature);
            this.groupBox_Precision_Feature.Location = new System.Drawing.Point(6, 26);
            this.groupBox_Precision_Feature.Name = "groupBox_Precision_Feature";
            this.groupBox_Precision_Feature.Size = new System.Drawing.Size(313, 81);
            this.groupBox_Precision_Feature.TabIndex = 15;
            this.groupBox_Precision_Feature.TabStop = false;
            this.groupBox_Precision_Feature.Text = "Precision/Tolerance";
            // 
            // radioButton_FileTolerance_Feature
            // 
            this.radioButton_FileTolerance_Feature.AutoSize = true;
            this.radioButton_FileTolerance_Feature.Location = new System.Drawing.Point(6, 21);
            this.radioButton_FileTolerance_Feature.Name = "radioButton_FileTolerance_Feature";
            this.radioButton_FileTolerance_Feature.Size = new System.Drawing.Size(139, 21);
            this.radioButton_FileTolerance_Feature.TabIndex = 0;
            this.radioButton_FileTolerance_Feature.TabStop = true;
            this.radioButton_FileTolerance_Feature.Text = "Use file tolerance";
            this.radioButton_FileTolerance_Feature.UseVisualStyleBackColor = true;
            // 
            // radioButton_CustomTolerance_Feature
            // 
            this.radioButton_CustomTolerance_Feature.AutoSize = true;
            this.radioButton_CustomTolerance_Feature.Checked = true;
            this.radioButton_CustomTolerance_Feature.Location = new System.Drawing.Point(6, 48);
            this.radioButton_CustomTolerance_Feature.Name = "radioButton_CustomTolerance_Feature";
            this.radioButton_CustomTolerance_Feature.Size = new System.Drawing.Size(170, 21);
            this.radioButton_CustomTolerance_Feature.TabIndex = 1;
            this.radioButton_CustomTolerance_Feature.TabStop = true;
            this.radioButton_CustomTolerance_Feature.Text = "Use custom tolerance:";
            this.radioButton_CustomTolerance_Feature.UseVisualStyleBackColor = true;
            // 
            // textBox_CustomTolerance_Feature
            // 
            this.textBox_CustomTolerance_Feature.Location = new System.Drawing.Point(182, 47);
            this.textBox_CustomTolerance_Feature.Name = "textBox_CustomTolerance_Feature";
            this.textBox_CustomTolerance_Feature.Size = new System.Drawing.Size(54, 22);
            this.textBox_CustomTolerance_Feature.TabIndex = 3;
            this.textBox_CustomTolerance_Feature.Text = "0,03";
            // 
            // groupBox_BoolOp_Feature
            // 
            this.groupBox_BoolOp_Feature.Controls.Add(this.radioButton_Fallback_Feature);
            this.groupBox_BoolOp_Feature.Controls.Add(this.radioButton_Individual_Feature);
            this.groupBox_BoolOp_Feature.Controls.Add(this.radioButton_Multiple_Feature);
            this.groupBox_BoolOp_Feature.Location = new System.Drawing.Point(6, 155);
            this.groupBox_BoolOp_Feature.Name = "groupBox_BoolOp_Feature";
            this.groupBox_BoolOp_Feature.Size = new System.Drawing.Size(313, 115);
            this.groupBox_BoolOp_Feature.TabIndex = 14;
            this.groupBox_BoolOp_Feature.TabStop = false;
            this.groupBox_BoolOp_Feature.Text = "Boolean Operation Mode";
            // 
            // radioButton_Fallback_Feature
            // 
            this.radioButton_Fallback_Feature.AutoSize = true;
            this.radioButton_Fallback_Feature.Location = new System.Drawing.Point(7, 76);
            this.radioButton_Fallback_Feature.Name = "radioButton_Fallback_Feature";
            this.radioButton_Fallback_Feature.Size = new System.Drawing.Size(300, 21);
            this.radioButton_Fallback_Feature.TabIndex = 2;
            this.radioButton_Fallback_Feature.Text = "Multiple with individual fallback on warnings";
            this.radioButton_Fallback_Feature.UseVisualStyleBackColor = true;
            // 
            // radioButton_Individual_Feature
            // 
            this.radioButton_Individual_Feature.AutoSize = true;
            this.radioButton_Individual_Feature.Location = new System.Drawing.Point(7, 49);
            this.radioButton_Individual_Feature.Name = "radioButton_Individual_Feature";
            this.radioButton_Individual_Feature.Size = new System.Drawing.Size(88, 21);
            this.radioButton_Individual_Feature.TabIndex = 1;
            this.radioButton_Individual_Feature.Text = "Individual";
            this.radioButton_Individual_Feature.UseVisualStyleBackColor = true;
            // 
            // radioButton_Multiple_Feature
            // 
            this.radioButton_Multiple_Feature.AutoSize = true;
            this.radioButton_Multiple_Feature.Checked = true;
            this.radioButton_Multiple_Feature.Location = new System.Drawing.Point(7, 22);
            this.radioButton_Multiple_Feature.Name = "radioButton_Multiple_Feature";
            this.radioButton_Multiple_Feature.Size = new System.Drawing.Size(128, 21);
            this.radioButton_Multiple_Feature.TabIndex = 0;
            this.radioButton_Multiple_Feature.TabStop = true;
            this.radioButton_Multiple_Feature.Text = "Multiple at once";
            this.radioButton_Multiple_Feature.UseVisualStyleBackColor = true;
            // 
            // checkBox_Unify_Feature
            // 
            this.checkBox_Unify_Feature.AutoSize = true;
            this.checkBox_Unify_Feature.Location = new System.Drawing.Point(6, 312);
            this.checkBox_Unify_Feature.Name = "checkBox_Unify_Feature";
            this.checkBox_Unify_Feature.Size = new System.Drawing.Size(105, 21);
            this.checkBox_Unify_Feature.TabIndex = 13;
            this.checkBox_Unify_Feature.Text = "Unify shape";
            this.checkBox_Unify_Feature.UseVisualStyleBackColor = true;
            // 
            // textBox_FuzzyFactor_Feature
            // 
            this.textBox_FuzzyFactor_Feature.Location = new System.Drawing.Point(96, 119);
            this.textBox_FuzzyFactor_Feature.Name = "textBox_FuzzyFactor_Feature";
            this.textBox_FuzzyFactor_Feature.Size = new System.Drawing.Size(55, 22);
            this.textBox_FuzzyFactor_Feature.TabIndex = 5;
            this.textBox_FuzzyFactor_Feature.Text = "6";
            // 
            // checkBox_Topology_Feature
            // 
            this.checkBox_Topology_Feature.AutoSize = true;
            this.checkBox_Topology_Feature.Location = new System.Drawing.Point(6, 285);
            this.checkBox_Topology_Feature.Name = "checkBox_Topology_Feature";
            this.checkBox_Topology_Feature.Size = new System.Drawing.Size(127, 21);
            this.checkBox_Topology_Feature.TabIndex = 2;
            this.checkBox_Topology_Feature.Text = "Check topology";
            this.checkBox_Topology_Feature.UseVisualStyleBackColor = true;
            // 
            // label_FuzzyFactor_Feature
            // 
            this.label_FuzzyFactor_Feature.AutoSize = true;
            this.label_FuzzyFactor_Feature.Location = new System.Drawing.Point(3, 122);
            this.label_FuzzyFactor_Feature.Name = "label_FuzzyFactor_Feature";
            this.label_FuzzyFactor_Feature.Size = new System.Drawing.Size(89, 17);
            this.label_FuzzyFactor_Feature.TabIndex = 4;
            this.label_FuzzyFactor_Feature.Text = "Fuzzy factor:";
            // 
            // button_Defaults
            // 
            this.button_Defaults.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Defaults.Location = new System.Drawing.Point(460, 451);
            this.button_Defaults.Name = "button_Defaults";
            this.button_Defaults.Size = new System.Drawing.Size(75, 23);
            this.button_Defaults.TabIndex = 17;
            this.button_Defaults.Text = "Defaults";
            this.button_Defaults.UseVisualStyleBackColor = true;
            // 
            // label_linearDeflection
            // 
            this.label_linearDeflection.AutoSize = true;
            this.label_linearDeflection.Location = new System.Drawing.Point(12, 382);
            this.label_linearDeflection.Name = "label_linearDeflection";
            this.label_linearDeflection.Size = new System.Drawing.Size(153, 17);
            this.label_linearDeflection.TabIndex = 18;
            this.label_linearDeflection.Text = "Linear deflection (mm):";
            // 
            // textBox_LinearDeflection
            // 
            this.textBox_LinearDeflection.Location = new System.Drawing.Point(172, 382);
            this.textBox_LinearDeflection.Name = "textBox_LinearDeflection";
            this.textBox_LinearDeflection.Size = new System.Drawing.Size(62, 22);
            this.textBox_LinearDeflection.TabIndex = 19;
            this.textBox_LinearDeflection.Text = "5,0";
            // 
            // label_AngularDeflection
            // 
            this.label_AngularDeflection.AutoSize = true;
            this.label_AngularDeflection.Location = new System.Drawing.Point(12, 419);
            this.label_AngularDeflection.Name = "label_AngularDeflection";
            this.label_AngularDeflection.Size = new System.Drawing.Size(161, 17);
            this.label_AngularDeflection.TabIndex = 20;
            this.label_AngularDeflection.Text = "Angular deflection (rad):";
            // 
            // textBox_AngularDeflection
            // 
            this.textBox_AngularDeflection.Location = new System.Drawing.Point(180, 419);
            this.textBox_AngularDeflection.Name = "textBox_AngularDeflection";
            this.textBox_AngularDeflection.Size = new System.Drawing.Size(54, 22);
            this.textBox_AngularDeflection.TabIndex = 21;
            this.textBox_AngularDeflection.Text = "0,5";
            // 
            // label_RebarFactor
            // 
            this.label_RebarFactor.AutoSize = true;
            this.label_RebarFactor.Location = new System.Drawing.Point(294, 382);
            this.label_RebarFactor.Name = "label_RebarFactor";
            this.label_RebarFactor.Size = new System.Drawing.Size(297, 17);
            this.label_RebarFactor.TabIndex = 22;
            this.label_RebarFactor.Text = "Angular deflection for rebar and railings (rad):";
            // 
            // textBox_RebarFactor
            // 
            this.textBox_RebarFactor.Location = new System.Drawing.Point(596, 382);
            this.textBox_RebarFactor.Name = "textBox_RebarFactor";
            this.textBox_RebarFactor.Size = new System.Drawing.Size(93, 22);
            this.textBox_RebarFactor.TabIndex = 23;
            this.textBox_RebarFactor.Text = "1,5";
            // 
            // IfcOptionsDialogAdvanced
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(709, 486);
            this.Controls.Add(this.textBox_RebarFactor);
            this.Controls.Add(this.label_RebarFactor);
            this.Controls.Add(this.textBox_AngularDeflection);
            this.Controls.Add(this.label_AngularDeflection);
            this.Controls.Add(this.textBox_LinearDeflection);
            this.Controls.Add(this.label_linearDeflection);
            this.Controls.Add(this.button_Defaults);
            this.Controls.Add(this.groupBox_Feature);
            this.Controls.Add(this.groupBox_Geometry);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IfcOptionsDialogAdvanced";
            this.Text = "IFC Advanced Import Options (geometry creation)";
            this.groupBox_Geometry.ResumeLayout(false);
            this.groupBox_Geometry.PerformLayout();
            this.groupBox_Precision_Geometry.ResumeLayout(false);
            this.groupBox_Precision_Geometry.PerformLayout();
            this.groupBox_BoolOp_Geometry.ResumeLayout(false);
            this.groupBox_BoolOp_Geometry.PerformLayout();
            this.groupBox_Feature.ResumeLayout(false);
            this.groupBox_Feature.PerformLayout();
            this.groupBox_Precision_Feature.ResumeLayout(false);
            this.groupBox_Precision_Feature.PerformLayout();
            this.groupBox_BoolOp_Feature.ResumeLayout(false);
            this.groupBox_BoolOp_Feature.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// InitializeComponent subscribes this to groupBox_Geometry.Enter. Its body is empty, so
        /// entering that group has no effect.
        /// </summary>
        private void groupBox1_Enter(object sender, EventArgs e)
        {

        }
    }
}
