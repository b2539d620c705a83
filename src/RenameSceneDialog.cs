/*
 * Shows a modal prompt for one line of text, filled in with the current name. The static Show
 * creates the form, fills the text box, shows it modally and reads the text back before the form
 * is disposed, so callers get a plain string and never hold the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PinballEditor
{
	/// <summary>
	/// Asks for a scene's new name. Show returns the text on Ok and null when dismissed.
	/// </summary>
	public class RenameSceneDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox textBoxName;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;
		private System.ComponentModel.Container components = null;

		public RenameSceneDialog()
		{
			InitializeComponent();
		}

		public static string Show(IWin32Window owner, string name)
		{
			using (RenameSceneDialog dlg = new RenameSceneDialog())
			{
				// The box is filled before ShowDialog so that the dialog opens with the old name
				// ready to edit.
				dlg.textBoxName.Text = name;
				// Any close other than Ok (Cancel, Escape or the close box) gives null. Callers
				// can tell this apart from an empty name, because Ok on a cleared box returns an
				// empty string.
				if (dlg.ShowDialog(owner) != DialogResult.OK)
					return null;
				// The text is read inside the using block, before the form is disposed.
				return dlg.textBoxName.Text;
			}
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
			this.textBoxName = new System.Windows.Forms.TextBox ();
			this.buttonOk = new System.Windows.Forms.Button ();
			this.buttonCancel = new System.Windows.Forms.Button ();
			this.SuspendLayout ();
			// 
			// textBoxName
			// 
			this.textBoxName.Location = new System.Drawing.Point (8, 8);
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Size = new System.Drawing.Size (276, 20);
			this.textBoxName.TabIndex = 0;
			// 
			// buttonOk
			// 
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Location = new System.Drawing.Point (128, 40);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.TabIndex = 1;
			this.buttonOk.Text = "Ok";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point (208, 40);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			// 
			// RenameSceneDialog
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size (5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size (292, 72);
			this.Controls.Add (this.textBoxName);
			this.Controls.Add (this.buttonOk);
			this.Controls.Add (this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RenameSceneDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Rename scene";
			this.ResumeLayout (false);
		}
	}
}
