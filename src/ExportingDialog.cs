using System;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace PinballEditor
{
	/// <summary>
	/// Tells that the project is being exported, exports it into game.dat in the project's export
	/// folder once shown, and closes. Show returns the exporter's result.
	/// </summary>
	public class ExportingDialog : System.Windows.Forms.Form
	{
		private const string EXPORT_FILENAME = "game.dat";

		private System.Windows.Forms.Label labelExporting;
		private System.ComponentModel.Container components = null;

		private Project m_project;
		private bool m_success = false;

		public ExportingDialog(Project project)
		{
			InitializeComponent();
			m_project = project;
		}

		public static bool Show(IWin32Window owner, Project project)
		{
			using (ExportingDialog dlg = new ExportingDialog(project))
			{
				dlg.ShowDialog(owner);
				return dlg.m_success;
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
			this.labelExporting = new System.Windows.Forms.Label ();
			this.SuspendLayout ();
			// 
			// labelExporting
			// 
			this.labelExporting.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelExporting.Name = "labelExporting";
			this.labelExporting.TabIndex = 0;
			this.labelExporting.Text = "Exporting the project, please wait...";
			this.labelExporting.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// ExportingDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size (5, 13);
			this.ClientSize = new System.Drawing.Size (292, 64);
			this.ControlBox = false;
			this.Controls.Add (this.labelExporting);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "ExportingDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Exporting";
			this.Shown += new System.EventHandler (this.ExportingDialog_Shown);
			this.ResumeLayout (false);
		}

		private void ExportingDialog_Shown(object sender, System.EventArgs e)
		{
			// Paint the message before the export blocks the window.
			Refresh();
			// A folder that cannot be made leaves the export to fail and report it.
			try
				{ Directory.CreateDirectory( m_project.GameExportDir ); }
			catch( Exception ) {}
			m_success = ProjectExporter.Export( m_project, Path.Combine( m_project.GameExportDir, EXPORT_FILENAME ) );
			Close();
		}
	}
}
