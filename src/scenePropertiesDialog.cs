/*
 * Shows a fixed tool window whose property grid edits either a scene or a project, depending on
 * which constructor is used. Each constructor first runs the parameterless one, so the
 * designer-built controls exist before the title and the grid's selected object are set. The grid
 * writes edits straight to the selected object, so the Ok button only needs to close the window.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PinballEditor
{
	public class ScenePropertiesDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panelBottom;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.PropertyGrid propertyGrid;
		private System.ComponentModel.Container components = null;

		public ScenePropertiesDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Appends the scene's name to the designer title "Properties for scene: "; a null scene
		/// throws here.
		/// </summary>
		public ScenePropertiesDialog(Scene scene) : this()
		{
			this.Text += scene.name;
			propertyGrid.SelectedObject = scene;
		}

		public ScenePropertiesDialog(Project project) : this()
		{
			// Replaces the title rather than appending to it, since the designer title names a
			// scene.
			this.Text = "Project properties";
			propertyGrid.SelectedObject = project;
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
			this.panelBottom = new System.Windows.Forms.Panel ();
			this.buttonOk = new System.Windows.Forms.Button ();
			this.propertyGrid = new System.Windows.Forms.PropertyGrid ();
			// Layout is suspended while the controls are configured and resumed once at the end,
			// so docking is computed only once.
			this.panelBottom.SuspendLayout ();
			this.SuspendLayout ();
			// 
			// panelBottom
			// 
			this.panelBottom.Controls.Add (this.buttonOk);
			this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelBottom.Location = new System.Drawing.Point (0, 226);
			this.panelBottom.Name = "panelBottom";
			this.panelBottom.Size = new System.Drawing.Size (292, 40);
			this.panelBottom.TabIndex = 0;
			// 
			// propertyGrid
			// 
			this.propertyGrid.CommandsVisibleIfAvailable = true;
			this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.propertyGrid.LargeButtons = false;
			this.propertyGrid.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.propertyGrid.Location = new System.Drawing.Point (0, 0);
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
			this.propertyGrid.Size = new System.Drawing.Size (292, 226);
			this.propertyGrid.TabIndex = 1;
			this.propertyGrid.Text = "propertyGrid1";
			this.propertyGrid.ViewBackColor = System.Drawing.SystemColors.Window;
			this.propertyGrid.ViewForeColor = System.Drawing.SystemColors.WindowText;
			// 
			// buttonOk
			// 
			this.buttonOk.Location = new System.Drawing.Point (208, 8);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.TabIndex = 0;
			this.buttonOk.Text = "Ok";
			this.buttonOk.Click += new System.EventHandler (this.buttonOk_Click);
			// 
			// ScenePropertiesDialog
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size (5, 13);
			this.ClientSize = new System.Drawing.Size (292, 266);
			// The grid is added before the bottom panel, so the panel docks first and takes the
			// 40-pixel strip, and the Fill grid gets the space left above it.
			this.Controls.Add (this.propertyGrid);
			this.Controls.Add (this.panelBottom);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ScenePropertiesDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Properties for scene: ";
			this.panelBottom.ResumeLayout (false);
			this.ResumeLayout (false);
		}

		private void buttonOk_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
