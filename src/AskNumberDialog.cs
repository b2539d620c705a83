/*
 * Shows a modal prompt that returns one float picked in a NumericUpDown. The constructor fills the
 * title, prompt, range and start value from its arguments. The caller shows the form with
 * ShowDialog and then reads Cancelled and Value. Ok and Cancel close the form through their
 * DialogResult, and Enter and Escape reach them through AcceptButton and CancelButton.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PinballEditor
{
	/// <summary>
	/// Asks for one number between a minimum and a maximum, with three decimals. Cancelled stays
	/// true unless Ok closed the dialog.
	/// </summary>
	public class AskNumberDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelPrompt;
		private System.Windows.Forms.NumericUpDown numericUpDownValue;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Cancel, Escape and the window's close box all leave DialogResult other than OK, so each
		/// of them reads as cancelled.
		/// </summary>
		public bool Cancelled { get { return DialogResult != DialogResult.OK; } }

		/// <summary>
		/// Holds whatever the control shows even after a cancel, so callers check Cancelled before
		/// using it.
		/// </summary>
		public float Value { get { return (float) numericUpDownValue.Value; } }

		public AskNumberDialog(string title, string prompt, float default_value, float min, float max)
		{
			InitializeComponent();
			this.Text = title;
			labelPrompt.Text = prompt;
			// Minimum and Maximum are set before Value because NumericUpDown throws
			// ArgumentOutOfRangeException when Value falls outside its current range. With the
			// default range of 0 to 100, setting a start value of -5 first would throw. A
			// default_value outside min..max still throws at the last assignment.
			numericUpDownValue.Minimum = (decimal) min;
			numericUpDownValue.Maximum = (decimal) max;
			numericUpDownValue.Value = (decimal) default_value;
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent ()
		{
			this.labelPrompt = new System.Windows.Forms.Label ();
			this.numericUpDownValue = new System.Windows.Forms.NumericUpDown ();
			this.buttonOk = new System.Windows.Forms.Button ();
			this.buttonCancel = new System.Windows.Forms.Button ();
			((System.ComponentModel.ISupportInitialize) (this.numericUpDownValue)).BeginInit ();
			this.SuspendLayout ();
			// 
			// labelPrompt
			// 
			this.labelPrompt.Location = new System.Drawing.Point (8, 8);
			this.labelPrompt.Name = "labelPrompt";
			this.labelPrompt.Size = new System.Drawing.Size (276, 16);
			this.labelPrompt.TabIndex = 0;
			// 
			// numericUpDownValue
			// 
			this.numericUpDownValue.DecimalPlaces = 3;
			this.numericUpDownValue.Location = new System.Drawing.Point (8, 32);
			this.numericUpDownValue.Name = "numericUpDownValue";
			this.numericUpDownValue.Size = new System.Drawing.Size (276, 20);
			this.numericUpDownValue.TabIndex = 1;
			// 
			// buttonOk
			// 
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Location = new System.Drawing.Point (128, 64);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.TabIndex = 2;
			this.buttonOk.Text = "Ok";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point (208, 64);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			// 
			// AskNumberDialog
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size (5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size (292, 96);
			this.Controls.Add (this.labelPrompt);
			this.Controls.Add (this.numericUpDownValue);
			this.Controls.Add (this.buttonOk);
			this.Controls.Add (this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AskNumberDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			((System.ComponentModel.ISupportInitialize) (this.numericUpDownValue)).EndInit ();
			this.ResumeLayout (false);
		}
	}
}
