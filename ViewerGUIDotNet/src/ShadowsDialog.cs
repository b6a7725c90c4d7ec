/*
 * Shows and edits a scene handler's shadow settings, applying each change to the scene while the
 * dialog is open and undoing them on Cancel. The constructor reads every setting into an
 * _original/_current field pair, fills the controls, sets which controls are enabled, and only
 * then attaches the event handlers. After that, each combo box, check box, radio button and
 * text-box Leave stores its new value in the matching _current field, and most of these handlers
 * forward it to the scene handler straight away. OK asks the handler to write its settings file.
 * Cancel sends every _original value back. Several setters take grouped values, so a handler sends
 * the other _current values of its group along with the one that changed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ViewerGUIDotNet
{
    /// <summary>
    /// Each instance serves one editing session: the values it shows come from the scene handler
    /// given to the constructor, and all edits go back to that same handler.
    /// </summary>
    public class ShadowsDialog : Form
    {
        private System.Windows.Forms.RadioButton radioButton_NoShadows;
        private System.Windows.Forms.RadioButton radioButton_SunlightShadows;
        private System.Windows.Forms.ComboBox comboBox_NumCascades;
        private System.Windows.Forms.ComboBox comboBox_Resolution;
        private System.Windows.Forms.Label label_NumCascades;
        private System.Windows.Forms.Label label_Resolution;
        /// <summary>
        /// Every getter and setter call goes through this handler. It is set once in the
        /// constructor and dereferenced there right away, so a null handler fails at construction.
        /// </summary>
        private daltaRio.SceneHandlerDotNET _sceneHandlerDotNET;
        private System.Windows.Forms.TextBox textBox_DistributionFactor;
        private System.Windows.Forms.Label label_DistributionFactor;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_OK;

        /// <summary>
        /// True when the scene handler reports that it tries to use the GPU renderer. It decides
        /// whether the High quality radio button can be enabled, and when false it forces the
        /// starting EVSM flag off.
        /// </summary>
        private bool supportHQShadows;
        /// <summary>
        /// Each setting is held as a pair. The _original value is read once in the constructor and
        /// used only by Cancel to restore the handler. The _current value follows the controls and
        /// is what each change sends.
        /// </summary>
        private bool useShadows_original, useShadows_current;
        private bool useEVSM_original, useEVSM_current;
        private int numCSM_original, numCSM_current;
        private int shadowMapSize_original, shadowMapSize_current;
        private float distributionFactor_original, distributionFactor_current;
        private float nearRange_original, nearRange_current;
        private float farRange_original, farRange_current;

        /// <summary>
        /// PCF width in samples, one of 1, 3, 5 or 7 to match the combo box items. Its starting
        /// value is the constant 3 and is not read from the scene handler.
        /// </summary>
        private int pcfFilterWidth_original, pcfFilterWidth_current;
        private float polygonOffsetFactor_original, polygonOffsetFactor_current;
        private float polygonOffsetUnits_original, polygonOffsetUnits_current;

        /// <summary>
        /// The MSAA level is 1 or 4. The scene handler only takes a boolean, so any level above 1
        /// means MSAA on.
        /// </summary>
        private int msaaLevel_original, msaaLevel_current;
        /// <summary>
        /// The EVSM blur width is 1, 5, 9 or 13. As with MSAA, the handler only learns whether the
        /// width is above 1, so 5, 9 and 13 all send the same blur flag.
        /// </summary>
        private int evsmFilterWidth_original, evsmFilterWidth_current;
        private bool useAniso_original, useAniso_current;
        private System.Windows.Forms.TextBox textBox_NearRange;
        private System.Windows.Forms.Label label_NearRange;
        private System.Windows.Forms.TextBox textBox_FarRange;
        private System.Windows.Forms.Label label_FarRange;
        private System.Windows.Forms.GroupBox groupBox_QualityFiltering;
        private System.Windows.Forms.CheckBox checkBox_AnisotropicFiltering;
        private System.Windows.Forms.Label label_BlurFilterWidth;
        private System.Windows.Forms.ComboBox comboBox_BlurFilterWidth;
        private System.Windows.Forms.Label label_MSAALevel;
        private System.Windows.Forms.ComboBox comboBox_MSAALevel;
        private System.Windows.Forms.Label label_MinVariance;
        private System.Windows.Forms.TextBox textBox_MinVariance;
        private System.Windows.Forms.Label label_NegativeExponent;
        private System.Windows.Forms.TextBox textBox_NegativeExponent;
        private System.Windows.Forms.Label label_PositiveExponent;
        private System.Windows.Forms.TextBox textBox_PositiveExponent;

        /// <summary>
        /// The two EVSM exponents and the minimum variance go to the handler together in one call,
        /// so each of their Leave handlers passes all three _current values.
        /// </summary>
        private float positiveExponent_original, positiveExponent_current;
        private float negativeExponent_original, negativeExponent_current;
        private float minimumVariance_original, minimumVariance_current;
        private System.Windows.Forms.RadioButton radioButton_HQ;
        private System.Windows.Forms.Label label_PolygonOffsetUnits;
        private System.Windows.Forms.TextBox textBox_PolygonOffsetUnits;
        private System.Windows.Forms.Label label_PolygonOffsetFactor;
        private System.Windows.Forms.TextBox textBox_PolygonOffsetFactor;
        private System.Windows.Forms.Label label_PCFFilterWidth;
        private System.Windows.Forms.ComboBox comboBox_PCFFilterWidth;
        private System.Windows.Forms.RadioButton radioButton_Standard;

        /// <summary>
        /// Requires a non-null scene handler. The order of steps matters: the controls are filled
        /// before any event handler is attached, so setting SelectedIndex, Checked and Text here
        /// does not call back into the scene handler. enableDisableControls then runs once against
        /// the loaded state.
        /// </summary>
        public ShadowsDialog(daltaRio.SceneHandlerDotNET theSceneHandler)
        {
            // Creates every control; this must run before any of them is touched below.
            InitializeComponent();
            _sceneHandlerDotNET = theSceneHandler;

            // Initialize original values.
            useShadows_original = _sceneHandlerDotNET.getUseShadows();  // C++
            useShadows_current = useShadows_original;

            useEVSM_original = _sceneHandlerDotNET.getUseEVSM();
            // The EVSM shaders come with the GPU (OpenGL 4.5) renderer, which shadows need.
            supportHQShadows = _sceneHandlerDotNET.getTryToUseGpuRenderer();
            // Temporary work around if no pixel or EVSM shader support but exists in UI file:
            if (!supportHQShadows)
            {
                // Without GPU renderer support the dialog starts on Standard. Cancel will then
                // also send false for EVSM, even if the handler had reported true.
                useEVSM_original = false;
            }
            useEVSM_current = useEVSM_original;

            numCSM_original = _sceneHandlerDotNET.getNumCSM();  // C++
            numCSM_current = numCSM_original;

            shadowMapSize_original = _sceneHandlerDotNET.getShadowMapSize();    // C++
            shadowMapSize_current = shadowMapSize_original;

            distributionFactor_original = _sceneHandlerDotNET.getShadowDistribution();   // C++
            distributionFactor_current = distributionFactor_original;

            nearRange_original = _sceneHandlerDotNET.getShadowNearRange();   // C++
            nearRange_current = nearRange_original;

            farRange_original = _sceneHandlerDotNET.getShadowFarRange(); // C++
            farRange_current = farRange_original;

            // Set initial values for all HQ shadow variables.
            pcfFilterWidth_original = 3;
            // This fixed start of 3 selects combo index 1 in setPcfWidthComboBox.
            pcfFilterWidth_current = pcfFilterWidth_original;

            polygonOffsetFactor_original = _sceneHandlerDotNET.getPolygonOffsetFactor(); // C++
            polygonOffsetFactor_current = polygonOffsetFactor_original;

            polygonOffsetUnits_original = _sceneHandlerDotNET.getPolygonOffsetUnits();   // C++
            polygonOffsetUnits_current = polygonOffsetUnits_original;

            // The handler only reports a flag: true maps to level 4 and false to level 1, the two
            // combo box items.
            msaaLevel_original = 1;
            if (_sceneHandlerDotNET.getUseEvsmMsaa())  // C++
                msaaLevel_original = 4;
            msaaLevel_current = msaaLevel_original;

            // In the same way, a blur flag of true becomes width 5 (index 1) and false becomes
            // width 1, so 9 and 13 are never the starting width.
            evsmFilterWidth_original = 1;
            if (_sceneHandlerDotNET.getUseEvsmBlur())  // C++
                evsmFilterWidth_original = 5;
            evsmFilterWidth_current = evsmFilterWidth_original;

            useAniso_original = _sceneHandlerDotNET.getUseAniso();  //C++
            useAniso_current = useAniso_original;

            positiveExponent_original = _sceneHandlerDotNET.getEvsmPositiveExponent();  // C++
            positiveExponent_current = positiveExponent_original;

            negativeExponent_original = _sceneHandlerDotNET.getEvsmNegativeExponent();   // C++
            negativeExponent_current = negativeExponent_original;

            minimumVariance_original = _sceneHandlerDotNET.getEvsmMinimumVariance();   // C++
            minimumVariance_current = minimumVariance_original;

            // Set initial value for all combo boxes.
            setNumCascadesComboBox();
            // None of these calls reaches a SelectedIndexChanged handler yet, because those
            // handlers are attached further down.
            setShadowMapSizeComboBox();
            setPcfWidthComboBox();
            setMsaaLevelComboBox();
            setEvsmBlurWidthComboBox();

            // Set check box.
            if (useAniso_original)
                checkBox_AnisotropicFiltering.Checked = true;
            else
                checkBox_AnisotropicFiltering.Checked = false;

            // Set radio buttons.
            if (useShadows_original)
                radioButton_SunlightShadows.Checked = true;
            else
                radioButton_NoShadows.Checked = true;

            // Set radio buttons that indicate whether HQ or not.
            if (useEVSM_original)
                radioButton_HQ.Checked = true;
            else
                radioButton_Standard.Checked = true;

            // Set values for all text boxes.
            textBox_DistributionFactor.Text = distributionFactor_original.ToString();
            textBox_NearRange.Text = nearRange_original.ToString();
            textBox_FarRange.Text = farRange_original.ToString();

            // For HQ shadows.
            textBox_PolygonOffsetFactor.Text = polygonOffsetFactor_original.ToString();
            textBox_PolygonOffsetUnits.Text = polygonOffsetUnits_original.ToString();
            textBox_PositiveExponent.Text = positiveExponent_original.ToString();
            textBox_NegativeExponent.Text = negativeExponent_original.ToString();
            textBox_MinVariance.Text = minimumVariance_original.ToString();


            // Set up controls to be enabled or disabled.
            enableDisableControls();


            // Associate event handlers with the two buttons.
            button_OK.Click += new EventHandler(this.OKButton_Click);
            button_Cancel.Click += new EventHandler(this.CancelButton_Click);

            // Setup of event handler for leaving text boxes (user can type new value).
            textBox_DistributionFactor.Leave += new System.EventHandler(this.textBox_DistributionFactor_Leave);
            // Text boxes are applied on Leave rather than on every keystroke. A value is parsed
            // and sent only once the user moves focus out of the box.
            textBox_NearRange.Leave += new System.EventHandler(this.textBox_NearRange_Leave);
            textBox_FarRange.Leave += new System.EventHandler(this.textBox_FarRange_Leave);

            // The HQ and PCF boxes use the same Leave pattern. A disabled box cannot take focus,
            // so its Leave handler does not run while it is greyed out.
            textBox_PolygonOffsetFactor.Leave += new System.EventHandler(this.textBox_PolygonOffsetFactor_Leave);
            textBox_PolygonOffsetUnits.Leave += new System.EventHandler(this.textBox_PolygonOffsetUnits_Leave);
            textBox_PositiveExponent.Leave += new System.EventHandler(this.textBox_PositiveExponent_Leave);
            textBox_NegativeExponent.Leave += new System.EventHandler(this.textBox_NegativeExponent_Leave);
            textBox_MinVariance.Leave += new System.EventHandler(this.textBox_MinVariance_Leave);

            // Setup of event handler for combo boxes.
            comboBox_NumCascades.SelectedIndexChanged += new EventHandler(OnNumCascadesComboBoxChanged);
            // SelectedIndexChanged also fires when code sets SelectedIndex. From here on, any such
            // assignment would push a value to the scene handler.
            comboBox_Resolution.SelectedIndexChanged += new EventHandler(OnShadowMapSizeComboBoxChanged);
            comboBox_PCFFilterWidth.SelectedIndexChanged += new EventHandler(OnPcfWidthComboBoxChanged);
            comboBox_MSAALevel.SelectedIndexChanged += new EventHandler(OnMsaaLevelComboBoxChanged);
            comboBox_BlurFilterWidth.SelectedIndexChanged += new EventHandler(OnEvsmBlurWidthComboBoxChanged);

            // Setup of event handler for check boxes.
            this.checkBox_AnisotropicFiltering.CheckStateChanged += new System.EventHandler(this.checkBox_UseAniso_CheckStateChanged);

            // Setup of event handler for radio buttons for use of shadows or not.
            this.radioButton_NoShadows.CheckedChanged += new System.EventHandler(this.radioButton_NoShadows_CheckedChanged);
            // Within each pair of radio buttons, a switch raises CheckedChanged on both buttons,
            // one being unchecked and one being checked. The handlers act only for the button that
            // became checked.
            this.radioButton_SunlightShadows.CheckedChanged += new System.EventHandler(this.radioButton_SunlightShadows_CheckedChanged);

            // Setup of radio buttons for type of shadows.
            this.radioButton_Standard.CheckedChanged += new System.EventHandler(this.radioButton_StandardShadows_CheckedChanged);
            this.radioButton_HQ.CheckedChanged += new System.EventHandler(this.radioButton_HQShadows_CheckedChanged);

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components holds designer-created components. It is disposed only on the
            // Dispose(true) path, not when called from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.radioButton_NoShadows = new System.Windows.Forms.RadioButton();
            this.radioButton_SunlightShadows = new System.Windows.Forms.RadioButton();
            this.comboBox_NumCascades = new System.Windows.Forms.ComboBox();
            this.comboBox_Resolution = new System.Windows.Forms.ComboBox();
            this.label_NumCascades = new System.Windows.Forms.Label();
            this.label_Resolution = new System.Windows.Forms.Label();
            this.textBox_DistributionFactor = new System.Windows.Forms.TextBox();
            this.label_DistributionFactor = new System.Windows.Forms.Label();
            this.textBox_NearRange = new System.Windows.Forms.TextBox();
            this.label_NearRange = new System.Windows.Forms.Label();
            this.textBox_FarRange = new System.Windows.Forms.TextBox();
            this.label_FarRange = new System.Windows.Forms.Label();
            this.groupBox_QualityFiltering = new System.Windows.Forms.GroupBox();
            this.radioButton_Standard = new System.Windows.Forms.RadioButton();
            this.comboBox_PCFFilterWidth = new System.Windows.Forms.ComboBox();
            this.label_PCFFilterWidth = new System.Windows.Forms.Label();
            this.textBox_PolygonOffsetFactor = new System.Windows.Forms.TextBox();
            this.label_PolygonOffsetFactor = new System.Windows.Forms.Label();
            this.textBox_PolygonOffsetUnits = new System.Windows.Forms.TextBox();
            this.label_PolygonOffsetUnits = new System.Windows.Forms.Label();
            this.radioButton_HQ = new System.Windows.Forms.RadioButton();
            this.textBox_PositiveExponent = new System.Windows.Forms.TextBox();
            this.label_PositiveExponent = new System.Windows.Forms.Label();
            this.textBox_NegativeExponent = new System.Windows.Forms.TextBox();
            this.label_NegativeExponent = new System.Windows.Forms.Label();
            this.textBox_MinVariance = new System.Windows.Forms.TextBox();
            this.label_MinVariance = new System.Windows.Forms.Label();
            this.comboBox_MSAALevel = new System.Windows.Forms.ComboBox();
            this.label_MSAALevel = new System.Windows.Forms.Label();
            this.comboBox_BlurFilterWidth = new System.Windows.Forms.ComboBox();
            this.label_BlurFilterWidth = new System.Windows.Forms.Label();
            this.checkBox_AnisotropicFiltering = new System.Windows.Forms.CheckBox();
            this.groupBox_QualityFiltering.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_Cancel
            // 
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(372, 598);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 7;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // button_OK
            // 
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(291, 598);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 6;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // radioButton_NoShadows
            // 
            this.radioButton_NoShadows.AutoSize = true;
            this.radioButton_NoShadows.Location = new System.Drawing.Point(13, 13);
            this.radioButton_NoShadows.Name = "radioButton_NoShadows";
            this.radioButton_NoShadows.Size = new System.Drawing.Size(108, 21);
            this.radioButton_NoShadows.TabIndex = 14;
            this.radioButton_NoShadows.TabStop = true;
            this.radioButton_NoShadows.Text = "No Shadows";
            this.radioButton_NoShadows.UseVisualStyleBackColor = true;
            // 
            // radioButton_SunlightShadows
            // 
            this.radioButton_SunlightShadows.AutoSize = true;
            this.radioButton_SunlightShadows.Location = new System.Drawing.Point(13, 41);
            this.radioButton_SunlightShadows.Name = "radioButton_SunlightShadows";
            this.radioButton_SunlightShadows.Size = new System.Drawing.Size(141, 21);
            this.radioButton_SunlightShadows.TabIndex = 15;
            this.radioButton_SunlightShadows.TabStop = true;
            this.radioButton_SunlightShadows.Text = "Sunlight Shadows";
            this.radioButton_SunlightShadows.UseVisualStyleBackColor = true;
            // 
            // comboBox_NumCascades
            // 
            this.comboBox_NumCascades.FormattingEnabled = true;
            this.comboBox_NumCascades.Items.AddRange(new object[] {
            "2",
            "3",
            "4"});
            this.comboBox_NumCascades.Location = new System.Drawing.Point(36, 69);
            this.comboBox_NumCascades.Name = "comboBox_NumCascades";
            this.comboBox_NumCascades.Size = new System.Drawing.Size(121, 24);
            this.comboBox_NumCascades.TabIndex = 16;
            // 
            // comboBox_Resolution
            // 
            this.comboBox_Resolution.FormattingEnabled = true;
            this.comboBox_Resolution.Items.AddRange(new object[] {
            "512",
            "1024",
            "2048"});
            this.comboBox_Resolution.Location = new System.Drawing.Point(36, 100);
            this.comboBox_Resolution.Name = "comboBox_Resolution";
            this.comboBox_Resolution.Size = new System.Drawing.Size(121, 24);
            this.comboBox_Resolution.TabIndex = 17;
            // 
            // label_NumCascades
            // 
            this.label_NumCascades.AutoSize = true;
            this.label_NumCascades.Location = new System.Drawing.Point(163, 72);
            this.label_NumCascades.Name = "label_NumCascades";
            this.label_NumCascades.Size = new System.Drawing.Size(138, 17);
            this.label_NumCascades.TabIndex = 18;
            this.label_NumCascades.Text = "Number of cascades";
            // 
            // label_Resolution
            // 
            this.label_Resolution.AutoSize = true;
            this.label_Resolution.Location = new System.Drawing.Point(163, 103);
            this.label_Resolution.Name = "label_Resolution";
            this.label_Resolution.Size = new System.Drawing.Size(155, 17);
            this.label_Resolution.TabIndex = 19;
            this.label_Resolution.Text = "Shadow map resolution";
            // 
            // textBox_DistributionFactor
            // 
            this.textBox_DistributionFactor.Location = new System.Drawing.Point(36, 130);
            this.textBox_DistributionFactor.Name = "textBox_DistributionFactor";
            this.textBox_DistributionFactor.Size = new System.Drawing.Size(100, 22);
            this.textBox_DistributionFactor.TabIndex = 20;
            // 
            // label_DistributionFactor
            // 
            this.label_DistributionFactor.AutoSize = true;
            this.label_DistributionFactor.Location = new System.Drawing.Point(142, 133);
            this.label_DistributionFactor.Name = "label_DistributionFactor";
            this.label_DistributionFactor.Size = new System.Drawing.Size(280, 17);
            this.label_DistributionFactor.TabIndex = 21;
            this.label_DistributionFactor.Text = "Distribution factor (0=linear, 1= logarithmic)";
            // 
            // textBox_NearRange
            // 
            this.textBox_NearRange.Location = new System.Drawing.Point(36, 158);
            this.textBox_NearRange.Name = "textBox_NearRange";
            this.textBox_NearRange.Size = new System.Drawing.Size(100, 22);
            this.textBox_NearRange.TabIndex = 22;
            // 
            // label_NearRange
            // 
            this.label_NearRange.AutoSize = true;
            this.label_NearRange.Location = new System.Drawing.Point(142, 161);
            this.label_NearRange.Name = "label_NearRange";
            this.label_NearRange.Size = new System.Drawing.Size(80, 17);
            this.label_NearRange.TabIndex = 23;
            this.label_NearRange.Text = "Near range";
            // 
            // textBox_FarRange
            // 
            this.textBox_FarRange.Location = new System.Drawing.Point(36, 186);
            this.textBox_FarRange.Name = "textBox_FarRange";
            this.textBox_FarRange.Size = new System.Drawing.Size(100, 22);
            this.textBox_FarRange.TabIndex = 24;
            // 
            // label_FarRange
            // 
            this.label_FarRange.AutoSize = true;
            this.label_FarRange.Location = new System.Drawing.Point(142, 189);
            this.label_FarRange.Name = "label_FarRange";
            this.label_FarRange.Size = new System.Drawing.Size(70, 17);
            this.label_FarRange.TabIndex = 25;
            this.label_FarRange.Text = "Far range";
            // 
            // groupBox_QualityFiltering
            // 
            this.groupBox_QualityFiltering.Controls.Add(this.checkBox_AnisotropicFiltering);
            this.groupBox_QualityFiltering.Controls.Add(this.label_BlurFilterWidth);
            this.groupBox_QualityFiltering.Controls.Add(this.comboBox_BlurFilterWidth);
            this.groupBox_QualityFiltering.Controls.Add(this.label_MSAALevel);
            this.groupBox_QualityFiltering.Controls.Add(this.comboBox_MSAALevel);
            this.groupBox_QualityFiltering.Controls.Add(this.label_MinVariance);
            this.groupBox_QualityFiltering.Controls.Add(this.textBox_MinVariance);
            this.groupBox_QualityFiltering.Controls.Add(this.label_NegativeExponent);
            this.groupBox_QualityFiltering.Controls.Add(this.textBox_NegativeExponent);
            this.groupBox_QualityFiltering.Controls.Add(this.label_PositiveExponent);
            this.groupBox_QualityFiltering.Controls.Add(this.textBox_PositiveExponent);
            this.groupBox_QualityFiltering.Controls.Add(this.radioButton_HQ);
            this.groupBox_QualityFiltering.Controls.Add(this.label_PolygonOffsetUnits);
            this.groupBox_QualityFiltering.Controls.Add(this.textBox_PolygonOffsetUnits);
            this.groupBox_QualityFiltering.Controls.Add(this.label_PolygonOffsetFactor);
            this.groupBox_QualityFiltering.Controls.Add(this.textBox_PolygonOffsetFactor);
            this.groupBox_QualityFiltering.Controls.Add(this.label_PCFFilterWidth);
            this.groupBox_QualityFiltering.Controls.Add(this.comboBox_PCFFilterWidth);
            this.groupBox_QualityFiltering.Controls.Add(this.radioButton_Standard);
            this.groupBox_QualityFiltering.Location = new System.Drawing.Point(36, 215);
            this.groupBox_QualityFiltering.Name = "groupBox_QualityFiltering";
            this.groupBox_QualityFiltering.Size = new System.Drawing.Size(292, 353);
            this.groupBox_QualityFiltering.TabIndex = 26;
            this.groupBox_QualityFiltering.TabStop = false;
            this.groupBox_QualityFiltering.Text = "Quality / Filtering";
            // 
            // radioButton_Standard
            // 
            this.radioButton_Standard.AutoSize = true;
            this.radioButton_Standard.Location = new System.Drawing.Point(7, 22);
            this.radioButton_Standard.Name = "radioButton_Standard";
            this.radioButton_Standard.Size = new System.Drawing.Size(87, 21);
            this.radioButton_Standard.TabIndex = 0;
            this.radioButton_Standard.TabStop = true;
            this.radioButton_Standard.Text = "Standard";
            this.radioButton_Standard.UseVisualStyleBackColor = true;
            // 
            // comboBox_PCFFilterWidth
            // 
            this.comboBox_PCFFilterWidth.FormattingEnabled = true;
            this.comboBox_PCFFilterWidth.Items.AddRange(new object[] {
            "1",
            "3",
            "5",
            "7"});
            this.comboBox_PCFFilterWidth.Location = new System.Drawing.Point(30, 50);
            this.comboBox_PCFFilterWidth.Name = "comboBox_PCFFilterWidth";
            this.comboBox_PCFFilterWidth.Size = new System.Drawing.Size(121, 24);
            this.comboBox_PCFFilterWidth.TabIndex = 1;
            // 
            // label_PCFFilterWidth
            // 
            this.label_PCFFilterWidth.AutoSize = true;
            this.label_PCFFilterWidth.Location = new System.Drawing.Point(157, 53);
            this.label_PCFFilterWidth.Name = "label_PCFFilterWidth";
            this.label_PCFFilterWidth.Size = new System.Drawing.Size(101, 17);
            this.label_PCFFilterWidth.TabIndex = 27;
            this.label_PCFFilterWidth.Text = "PCF filter width";
            // 
            // textBox_PolygonOffsetFactor
            // 
            this.textBox_PolygonOffsetFactor.Location = new System.Drawing.Point(30, 80);
            this.textBox_PolygonOffsetFactor.Name = "textBox_PolygonOffsetFactor";
            this.textBox_PolygonOffsetFactor.Size = new System.Drawing.Size(100, 22);
            this.textBox_PolygonOffsetFactor.TabIndex = 27;
            // 
            // label_PolygonOffsetFactor
            // 
            this.label_PolygonOffsetFactor.AutoSize = true;
            this.label_PolygonOffsetFactor.Location = new System.Drawing.Point(136, 83);
            this.label_PolygonOffsetFactor.Name = "label_PolygonOffsetFactor";
            this.label_PolygonOffsetFactor.Size = new System.Drawing.Size(122, 17);
            this.label_PolygonOffsetFactor.TabIndex = 28;
            this.label_PolygonOffsetFactor.Text = "Polygon offset factor";
            // 
            // textBox_PolygonOffsetUnits
            // 
            this.textBox_PolygonOffsetUnits.Location = new System.Drawing.Point(30, 108);
            this.textBox_PolygonOffsetUnits.Name = "textBox_PolygonOffsetUnits";
            this.textBox_PolygonOffsetUnits.Size = new System.Drawing.Size(100, 22);
            this.textBox_PolygonOffsetUnits.TabIndex = 29;
            // 
            // label_PolygonOffsetUnits
            // 
            this.label_PolygonOffsetUnits.AutoSize = true;
            this.label_PolygonOffsetUnits.Location = new System.Drawing.Point(136, 111);
            this.label_PolygonOffsetUnits.Name = "label_PolygonOffsetUnits";
            this.label_PolygonOffsetUnits.Size = new System.Drawing.Size(74, 17);
            this.label_PolygonOffsetUnits.TabIndex = 30;
            this.label_PolygonOffsetUnits.Text = "Polygon offset units";
            // 
            // radioButton_HQ
            // 
            this.radioButton_HQ.AutoSize = true;
            this.radioButton_HQ.Location = new System.Drawing.Point(7, 146);
            this.radioButton_HQ.Name = "radioButton_HQ";
            this.radioButton_HQ.Size = new System.Drawing.Size(103, 21);
            this.radioButton_HQ.TabIndex = 31;
            this.radioButton_HQ.TabStop = true;
            this.radioButton_HQ.Text = "High quality";
            this.radioButton_HQ.UseVisualStyleBackColor = true;
            // 
            // textBox_PositiveExponent
            // 
            this.textBox_PositiveExponent.Location = new System.Drawing.Point(30, 261);
            this.textBox_PositiveExponent.Name = "textBox_PositiveExponent";
            this.textBox_PositiveExponent.Size = new System.Drawing.Size(100, 22);
            this.textBox_PositiveExponent.TabIndex = 32;
            // 
            // label_PositiveExponent
            // 
            this.label_PositiveExponent.AutoSize = true;
            this.label_PositiveExponent.Location = new System.Drawing.Point(136, 264);
            this.label_PositiveExponent.Name = "label_PositiveExponent";
            this.label_PositiveExponent.Size = new System.Drawing.Size(119, 17);
            this.label_PositiveExponent.TabIndex = 33;
            this.label_PositiveExponent.Text = "Positive exponent";
            // 
            // textBox_NegativeExponent
            // 
            this.textBox_NegativeExponent.Location = new System.Drawing.Point(30, 289);
            this.textBox_NegativeExponent.Name = "textBox_NegativeExponent";
            this.textBox_NegativeExponent.Size = new System.Drawing.Size(100, 22);
            this.textBox_NegativeExponent.TabIndex = 34;
            // 
            // label_NegativeExponent
            // 
            this.label_NegativeExponent.AutoSize = true;
            this.label_NegativeExponent.Location = new System.Drawing.Point(136, 292);
            this.label_NegativeExponent.Name = "label_NegativeExponent";
            this.label_NegativeExponent.Size = new System.Drawing.Size(126, 17);
            this.label_NegativeExponent.TabIndex = 35;
            this.label_NegativeExponent.Text = "Negative exponent";
            // 
            // textBox_MinVariance
            // 
            this.textBox_MinVariance.Location = new System.Drawing.Point(30, 317);
            this.textBox_MinVariance.Name = "textBox_MinVariance";
            this.textBox_MinVariance.Size = new System.Drawing.Size(100, 22);
            this.textBox_MinVariance.TabIndex = 36;
            // 
            // label_MinVariance
            // 
            this.label_MinVariance.AutoSize = true;
            this.label_MinVariance.Location = new System.Drawing.Point(136, 320);
            this.label_MinVariance.Name = "label_MinVariance";
            this.label_MinVariance.Size = new System.Drawing.Size(121, 17);
            this.label_MinVariance.TabIndex = 37;
            this.label_MinVariance.Text = "Minimum variance";
            // 
            // comboBox_MSAALevel
            // 
            this.comboBox_MSAALevel.FormattingEnabled = true;
            this.comboBox_MSAALevel.Items.AddRange(new object[] {
            "1",
            "4"});
            this.comboBox_MSAALevel.Location = new System.Drawing.Point(30, 173);
            this.comboBox_MSAALevel.Name = "comboBox_MSAALevel";
            this.comboBox_MSAALevel.Size = new System.Drawing.Size(121, 24);
            this.comboBox_MSAALevel.TabIndex = 38;
            // 
            // label_MSAALevel
            // 
            this.label_MSAALevel.AutoSize = true;
            this.label_MSAALevel.Location = new System.Drawing.Point(157, 176);
            this.label_MSAALevel.Name = "label_MSAALevel";
            this.label_MSAALevel.Size = new System.Drawing.Size(79, 17);
            this.label_MSAALevel.TabIndex = 39;
            this.label_MSAALevel.Text = "MSAA level";
            // 
            // comboBox_BlurFilterWidth
            // 
            this.comboBox_BlurFilterWidth.FormattingEnabled = true;
            this.comboBox_BlurFilterWidth.Items.AddRange(new object[] {
            "1",
            "5",
            "9",
            "13"});
            this.comboBox_BlurFilterWidth.Location = new System.Drawing.Point(30, 203);
            this.comboBox_BlurFilterWidth.Name = "comboBox_BlurFilterWidth";
            this.comboBox_BlurFilterWidth.Size = new System.Drawing.Size(121, 24);
            this.comboBox_BlurFilterWidth.TabIndex = 40;
            // 
            // label_BlurFilterWidth
            // 
            this.label_BlurFilterWidth.AutoSize = true;
            this.label_BlurFilterWidth.Location = new System.Drawing.Point(157, 206);
            this.label_BlurFilterWidth.Name = "label_BlurFilterWidth";
            this.label_BlurFilterWidth.Size = new System.Drawing.Size(100, 17);
            this.label_BlurFilterWidth.TabIndex = 41;
            this.label_BlurFilterWidth.Text = "Blur filter width";
            // 
            // checkBox_AnisotropicFiltering
            // 
            this.checkBox_AnisotropicFiltering.AutoSize = true;
            this.checkBox_AnisotropicFiltering.Location = new System.Drawing.Point(30, 234);
            this.checkBox_AnisotropicFiltering.Name = "checkBox_AnisotropicFiltering";
            this.checkBox_AnisotropicFiltering.Size = new System.Drawing.Size(150, 21);
            this.checkBox_AnisotropicFiltering.TabIndex = 42;
            this.checkBox_AnisotropicFiltering.Text = "Anisotropic filtering";
            this.checkBox_AnisotropicFiltering.UseVisualStyleBackColor = true;
            // 
            // ShadowsDialog
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(459, 633);
            this.Controls.Add(this.groupBox_QualityFiltering);
            this.Controls.Add(this.label_FarRange);
            this.Controls.Add(this.textBox_FarRange);
            this.Controls.Add(this.label_NearRange);
            this.Controls.Add(this.textBox_NearRange);
            this.Controls.Add(this.label_DistributionFactor);
            this.Controls.Add(this.textBox_DistributionFactor);
            this.Controls.Add(this.label_Resolution);
            this.Controls.Add(this.label_NumCascades);
            this.Controls.Add(this.comboBox_Resolution);
            this.Controls.Add(this.comboBox_NumCascades);
            this.Controls.Add(this.radioButton_SunlightShadows);
            this.Controls.Add(this.radioButton_NoShadows);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ShadowsDialog";
            this.Text = "Shadow Settings";
            this.groupBox_QualityFiltering.ResumeLayout(false);
            this.groupBox_QualityFiltering.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion


        #region Private functions

        /// <summary>
        /// Live edits are already in the scene handler, so OK only has to persist them and close
        /// the dialog.
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            // A DialogResult of OK tells a caller using ShowDialog that the edits were accepted.
            // The same button also acts as the form's AcceptButton, so Enter runs this handler.
            button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;

            // Move focus so a text box still being edited applies its value through Leave first.
            button_OK.Focus();

            // Trigger write configuration file.
            _sceneHandlerDotNET.writeCameraSettingsFile();

            // Close dialog.
            this.Close();
        }

        /// <summary>
        /// Pushes every _original value back through the same setters that the live handlers use.
        /// The _current fields are left as they are, since the dialog closes right after. For
        /// example, if the user switched from 2 to 4 cascades, setNumCSM(2) is sent here. Escape
        /// also runs this, because this button is the form's CancelButton.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            // Undo settings.
            _sceneHandlerDotNET.setUseShadows(useShadows_original);
            _sceneHandlerDotNET.setUseEVSM(useEVSM_original);
            _sceneHandlerDotNET.setNumCSM(numCSM_original);
            _sceneHandlerDotNET.setShadowMapSize(shadowMapSize_original);
            // Near range, far range and distribution are restored in one call because the handler
            // only accepts them as a group.
            _sceneHandlerDotNET.setShadowNearFarAndDistribution(nearRange_original, farRange_original, distributionFactor_original);
            _sceneHandlerDotNET.setPolygonOffsetFactorAndUnits(polygonOffsetFactor_original, polygonOffsetUnits_original);

            // MSAA and blur are restored as flags. An msaaLevel_original of 4 gives true and 1
            // gives false. The blur width uses the same test, so an original of 5 sends true.
            bool useMsaa = false;
            if (msaaLevel_original > 1)
                useMsaa = true;

            bool useBlur = false;
            if (evsmFilterWidth_original > 1)
                useBlur = true;

            _sceneHandlerDotNET.setUseEvsmBlurMsaaAndAniso(useBlur, useMsaa, useAniso_original);
            _sceneHandlerDotNET.setEvsmExponentAndMinVariance(positiveExponent_original, negativeExponent_original, minimumVariance_original);

            // Close dialog.
            this.Close();
        }

        /// <summary>
        /// Recomputes Enabled for the shadow controls from useShadows_current, useEVSM_current and
        /// supportHQShadows. It runs once from the constructor and after each radio button change,
        /// so it must be called again whenever any of those fields changes.
        /// </summary>
        private void enableDisableControls()
        {
            // With shadows off, every shadow setting is greyed out, including both quality radio
            // buttons.
            if (useShadows_current == false)
            {
                comboBox_NumCascades.Enabled = false;
                comboBox_Resolution.Enabled = false;
                textBox_DistributionFactor.Enabled = false;
                textBox_NearRange.Enabled = false;
                textBox_FarRange.Enabled = false;

                radioButton_Standard.Enabled = false;
                comboBox_PCFFilterWidth.Enabled = false;
                textBox_PolygonOffsetFactor.Enabled = false;
                textBox_PolygonOffsetUnits.Enabled = false;
                radioButton_HQ.Enabled = false;
                comboBox_MSAALevel.Enabled = false;
                comboBox_BlurFilterWidth.Enabled = false;
                checkBox_AnisotropicFiltering.Enabled = false;
                textBox_PositiveExponent.Enabled = false;
                textBox_NegativeExponent.Enabled = false;
                textBox_MinVariance.Enabled = false;
            }
            else
            {
                comboBox_NumCascades.Enabled = true;
                comboBox_Resolution.Enabled = true;
                textBox_DistributionFactor.Enabled = true;
                textBox_NearRange.Enabled = true;
                textBox_FarRange.Enabled = true;

                radioButton_Standard.Enabled = true;

                // High quality is enabled here only when it is supported. When it is not, this
                // branch leaves the button's Enabled state as it already was.
                if (supportHQShadows == true)
                {
                    radioButton_HQ.Enabled = true;
                }

                // The EVSM settings and the Standard settings exclude each other. EVSM enables the
                // MSAA, blur, anisotropy and exponent controls and disables the PCF and polygon
                // offset ones; Standard does the reverse.
                if (useEVSM_current == true)
                {
                    comboBox_MSAALevel.Enabled = true;
                    comboBox_BlurFilterWidth.Enabled = true;
                    checkBox_AnisotropicFiltering.Enabled = true;
                    textBox_PositiveExponent.Enabled = true;
                    textBox_NegativeExponent.Enabled = true;
                    textBox_MinVariance.Enabled = true;

                    comboBox_PCFFilterWidth.Enabled = false;
                    textBox_PolygonOffsetFactor.Enabled = false;
                    textBox_PolygonOffsetUnits.Enabled = false;
                }
                else
                {
                    comboBox_PCFFilterWidth.Enabled = true;
                    textBox_PolygonOffsetFactor.Enabled = true;
                    textBox_PolygonOffsetUnits.Enabled = true;

                    comboBox_MSAALevel.Enabled = false;
                    comboBox_BlurFilterWidth.Enabled = false;
                    checkBox_AnisotropicFiltering.Enabled = false;
                    textBox_PositiveExponent.Enabled = false;
                    textBox_NegativeExponent.Enabled = false;
                    textBox_MinVariance.Enabled = false;
                }

            }
        }


        /// <summary>
        /// Maps a cascade count of 2, 3 or 4 to combo index 0, 1 or 2. Any other count falls
        /// through to index 0, which displays 2. Because this runs before the handler is attached,
        /// numCSM_current keeps the value it was read with.
        /// </summary>
        private void setNumCascadesComboBox()
        {
            int index = 0;
            if (numCSM_current == 2)
            {
                index = 0;
            }
            else if (numCSM_current == 3)
            {
                index = 1;
            }
            else if (numCSM_current == 4)
            {
                index = 2;
            }
            // Setting selected index triggers changed function.
            comboBox_NumCascades.SelectedIndex = index;
        }


        /// <summary>
        /// Reverses setNumCascadesComboBox: index 0, 1 or 2 gives 2, 3 or 4 cascades, and the count
        /// goes to the handler at once. An index of -1 matches no branch, so the previous count is
        /// sent again.
        /// </summary>
        private void OnNumCascadesComboBoxChanged(object sender, EventArgs e)
        {
            int index;
            index = comboBox_NumCascades.SelectedIndex;
            if (index == 0)
            {
                numCSM_current = 2;
            }
            else if (index == 1)
            {
                numCSM_current = 3;
            }
            else if (index == 2)
            {
                numCSM_current = 4;
            }

            _sceneHandlerDotNET.setNumCSM(numCSM_current);
        }


        /// <summary>
        /// Same pattern for shadow map size: 512, 1024 and 2048 become index 0, 1 and 2, and any
        /// other size selects index 0.
        /// </summary>
        private void setShadowMapSizeComboBox()
        {
            int index = 0;
            if (shadowMapSize_current == 512)
            {
                index = 0;
            }
            else if (shadowMapSize_current == 1024)
            {
                index = 1;
            }
            else if (shadowMapSize_current == 2048)
            {
                index = 2;
            }

            // Setting selected index triggers changed function.
            comboBox_Resolution.SelectedIndex = index;
        }


        /// <summary>
        /// For example, index 1 gives 1024, which is sent straight to setShadowMapSize. An index of
        /// -1 resends the previous size.
        /// </summary>
        private void OnShadowMapSizeComboBoxChanged(object sender, EventArgs e)
        {
            int index;
            index = comboBox_Resolution.SelectedIndex;
            if (index == 0)
            {
                shadowMapSize_current = 512;
            }
            else if (index == 1)
            {
                shadowMapSize_current = 1024;
            }
            else if (index == 2)
            {
                shadowMapSize_current = 2048;
            }
 
            _sceneHandlerDotNET.setShadowMapSize(shadowMapSize_current);
        }


        /// <summary>
        /// Set initial value for PCF view.
        /// </summary>
        private void setPcfWidthComboBox()
        {
            // Widths 1, 3, 5 and 7 map to index 0 to 3. With the starting width of 3 this selects
            // index 1, and any other width selects index 0.
            int index = 0;
            if (pcfFilterWidth_current == 1)
            {
                index = 0;
            }
            else if (pcfFilterWidth_current == 3)
            {
                index = 1;
            }
            else if (pcfFilterWidth_current == 5)
            {
                index = 2;
            }
            else if (pcfFilterWidth_current == 7)
            {
                index = 3;
            }

            // Setting selected index triggers changed function.
            comboBox_PCFFilterWidth.SelectedIndex = index;
        }


        /// <summary>
        /// Callback when selection of comboBox changes.
        /// </summary>
        private void OnPcfWidthComboBoxChanged(object sender, EventArgs e)
        {
            // Index 0 to 3 becomes width 1, 3, 5 or 7. An index of -1 leaves the stored width
            // unchanged.
            int index;
            index = comboBox_PCFFilterWidth.SelectedIndex;
            if (index == 0)
            {
                pcfFilterWidth_current = 1;
            }
            else if (index == 1)
            {
                pcfFilterWidth_current = 3;
            }
            else if (index == 2)
            {
                pcfFilterWidth_current = 5;
            }
            else if (index == 3)
            {
                pcfFilterWidth_current = 7;
            }
        }


        /// <summary>
        /// Widths 1, 5, 9 and 13 map to index 0 to 3, and any other width selects index 0.
        /// </summary>
        private void setEvsmBlurWidthComboBox()
        {
            int index = 0;
            if (evsmFilterWidth_current == 1)
            {
                index = 0;
            }
            else if (evsmFilterWidth_current == 5)
            {
                index = 1;
            }
            else if (evsmFilterWidth_current == 9)
            {
                index = 2;
            }
            else if (evsmFilterWidth_current == 13)
            {
                index = 3;
            }

            // Setting selected index triggers changed function.
            comboBox_BlurFilterWidth.SelectedIndex = index;
        }


        /// <summary>
        /// After storing the width, the blur flag is resent together with the current MSAA and
        /// anisotropy state, because the handler takes all three at once. For example, index 2
        /// gives width 9, so useBlur becomes true.
        /// </summary>
        private void OnEvsmBlurWidthComboBoxChanged(object sender, EventArgs e)
        {
            int index;
            index = comboBox_BlurFilterWidth.SelectedIndex;
            if (index == 0)
            {
                evsmFilterWidth_current = 1;
            }
            else if (index == 1)
            {
                evsmFilterWidth_current = 5;
            }
            else if (index == 2)
            {
                evsmFilterWidth_current = 9;
            }
            else if (index == 3)
            {
                evsmFilterWidth_current = 13;
            }

            setEvsmBlurMsaaAndAniso();
        }


        /// <summary>
        /// Shared by the blur, MSAA and anisotropy handlers. It turns the widths into flags: a blur
        /// width of 5 gives true and 1 gives false, and an MSAA level of 4 gives true. It then
        /// sends those flags with useAniso_current in one call.
        /// </summary>
        private void setEvsmBlurMsaaAndAniso()
        {
            bool useBlur = false;
            bool useMsaa = false;
            if (evsmFilterWidth_current > 1)
                useBlur = true;
            if (msaaLevel_current > 1)
                useMsaa = true;

            _sceneHandlerDotNET.setUseEvsmBlurMsaaAndAniso(useBlur, useMsaa, useAniso_current);
        }


        /// <summary>
        /// Level 1 selects index 0 and level 4 selects index 1, the only two levels the constructor
        /// produces.
        /// </summary>
        private void setMsaaLevelComboBox()
        {
            int index = 0;
            if (msaaLevel_current == 1)
            {
                index = 0;
            }
            else if (msaaLevel_current == 4)
            {
                index = 1;
            }

            // Setting selected index triggers changed function.
            comboBox_MSAALevel.SelectedIndex = index;
        }


        /// <summary>
        /// Index 1 gives level 4, which setEvsmBlurMsaaAndAniso turns into an MSAA flag of true.
        /// </summary>
        private void OnMsaaLevelComboBoxChanged(object sender, EventArgs e)
        {
            int index;
            index = comboBox_MSAALevel.SelectedIndex;
            if (index == 0)
            {
                msaaLevel_current = 1;
            }
            else if (index == 1)
            {
                msaaLevel_current = 4;
            }

            setEvsmBlurMsaaAndAniso();
        }


        /// <summary>
        /// Runs on each toggle once the handler is attached. The checked state is copied into
        /// useAniso_current and sent together with the blur and MSAA flags.
        /// </summary>
        private void checkBox_UseAniso_CheckStateChanged(object sender, EventArgs e)
        {
            if (this.checkBox_AnisotropicFiltering.Checked == true)
            {
                useAniso_current = true;
            }
            else
            {
                useAniso_current = false;
            }

            setEvsmBlurMsaaAndAniso();
        }


        /// <summary>
        /// Runs for both checking and unchecking. Only the checked case turns shadows off, tells
        /// the handler and updates which controls are greyed out.
        /// </summary>
        private void radioButton_NoShadows_CheckedChanged(object sender, EventArgs e)
        {
            // sender is the button that raised the event. A sender that is not a RadioButton is
            // ignored.
            System.Windows.Forms.RadioButton handledButton = sender as System.Windows.Forms.RadioButton;
            if (handledButton != null)
            {
                if (handledButton.Checked == true)
                {
                    useShadows_current = false;

                    _sceneHandlerDotNET.setUseShadows(false);

                    enableDisableControls();
                }
            }

        }


        /// <summary>
        /// Mirror of the No Shadows handler. When checked, it turns shadows on and enables controls
        /// according to the EVSM choice and HQ support.
        /// </summary>
        private void radioButton_SunlightShadows_CheckedChanged(object sender, EventArgs e)
        {
            System.Windows.Forms.RadioButton handledButton = sender as System.Windows.Forms.RadioButton;
            if (handledButton != null)
            {
                if (handledButton.Checked == true)
                {
                    useShadows_current = true;

                    _sceneHandlerDotNET.setUseShadows(true);

                    enableDisableControls();
                }
            }
        }


        /// <summary>
        /// When Standard is checked, EVSM is turned off in the handler and the quality controls
        /// switch over to the PCF and polygon offset ones.
        /// </summary>
        private void radioButton_StandardShadows_CheckedChanged(object sender, EventArgs e)
        {
            System.Windows.Forms.RadioButton handledButton = sender as System.Windows.Forms.RadioButton;
            if (handledButton != null)
            {
                if (handledButton.Checked == true)
                {
                    useEVSM_current = false;

                    _sceneHandlerDotNET.setUseEVSM(false);

                    enableDisableControls();
                }
            }

        }


        /// <summary>
        /// When High quality is checked, EVSM is turned on. enableDisableControls then enables the
        /// EVSM controls and disables the PCF and offset ones.
        /// </summary>
        private void radioButton_HQShadows_CheckedChanged(object sender, EventArgs e)
        {
            System.Windows.Forms.RadioButton handledButton = sender as System.Windows.Forms.RadioButton;
            if (handledButton != null)
            {
                if (handledButton.Checked == true)
                {
                    useEVSM_current = true;

                    _sceneHandlerDotNET.setUseEVSM(true);

                    enableDisableControls();
                }
            }
        }

        /// <summary>
        /// Validates and applies the distribution factor when focus leaves the box. Single.TryParse
        /// uses the current culture, so text with a decimal separator that culture does not use
        /// fails. On failure the last accepted value is put back and nothing is sent. For example,
        /// with a dot separator, typing 0.50 stores 0.5, the box is rewritten as 0.5, and the
        /// handler receives the near range, far range and 0.5 together.
        /// </summary>
        private void textBox_DistributionFactor_Leave(object sender, EventArgs e)
        {
            // Check for valid value.
            float tempValue;
            if (Single.TryParse(textBox_DistributionFactor.Text, out tempValue) == false)
            {
                MessageBox.Show("Must enter numeric value!");
                // Put back current value into box and return without change state.
                textBox_DistributionFactor.Text = distributionFactor_current.ToString();
                return;
            }

            // Else it's valid so save off into current and put text back to show what it is.
            distributionFactor_current = tempValue;
            // Rewriting the text makes the box show the stored float as formatted by ToString, not
            // the raw text that was typed.
            textBox_DistributionFactor.Text = distributionFactor_current.ToString();

            // Set scene handler.
            _sceneHandlerDotNET.setShadowNearFarAndDistribution(nearRange_current, farRange_current, distributionFactor_current);
        }


        /// <summary>
        /// Same validate, store and send steps for the near range. The grouped call sends the
        /// _current far range and distribution factor, not whatever is typed in boxes whose Leave
        /// has not fired yet.
        /// </summary>
        private void textBox_NearRange_Leave(object sender, EventArgs e)
        {
            // Check for valid value.
            float tempValue;
            if (Single.TryParse(textBox_NearRange.Text, out tempValue) == false)
            {
                MessageBox.Show("Must enter numeric value!");
                // Put back current value into box and return without change state.
                textBox_NearRange.Text = nearRange_current.ToString();
                return;
            }

            // Else it's valid so save off into current and put text back to show what it is.
            nearRange_current = tempValue;
            textBox_NearRange.Text = nearRange_current.ToString();

            // Set scene handler.
            _sceneHandlerDotNET.setShadowNearFarAndDistribution(nearRange_current, farRange_current, distributionFactor_current);
        }


        /// <summary>
        /// Far range follows the same path. The value is not compared with the near range, and any
        /// float that parses is passed on.
        /// </summary>
        private void textBox_FarRange_Leave(object sender, EventArgs e)
        {
            // Check for valid value.
            float tempValue;
            if (Single.TryParse(textBox_FarRange.Text, out tempValue) == false)
            {
                MessageBox.Show("Must enter numeric value!");
                // Put back current value into box and return without change state.
                textBox_FarRange.Text = farRange_current.ToString();
                return;
            }

            // Else it's valid so save off into current and put text back to show what it is.
            farRange_current = tempValue;
            textBox_FarRange.Text = farRange_current.ToString();

            // Set scene handler.
            _sceneHandlerDotNET.setShadowNearFarAndDistribution(nearRange_current, farRange_current, distributionFactor_current);
        }


        /// <summary>
        /// Polygon offset factor and units share one setter, so each of their Leave handlers sends
        /// both _current values.
        /// </summary>
        private void textBox_PolygonOffsetFactor_Leave(object sender, EventArgs e)
        {
            // Check for valid value.
            float tempValue;
            if (Single.TryParse(textBox_PolygonOffsetFactor.Text, out tempValue) == false)
            {
                MessageBox.Show("Must enter numeric value!");
                // Put back current value into box and return without change state.
                textBox_PolygonOffsetFactor.Text = polygonOffsetFactor_current.ToString();
                return;
            }

            // Else it's valid so save off into current and put text back to show what it is.
            polygonOffsetFactor_current = tempValue;
            textBox_PolygonOffsetFactor.Text = polygonOffsetFactor_current.ToString();

            // Set scene handler.
            _sceneHandlerDotNET.setPolygonOffsetFactorAndUnits(polygonOffsetFactor_current, polygonOffsetUnits_current);
        }


        /// <summary>
        /// Same steps as the factor handler, applied to the units value.
        /// </summary>
        private void textBox_PolygonOffsetUnits_Leave(object sender, EventArgs e)
        {
            // Check for valid value.
            float tempValue;
            if (Single.TryParse(textBox_PolygonOffsetUnits.Text, out tempValue) == false)
            {
                MessageBox.Show("Must enter numeric value!");
                // Put back current value into box and return without change state.
                textBox_PolygonOffsetUnits.Text = polygonOffsetUnits_current.ToString();
                return;
            }

            // Else it's valid so save off into current and put text back to show what it is.
            polygonOffsetUnits_current = tempValue;
            textBox_PolygonOffsetUnits.Text = polygonOffsetUnits_current.ToString();

            // Set scene handler.
            _sceneHandlerDotNET.setPolygonOffsetFactorAndUnits(polygonOffsetFactor_current, polygonOffsetUnits_current);
        }


        /// <summary>
        /// The positive exponent is validated like the other boxes and sent with the current
        /// negative exponent and minimum variance.
        /// </summary>
        private void textBox_PositiveExponent_Leave(object sender, EventArgs e)
        {
            // Check for valid value.
            float tempValue;
            if (Single.TryParse(textBox_PositiveExponent.Text, out tempValue) == false)
            {
                MessageBox.Show("Must enter numeric value!");
                // Put back current value into box and return without change state.
                textBox_PositiveExponent.Text = positiveExponent_current.ToString();
                return;
            }

            // Else it's valid so save off into current and put text back to show what it is.
            positiveExponent_current = tempValue;
            textBox_PositiveExponent.Text = positiveExponent_current.ToString();

            // Set scene handler.
            _sceneHandlerDotNET.setEvsmExponentAndMinVariance(positiveExponent_current, negativeExponent_current, minimumVariance_current);
        }


        /// <summary>
        /// The negative exponent follows the same path. Its sign is not checked, and any float that
        /// parses is sent.
        /// </summary>
        private void textBox_NegativeExponent_Leave(object sender, EventArgs e)
        {
            // Check for valid value.
            float tempValue;
            if (Single.TryParse(textBox_NegativeExponent.Text, out tempValue) == false)
            {
                MessageBox.Show("Must enter numeric value!");
                // Put back current value into box and return without change state.
                textBox_NegativeExponent.Text = negativeExponent_current.ToString();
                return;
            }

            // Else it's valid so save off into current and put text back to show what it is.
            negativeExponent_current = tempValue;
            textBox_NegativeExponent.Text = negativeExponent_current.ToString();

            // Set scene handler.
            _sceneHandlerDotNET.setEvsmExponentAndMinVariance(positiveExponent_current, negativeExponent_current, minimumVariance_current);
        }


        /// <summary>
        /// Minimum variance follows the same path. Zero and negative values are accepted and sent
        /// as typed.
        /// </summary>
        private void textBox_MinVariance_Leave(object sender, EventArgs e)
        {
            // Check for valid value.
            float tempValue;
            if (Single.TryParse(textBox_MinVariance.Text, out tempValue) == false)
            {
                MessageBox.Show("Must enter numeric value!");
                // Put back current value into box and return without change state.
                textBox_MinVariance.Text = minimumVariance_current.ToString();
                return;
            }

            // Else it's valid so save off into current and put text back to show what it is.
            minimumVariance_current = tempValue;
            textBox_MinVariance.Text = minimumVariance_current.ToString();

            // Set scene handler.
            _sceneHandlerDotNET.setEvsmExponentAndMinVariance(positiveExponent_current, negativeExponent_current, minimumVariance_current);
        }
        #endregion

    }
}
