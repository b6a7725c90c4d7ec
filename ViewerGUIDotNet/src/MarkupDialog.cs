using System;
using System.Drawing;
using System.Windows.Forms;

namespace ViewerGUIDotNet {
public partial class MarkupDialog : Form
{
	/// <summary>
	/// Every setting change resends the full settings set, so the scene handler always gets the
	/// radius, mode and colour together.
	/// </summary>
	private daltaRio.SceneHandlerDotNET _sceneHandlerDotNET;

	// paramters for markups
	//
	private float _penRadius;
	private float _cR;
	private float _cG;
	private float _cB;
	private bool _usePlaneMarkup;
	private bool _useIntersectionMarkup;

	/// <summary>
	/// The defaults are a 0.02 radius, plane mode and pure red. Their order matters: the fields
	/// must be set before the button colour, the text box and the first settings call.
	/// </summary>
	public
	MarkupDialog(daltaRio.SceneHandlerDotNET theSceneHandler)
	{
		InitializeComponent();
		_sceneHandlerDotNET = theSceneHandler;

		// default settings
		//
		_penRadius = 0.02F;
		_usePlaneMarkup = true;
		_useIntersectionMarkup = false;
		_cR = 1.0F;
		_cG = 0.0F;
		_cB = 0.0F;

		// dialog needs to be setup with default information
		// 
		this.button_MarkupColor.BackColor = Color.FromArgb((int)(_cR * 255.0F), (int)(_cG * 255.0F), (int)(_cB * 255.0F));

		// closes the window when the user closes...but keeps it around.
		// hides it from the user...
		//
		this.FormClosing += new FormClosingEventHandler(MarkupDialog_FormClosing);

		// setup the form with the current properties
		//
		this.textBox_Radius.Text = _penRadius.ToString();
		this.radioButton_Plane.Checked = true;
		this.radioButton_Intersection.Checked = false;


		// since the tabs are next to each other on a line, when you click them
		// you also get a MouseLeave event, so we need both callbacks to ensure
		// we are catching the change...and responding accordingly
		//
		this.radioButton_Plane.CheckedChanged += new System.EventHandler(radioButton_General_Changed);
		this.radioButton_Intersection.CheckedChanged += new System.EventHandler(radioButton_General_Changed);
		this.textBox_Radius.Leave += new System.EventHandler(textBox_Radius_Leave);
		this.textBox_Radius.MouseLeave += new System.EventHandler(textBox_Radius_MouseLeave);

		this.button_Next.Click += new System.EventHandler(NextButton_Click);
		this.button_Undo.Click += new System.EventHandler(UndoButton_Click);

		this.button_MarkupColor.Click += new System.EventHandler(MarkupColorButton_Click);

		// send a command to the scene handler to begine...
		//
		_sceneHandlerDotNET.setCreateMarkupSettings(_penRadius, _usePlaneMarkup, _useIntersectionMarkup, _cR, _cG, _cB);
	}

	/// <summary>
	/// A user close only hides the dialog and turns markup mode off, so the same instance, with its
	/// settings, can be shown again. Other close reasons, such as the owner closing, are allowed
	/// through.
	/// </summary>
	private
	void
	MarkupDialog_FormClosing(
		object sender,
		FormClosingEventArgs e)
	{
		if ( e.CloseReason == CloseReason.UserClosing )
		{
			_sceneHandlerDotNET.setCreateMarkupMode(false);

			e.Cancel = true;
			this.Visible = false;
			this.Hide();
		}
	}

	/// <summary>
	/// This duplicates textBox_Radius_Leave but is never attached to an event.
	/// </summary>
	private
	void
	MarkupDialog_LostFocus(
		object sender,
		EventArgs e)
	{
		// if not visible then ignore..
		//
		if ( !this.Visible )
		{
			return;
		}

		// get the current radius and replace it....
		//
		float radius;

		if ( !float.TryParse(textBox_Radius.Text, out radius) )
		{
			// bad entry so restore to previous setting...
			//
			MessageBox.Show("Must enter numeric value!");

			textBox_Radius.Text = _penRadius.ToString();

			return;
		}

		// valid entry so update...
		//
		_penRadius = radius;
		textBox_Radius.Text = _penRadius.ToString();

		_sceneHandlerDotNET.setCreateMarkupSettings(_penRadius, _usePlaneMarkup, _useIntersectionMarkup, _cR, _cG, _cB);
	}

	/// <summary>
	/// Commands 0 and 1 are passed to the scene handler as next and undo, matching their buttons.
	/// </summary>
	private
	void
	NextButton_Click(
		object sender,
		EventArgs e)
	{
		// send the create command to the scene handler
		//
		int command = 0;
		_sceneHandlerDotNET.sendCreateMarkupCommand(command);
	}

	private
	void
	UndoButton_Click(
		object sender,
		EventArgs e)
	{
		int command = 1;
		_sceneHandlerDotNET.sendCreateMarkupCommand(command);
	}

	private
	void
	MarkupColorButton_Click(
		object sender,
		EventArgs e)
	{
		ColorDialog myDialog = new ColorDialog();

		// Update the button color if the user clicks OK 
		//
		myDialog.AllowFullOpen = true;
		if ( myDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK )
		{
			this.button_MarkupColor.BackColor = myDialog.Color;

			float r = (float)myDialog.Color.R;
			float g = (float)myDialog.Color.G;
			float b = (float)myDialog.Color.B;
			_cR = r / 255.0F;
			_cG = g / 255.0F;
			_cB = b / 255.0F;

			_sceneHandlerDotNET.setCreateMarkupSettings(_penRadius, _usePlaneMarkup, _useIntersectionMarkup, _cR, _cG, _cB);
		}
	}

	private
	void
	radioButton_General_Changed(
		object sender,
		EventArgs e)
	{
		// Both checks run because CheckedChanged fires for the button being cleared as well as the
		// one being set. Reading the current state keeps exactly one flag true.
		if ( radioButton_Plane.Checked )
		{
			_usePlaneMarkup = true;
			_useIntersectionMarkup = false;
		}
		if ( radioButton_Intersection.Checked )
		{
			_usePlaneMarkup = false;
			_useIntersectionMarkup = true;
		}
		_sceneHandlerDotNET.setCreateMarkupSettings(_penRadius, _usePlaneMarkup, _useIntersectionMarkup, _cR, _cG, _cB);
	}

	/// <summary>
	/// While the box has focus the user may still be typing, so an entry that does not parse yet is
	/// left to focus loss, and an unchanged one is not sent again.
	/// </summary>
	private
	void
	textBox_Radius_MouseLeave(
		object sender,
		EventArgs e)
	{
		float radius;

		if ( textBox_Radius.Text == _penRadius.ToString() || (textBox_Radius.Focused && !float.TryParse(textBox_Radius.Text, out radius)) )
		{
			return;
		}

		textBox_Radius_Leave(sender, e);
	}

	/// <summary>
	/// This runs on both Leave and MouseLeave, so simply moving the pointer off the box commits the
	/// value. Text that does not parse restores the last good radius; there is no range check, so 0
	/// or a negative value is accepted. TryParse uses the current culture, so the decimal separator
	/// depends on the machine.
	/// </summary>
	private
	void
	textBox_Radius_Leave(
		object sender,
		EventArgs e)
	{
		// get the current radius and replace it....
		//
		float radius;

		if ( !float.TryParse(textBox_Radius.Text, out radius) )
		{
			// bad entry so restore to previous setting...
			//
			MessageBox.Show("Must enter numeric value!");

			textBox_Radius.Text = _penRadius.ToString();

			return;
		}

		// valid entry so update...
		//
		_penRadius = radius;
		textBox_Radius.Text = _penRadius.ToString();

		_sceneHandlerDotNET.setCreateMarkupSettings(_penRadius, _usePlaneMarkup, _useIntersectionMarkup, _cR, _cG, _cB);
	}
}
}
