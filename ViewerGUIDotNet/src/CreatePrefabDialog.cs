/*
 * Drives the engine's prefab-creation mode from a tool window that stays alive between uses. Pivot
 * radio buttons, a gizmo checkbox and an orientation group (azimuth 0..360 and elevation -90..90,
 * each a track bar paired with a text box) update shared fields and push the whole set to
 * setCreatePrefabMode on every change. The save buttons and SELECTION_CHANGED events call
 * runCommand with a flatten mode of 2 when Flatten hierarchy is checked, else -1. A user close
 * hides the window instead of disposing it, resets the pivot modes and turns the mode off in the
 * engine.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using System.IO;
using daltaRio;

namespace ViewerGUIDotNet
{
	public class CreatePrefabDialog : Form
	{
		/// <summary>
		/// Pivot code sent to the engine: 0 local origin, 1 center-bottom, 2 center-top, 3 custom,
		/// 4 custom with gizmo shown.
		/// </summary>
		private int _pivotSelectionMode;
		/// <summary>
		/// 1 while Define orientation is checked, otherwise 0.
		/// </summary>
		private int _pivotOrientationMode;
		/// <summary>
		/// Last accepted angles in whole degrees; a text box falls back to them on bad input, and
		/// they are cast to float for the engine.
		/// </summary>
		private int _azimuth_current;
		private int _elevation_current;

		private SceneHandlerDotNET _sceneHandlerDotNET;

		private System.ComponentModel.IContainer components = null;

		private Button button_Save;
		private Button button_OpenFolder;
		private Button button_SaveWithName;
		private CheckBox checkBox_FlattenHierarchy;
		private RadioButton radioButton_localOrigin;
		private RadioButton radioButton_centerBottom;
		private RadioButton radioButton_centerTop;
		private RadioButton radioButton_custom;
		private CheckBox checkBox_showGizmo;
		private CheckBox checkBox_Orientation;
		private TrackBar trackBar_Azimuth;
		private Label label_Azimuth;
		private Label label_azi_360;
		private Label label_azi_0;
		private TextBox textBox_Azimuth;
		private TextBox textBox_Elevation;
		private Label label_elev_90;
		private Label label_elev_neg_90;
		private Label label_elevation;
		private TrackBar trackBar_Elevation;
		private Label label_elev_0;

		public CreatePrefabDialog( SceneHandlerDotNET theSceneHandler )
		{
			InitializeComponent();

			_sceneHandlerDotNET = theSceneHandler;

			// Dialog bindings
			FormClosing += new FormClosingEventHandler( SectioningDialog_FormClosing );

			// Button bindings
			button_Save.Click += new System.EventHandler( SaveButton_Click );
			button_OpenFolder.Click += new System.EventHandler( OpenFolderButton_Click );
			button_SaveWithName.Click += new System.EventHandler( SaveWithNameButton_Click );

			// Radio Button bindings
			radioButton_localOrigin.CheckedChanged += new System.EventHandler( radioButtons_CheckedChanged );
			radioButton_centerBottom.CheckedChanged += new System.EventHandler( radioButtons_CheckedChanged );
			radioButton_centerTop.CheckedChanged += new System.EventHandler( radioButtons_CheckedChanged );
			radioButton_custom.CheckedChanged += new System.EventHandler( radioButtons_CheckedChanged );

			// The gizmo checkbox shares the radio handler, which tells the two kinds of sender
			// apart by type.
			checkBox_showGizmo.CheckedChanged += new System.EventHandler( radioButtons_CheckedChanged );

			checkBox_Orientation.CheckedChanged += new System.EventHandler( orientation_CheckedChanged );



			// These match the designer state, with center-bottom checked and orientation
			// unchecked.
			_pivotSelectionMode = 1;
			_pivotOrientationMode = 0;
			_azimuth_current = 0;
			// Must stay inside the track bar ranges, since assigning an out-of-range Value throws.
			_elevation_current = 90;


			textBox_Azimuth.Text = _azimuth_current.ToString();
			textBox_Elevation.Text = _elevation_current.ToString();
			// Setting Value in code does not raise Scroll, so the constructor sends nothing to the
			// engine.
			trackBar_Azimuth.Value = _azimuth_current;
			trackBar_Elevation.Value = _elevation_current;

			// Typed angles are validated only when focus leaves the box, so a half-typed number
			// never reaches the engine.
			textBox_Azimuth.Leave += new EventHandler(textBox_Azimuth_Leave);
			textBox_Elevation.Leave += new EventHandler(textBox_Elevation_Leave);


			trackBar_Azimuth.Scroll += new EventHandler(trackBar_Azimuth_Scroll);
			trackBar_Elevation.Scroll += new EventHandler(trackBar_Elevation_Scroll);
		}

		public void onEngineEvent( string eventTypeStr )
		{
			// Any other event string is ignored.
			if (eventTypeStr == "SELECTION_CHANGED")
			{
				Int32 mode = -1;

				if (checkBox_FlattenHierarchy.Checked == true)
				{
					mode = 2; // see QueryNodeRenderer::setSelectionsToPrefab() in C++ engine code
				}

				// Uses the same -1/2 flatten coding as the save buttons.
				_sceneHandlerDotNET.runCommand("UPDATE_PREFAB_SELECTION", mode);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.button_Save = new System.Windows.Forms.Button();
			this.button_OpenFolder = new System.Windows.Forms.Button();
			this.button_SaveWithName = new System.Windows.Forms.Button();
			this.checkBox_FlattenHierarchy = new System.Windows.Forms.CheckBox();
			this.radioButton_localOrigin = new System.Windows.Forms.RadioButton();
			this.radioButton_centerBottom = new System.Windows.Forms.RadioButton();
			this.radioButton_centerTop = new System.Windows.Forms.RadioButton();
			this.radioButton_custom = new System.Windows.Forms.RadioButton();
			this.checkBox_showGizmo = new System.Windows.Forms.CheckBox();
			this.checkBox_Orientation = new System.Windows.Forms.CheckBox();
			this.trackBar_Azimuth = new System.Windows.Forms.TrackBar();
			this.label_Azimuth = new System.Windows.Forms.Label();
			this.label_azi_360 = new System.Windows.Forms.Label();
			this.label_azi_0 = new System.Windows.Forms.Label();
			this.textBox_Azimuth = new System.Windows.Forms.TextBox();
			this.textBox_Elevation = new System.Windows.Forms.TextBox();
			this.label_elev_90 = new System.Windows.Forms.Label();
			this.label_elev_neg_90 = new System.Windows.Forms.Label();
			this.label_elevation = new System.Windows.Forms.Label();
			this.trackBar_Elevation = new System.Windows.Forms.TrackBar();
			this.label_elev_0 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.trackBar_Azimuth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBar_Elevation)).BeginInit();
			this.SuspendLayout();
			// 
			// button_Save
			// 
			this.button_Save.Location = new System.Drawing.Point(12, 12);
			this.button_Save.Name = "button_Save";
			this.button_Save.Size = new System.Drawing.Size(280, 28);
			this.button_Save.TabIndex = 0;
			this.button_Save.Text = "Save selection as prefab";
			this.button_Save.UseVisualStyleBackColor = true;
			// 
			// button_OpenFolder
			// 
			this.button_OpenFolder.Location = new System.Drawing.Point(12, 46);
			this.button_OpenFolder.Name = "button_OpenFolder";
			this.button_OpenFolder.Size = new System.Drawing.Size(280, 28);
			this.button_OpenFolder.TabIndex = 1;
			this.button_OpenFolder.Text = "Open default prefab folder";
			this.button_OpenFolder.UseVisualStyleBackColor = true;
			// 
			// button_SaveWithName
			// 
			this.button_SaveWithName.Location = new System.Drawing.Point(12, 80);
			this.button_SaveWithName.Name = "button_SaveWithName";
			this.button_SaveWithName.Size = new System.Drawing.Size(280, 28);
			this.button_SaveWithName.TabIndex = 2;
			this.button_SaveWithName.Text = "Save selection as prefab with name...";
			this.button_SaveWithName.UseVisualStyleBackColor = true;
			// 
			// checkBox_FlattenHierarchy
			// 
			this.checkBox_FlattenHierarchy.AutoSize = true;
			this.checkBox_FlattenHierarchy.Location = new System.Drawing.Point(12, 120);
			this.checkBox_FlattenHierarchy.Name = "checkBox_FlattenHierarchy";
			this.checkBox_FlattenHierarchy.Size = new System.Drawing.Size(136, 21);
			this.checkBox_FlattenHierarchy.TabIndex = 3;
			this.checkBox_FlattenHierarchy.Text = "Flatten hierarchy";
			this.checkBox_FlattenHierarchy.UseVisualStyleBackColor = true;
			// 
			// radioButton_localOrigin
			// 
			this.radioButton_localOrigin.AutoSize = true;
			this.radioButton_localOrigin.Location = new System.Drawing.Point(12, 155);
			this.radioButton_localOrigin.Name = "radioButton_localOrigin";
			this.radioButton_localOrigin.Size = new System.Drawing.Size(102, 21);
			this.radioButton_localOrigin.TabIndex = 4;
			this.radioButton_localOrigin.Text = "Local origin";
			this.radioButton_localOrigin.UseVisualStyleBackColor = true;
			// 
			// radioButton_centerBottom
			// 
			this.radioButton_centerBottom.AutoSize = true;
			this.radioButton_centerBottom.Checked = true;
			this.radioButton_centerBottom.Location = new System.Drawing.Point(12, 182);
			this.radioButton_centerBottom.Name = "radioButton_centerBottom";
			this.radioButton_centerBottom.Size = new System.Drawing.Size(119, 21);
			this.radioButton_centerBottom.TabIndex = 5;
			this.radioButton_centerBottom.TabStop = true;
			this.radioButton_centerBottom.Text = "Center-bottom";
			this.radioButton_centerBottom.UseVisualStyleBackColor = true;
			// 
			// radioButton_centerTop
			// 
			this.radioButton_centerTop.AutoSize = true;
			this.radioButton_centerTop.Location = new System.Drawing.Point(12, 209);
			this.radioButton_centerTop.Name = "radioButton_centerTop";
			this.radioButton_centerTop.Size = new System.Drawing.Size(96, 21);
			this.radioButton_centerTop.TabIndex = 6;
			this.radioButton_centerTop.Text = "Center-top";
			this.radioButton_centerTop.UseVisualStyleBackColor = true;
			// 
			// radioButton_custom
			// 
			this.radioButton_custom.AutoSize = true;
			this.radioButton_custom.Location = new System.Drawing.Point(12, 236);
			this.radioButton_custom.Name = "radioButton_custom";
			this.radioButton_custom.Size = new System.Drawing.Size(76, 21);
			this.radioButton_custom.TabIndex = 7;
			this.radioButton_custom.Text = "Custom";
			this.radioButton_custom.UseVisualStyleBackColor = true;
			// 
			// checkBox_showGizmo
			// 
			this.checkBox_showGizmo.AutoSize = true;
			this.checkBox_showGizmo.Enabled = false;
			this.checkBox_showGizmo.Location = new System.Drawing.Point(134, 236);
			this.checkBox_showGizmo.Name = "checkBox_showGizmo";
			this.checkBox_showGizmo.Size = new System.Drawing.Size(105, 21);
			this.checkBox_showGizmo.TabIndex = 8;
			this.checkBox_showGizmo.Text = "Show gizmo";
			this.checkBox_showGizmo.UseVisualStyleBackColor = true;
			// 
			// checkBox_Orientation
			// 
			this.checkBox_Orientation.AutoSize = true;
			this.checkBox_Orientation.Location = new System.Drawing.Point(12, 272);
			this.checkBox_Orientation.Name = "checkBox_Orientation";
			this.checkBox_Orientation.Size = new System.Drawing.Size(142, 21);
			this.checkBox_Orientation.TabIndex = 9;
			this.checkBox_Orientation.Text = "Define orientation";
			this.checkBox_Orientation.UseVisualStyleBackColor = true;
			// 
			// trackBar_Azimuth
			// 
			this.trackBar_Azimuth.Location = new System.Drawing.Point(12, 326);
			this.trackBar_Azimuth.Maximum = 360;
			this.trackBar_Azimuth.Name = "trackBar_Azimuth";
			this.trackBar_Azimuth.Size = new System.Drawing.Size(227, 56);
			this.trackBar_Azimuth.TabIndex = 10;
			this.trackBar_Azimuth.TickFrequency = 20;
			// 
			// label_Azimuth
			// 
			this.label_Azimuth.AutoSize = true;
			this.label_Azimuth.Location = new System.Drawing.Point(12, 306);
			this.label_Azimuth.Name = "label_Azimuth";
			this.label_Azimuth.Size = new System.Drawing.Size(62, 17);
			this.label_Azimuth.TabIndex = 11;
			this.label_Azimuth.Text = "Azimuth:";
			// 
			// label_azi_360
			// 
			this.label_azi_360.AutoSize = true;
			this.label_azi_360.Location = new System.Drawing.Point(207, 361);
			this.label_azi_360.Name = "label_azi_360";
			this.label_azi_360.Size = new System.Drawing.Size(32, 17);
			this.label_azi_360.TabIndex = 13;
			this.label_azi_360.Text = "360";
			this.label_azi_360.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label_azi_0
			// 
			this.label_azi_0.AutoSize = true;
			this.label_azi_0.Location = new System.Drawing.Point(23, 361);
			this.label_azi_0.Name = "label_azi_0";
			this.label_azi_0.Size = new System.Drawing.Size(16, 17);
			this.label_azi_0.TabIndex = 12;
			this.label_azi_0.Text = "0";
			// 
			// textBox_Azimuth
			// 
			this.textBox_Azimuth.Location = new System.Drawing.Point(242, 326);
			this.textBox_Azimuth.Name = "textBox_Azimuth";
			this.textBox_Azimuth.Size = new System.Drawing.Size(50, 22);
			this.textBox_Azimuth.TabIndex = 14;
			// 
			// textBox_Elevation
			// 
			this.textBox_Elevation.Location = new System.Drawing.Point(242, 409);
			this.textBox_Elevation.Name = "textBox_Elevation";
			this.textBox_Elevation.Size = new System.Drawing.Size(50, 22);
			this.textBox_Elevation.TabIndex = 19;
			// 
			// label_elev_90
			// 
			this.label_elev_90.AutoSize = true;
			this.label_elev_90.Location = new System.Drawing.Point(207, 444);
			this.label_elev_90.Name = "label_elev_90";
			this.label_elev_90.Size = new System.Drawing.Size(24, 17);
			this.label_elev_90.TabIndex = 18;
			this.label_elev_90.Text = "90";
			this.label_elev_90.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label_elev_neg_90
			// 
			this.label_elev_neg_90.AutoSize = true;
			this.label_elev_neg_90.Location = new System.Drawing.Point(23, 444);
			this.label_elev_neg_90.Name = "label_elev_neg_90";
			this.label_elev_neg_90.Size = new System.Drawing.Size(29, 17);
			this.label_elev_neg_90.TabIndex = 17;
			this.label_elev_neg_90.Text = "-90";
			// 
			// label_elevation
			// 
			this.label_elevation.AutoSize = true;
			this.label_elevation.Location = new System.Drawing.Point(12, 389);
			this.label_elevation.Name = "label_elevation";
			this.label_elevation.Size = new System.Drawing.Size(70, 17);
			this.label_elevation.TabIndex = 16;
			this.label_elevation.Text = "Elevation:";
			// 
			// trackBar_Elevation
			// 
			this.trackBar_Elevation.Location = new System.Drawing.Point(12, 409);
			this.trackBar_Elevation.Maximum = 90;
			this.trackBar_Elevation.Minimum = -90;
			this.trackBar_Elevation.Name = "trackBar_Elevation";
			this.trackBar_Elevation.Size = new System.Drawing.Size(227, 56);
			this.trackBar_Elevation.TabIndex = 15;
			this.trackBar_Elevation.TickFrequency = 15;
			// 
			// label_elev_0
			// 
			this.label_elev_0.AutoSize = true;
			this.label_elev_0.Location = new System.Drawing.Point(119, 444);
			this.label_elev_0.Name = "label_elev_0";
			this.label_elev_0.Size = new System.Drawing.Size(16, 17);
			this.label_elev_0.TabIndex = 20;
			this.label_elev_0.Text = "0";
			// 
			// CreatePrefabDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(307, 479);
			this.Controls.Add(this.label_elev_0);
			this.Controls.Add(this.textBox_Elevation);
			this.Controls.Add(this.label_elev_90);
			this.Controls.Add(this.label_elev_neg_90);
			this.Controls.Add(this.label_elevation);
			this.Controls.Add(this.trackBar_Elevation);
			this.Controls.Add(this.textBox_Azimuth);
			this.Controls.Add(this.label_azi_360);
			this.Controls.Add(this.label_azi_0);
			this.Controls.Add(this.label_Azimuth);
			this.Controls.Add(this.trackBar_Azimuth);
			this.Controls.Add(this.checkBox_Orientation);
			this.Controls.Add(this.checkBox_showGizmo);
			this.Controls.Add(this.radioButton_custom);
			this.Controls.Add(this.radioButton_centerTop);
			this.Controls.Add(this.radioButton_centerBottom);
			this.Controls.Add(this.radioButton_localOrigin);
			this.Controls.Add(this.checkBox_FlattenHierarchy);
			this.Controls.Add(this.button_SaveWithName);
			this.Controls.Add(this.button_OpenFolder);
			this.Controls.Add(this.button_Save);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CreatePrefabDialog";
			this.Text = "Create prefabs";
			((System.ComponentModel.ISupportInitialize)(this.trackBar_Azimuth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBar_Elevation)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private void SectioningDialog_FormClosing( object sender, FormClosingEventArgs e )
		{
			// Only a user close, such as the title bar X, is intercepted; application shutdown and
			// similar reasons go to the else branch.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true; // Don't let the default close event run

				// Pivot modes return to their defaults before the engine is told to leave prefab
				// mode; the angles are sent as last set.
				_pivotSelectionMode = 1;
				_pivotOrientationMode = 0;
				_sceneHandlerDotNET.setCreatePrefabMode(false, 
														_pivotSelectionMode, 
														_pivotOrientationMode, 
														 (float)_azimuth_current, (float)_elevation_current );

				// Hide Form
				this.Visible = false;
				this.Hide();
			}
			else
			{
				// On any other close reason the form really closes, so the scene handler reference
				// is released.
				_sceneHandlerDotNET = null;
			}
		}


		private void enableOrientation(bool isEnabled)
		{
			// Enables or disables the whole azimuth and elevation group together and leaves the
			// stored angles unchanged.
			trackBar_Azimuth.Enabled = isEnabled;
			label_Azimuth.Enabled = isEnabled;
			label_azi_360.Enabled = isEnabled;
			label_azi_0.Enabled = isEnabled;
			textBox_Azimuth.Enabled = isEnabled;

			textBox_Elevation.Enabled = isEnabled;
			label_elev_90.Enabled = isEnabled;
			label_elev_neg_90.Enabled = isEnabled;
			label_elevation.Enabled = isEnabled;
			trackBar_Elevation.Enabled = isEnabled;
			label_elev_0.Enabled = isEnabled;
		}

		private void textBox_Azimuth_Leave( object sender, EventArgs e )
		{
			Int32 inputVal;
			// TryParse rejects empty text, decimals such as 12.5 and values beyond Int32, so all
			// of these fall into the reset branch.
			bool isNumeric = int.TryParse(textBox_Azimuth.Text, out inputVal);

			if( !isNumeric )
			{
				MessageBox.Show( "Must enter numeric value!" );
				// Restores the last accepted value and returns without calling the engine.
				textBox_Azimuth.Text = _azimuth_current.ToString();
				return;
			}
			else
			{
				// need to clamp value
				if (inputVal < 0)
				{
					// For example, -15 becomes 0 and 400 becomes 360, which keeps
					// trackBar_Azimuth.Value from throwing.
					inputVal = 0;
				}
				if (inputVal > 360)
				{
					inputVal = 360;
				}
			}

			_azimuth_current = inputVal;

			// Rewrites the text to show the clamped number, so a typed "400" reads "360".
			textBox_Azimuth.Text = _azimuth_current.ToString();
			trackBar_Azimuth.Value = _azimuth_current;

			// Update C++ engine
			_sceneHandlerDotNET.setCreatePrefabMode(	true, 
														_pivotSelectionMode, 
														_pivotOrientationMode, 
														(float)_azimuth_current, (float)_elevation_current );
		}

		private void textBox_Elevation_Leave( object sender, EventArgs e )
		{
			Int32 inputVal;
			// Follows the same flow as azimuth, with the -90..90 range of the elevation track bar.
			bool isNumeric = int.TryParse(textBox_Elevation.Text, out inputVal);

			if (!isNumeric)
			{
				MessageBox.Show("Must enter numeric value!");
				textBox_Elevation.Text = _elevation_current.ToString();
				return;
			}
			else
			{
				// need to clamp value
				if (inputVal < -90)
				{
					// For example, -120 becomes -90 and 200 becomes 90.
					inputVal = -90;
				}
				if (inputVal > 90)
				{
					inputVal = 90;
				}
			}

			_elevation_current = inputVal;

			textBox_Elevation.Text = _elevation_current.ToString();
			trackBar_Elevation.Value = _elevation_current;

			// Update C++ engine
			_sceneHandlerDotNET.setCreatePrefabMode(	true,
														_pivotSelectionMode,
														_pivotOrientationMode,
														(float)_azimuth_current, (float)_elevation_current );
		}

		void trackBar_Azimuth_Scroll( object sender, EventArgs e )
		{
			// The track bar's range already bounds the value, so no clamping is needed; the text
			// box is only mirrored to match it.
			_azimuth_current = trackBar_Azimuth.Value;
			textBox_Azimuth.Text = _azimuth_current.ToString();

			// Update C++ engine
			_sceneHandlerDotNET.setCreatePrefabMode(	true, 
														_pivotSelectionMode, 
														_pivotOrientationMode, 
														(float)_azimuth_current, (float)_elevation_current );
		}

		void trackBar_Elevation_Scroll( object sender, EventArgs e )
		{
			_elevation_current = trackBar_Elevation.Value;
			textBox_Elevation.Text = _elevation_current.ToString();

			// Update C++ engine
			_sceneHandlerDotNET.setCreatePrefabMode(	true, 
														_pivotSelectionMode, 
														_pivotOrientationMode, 
														(float)_azimuth_current, (float)_elevation_current );
		}


		/// <summary>
		/// The angles sent afterwards are the stored ones, whether orientation is on or off.
		/// </summary>
		private void orientation_CheckedChanged( object sender, EventArgs e )
		{
			if (checkBox_Orientation.Checked)
			{
				enableOrientation(true);
				_pivotOrientationMode = 1;
			}
			else
			{
				enableOrientation(false);
				_pivotOrientationMode = 0;
			}

			// Update C++ engine
			_sceneHandlerDotNET.setCreatePrefabMode(	true, 
														_pivotSelectionMode, 
														_pivotOrientationMode, 
														(float)_azimuth_current, (float)_elevation_current );
		}

		private void radioButtons_CheckedChanged( object sender, EventArgs e )
		{
			// Switching radio buttons raises CheckedChanged once for the button being cleared and
			// once for the one being checked; only the checked one updates the engine.
			RadioButton rb = sender as RadioButton;
			if( rb != null )
			{
				if( rb.Checked )
				{
					// Default used if the sender matches none of the four buttons.
					_pivotSelectionMode = 1;

					if( rb == radioButton_localOrigin)
					{
						_pivotSelectionMode = 0; // This needs to correspond to API in QueryNodeRenderer::setCreatePrefabMode

						// disable user defined pivot checkbox
						if (checkBox_showGizmo.Enabled == true)
						{
							checkBox_showGizmo.Enabled = false;
						}

					} else if( rb == radioButton_centerBottom)
					{
						_pivotSelectionMode = 1; // This needs to correspond to API in QueryNodeRenderer::setCreatePrefabMode

						// disable user defined pivot checkbox
						if (checkBox_showGizmo.Enabled == true)
						{
							checkBox_showGizmo.Enabled = false;
						}

					} else if( rb == radioButton_centerTop)
					{
						_pivotSelectionMode = 2; // This needs to correspond to API in QueryNodeRenderer::setCreatePrefabMode

						// disable user defined pivot checkbox
						if (checkBox_showGizmo.Enabled == true)
						{
							checkBox_showGizmo.Enabled = false;
						}

					} else if( rb == radioButton_custom)
					{
						_pivotSelectionMode = 3; // This needs to correspond to API in QueryNodeRenderer::setCreatePrefabMode

						// enable user defined pivot checkbox
						checkBox_showGizmo.Enabled = true;

						// Selecting Custom while Show gizmo is already checked goes straight to
						// mode 4.
						if (checkBox_showGizmo.Checked)
						{
							_pivotSelectionMode = 4;
						}
					}


					// Update C++ engine
					_sceneHandlerDotNET.setCreatePrefabMode(	true, 
																_pivotSelectionMode, 
																_pivotOrientationMode, 
																(float)_azimuth_current, (float)_elevation_current );
				}
				// Returning here keeps a radio button event from falling into the checkbox branch.
				return;
			}

			// Reached only for the Show gizmo checkbox, the handler's other subscriber.
			CheckBox cb = sender as CheckBox;
			if (cb != null)
			{
				// It can only be toggled while enabled, which happens once Custom is selected, so
				// this flips between 3 and 4.
				if (cb.Checked)
				{
					_pivotSelectionMode = 4; // This needs to correspond to API in QueryNodeRenderer::setCreatePrefabMode

					// Update C++ engine
					_sceneHandlerDotNET.setCreatePrefabMode(	true, 
																_pivotSelectionMode, 
																_pivotOrientationMode, 
																(float)_azimuth_current, (float)_elevation_current );
				}
				else
				{
					_pivotSelectionMode = 3; // This needs to correspond to API in QueryNodeRenderer::setCreatePrefabMode

					// Update C++ engine
					_sceneHandlerDotNET.setCreatePrefabMode(	true, 
																_pivotSelectionMode, 
																_pivotOrientationMode, 
																(float)_azimuth_current, (float)_elevation_current );
				}
			}
		}

		private void SaveButton_Click( object sender, EventArgs e )
		{
			// -1 keeps the hierarchy; 2 is sent when Flatten hierarchy is checked.
			Int32 mode = -1;

			if( checkBox_FlattenHierarchy.Checked == true)
			{
				mode = 2; // see QueryNodeRenderer::setSelectionsToPrefab() in C++ engine code
			}

			// This overload passes no file name, while SaveWithNameButton_Click passes the chosen
			// path.
			_sceneHandlerDotNET.runCommand("SAVE_SELECTED_AS_PREFAB", mode);
		}

		private void OpenFolderButton_Click( object sender, EventArgs e )
		{
			// Builds the roaming application-data path plus an application folder, the version
			// string and prefabs_export; nothing happens if that folder does not exist yet.
			string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			folderPath += @"\BIMXplorer\";
			folderPath += BIMXGlobalsDotNet.BIMX_VERSION_STR;
			folderPath += @"\prefabs_export\";

			if (Directory.Exists(folderPath))
			{
				// With UseShellExecute, a folder path opens in the system file browser instead of
				// being treated as a program to run.
				var psi = new System.Diagnostics.ProcessStartInfo
				{
					FileName = folderPath,
					UseShellExecute = true,
					Verb = "open"
				};
				System.Diagnostics.Process.Start(psi);
			}
		}


		private void SaveWithNameButton_Click( object sender, EventArgs e )
		{
			bool gotPath = false;
			// Placeholder that is sent only if gotPath is true, which always replaces it first.
			string prefabFileName = "NOTHING";

			SaveFileDialog saveFileDlg = new SaveFileDialog();

			saveFileDlg.Filter = "Prefab file (*.grz)|*.grz";
			saveFileDlg.FilterIndex = 1;
			// Appends .grz when the typed name lacks an extension.
			saveFileDlg.AddExtension = true;

			if (saveFileDlg.ShowDialog() == DialogResult.OK)
			{
				gotPath = true;
				prefabFileName = saveFileDlg.FileName;
			}


			// Cancelling the save dialog leaves gotPath false, so nothing is sent.
			if (gotPath)
			{
				Int32 mode = -1;

				if( checkBox_FlattenHierarchy.Checked == true)
				{
					mode = 2; // see QueryNodeRenderer::setSelectionsToPrefab() in C++ engine code
				}

				_sceneHandlerDotNET.runCommand("SAVE_SELECTED_AS_PREFAB", prefabFileName, mode);
			}
		}

		private void OKButton_Click(object sender, EventArgs e)
		{
		}
		private void CancelButton_Click(object sender, EventArgs e)
		{
		}

	} // public class CreatePrefabDialog : Form

} // namespace ViewerGUIDotNet
