/*
 * Main editor window. The constructor loads the project and adds one tab page per scene, in the
 * same order as the project's scene list. Rename, delete and properties then use the selected tab
 * index directly as an index into that list, so tabs and scenes must stay aligned. The project's
 * change event updates the window title. Closing with unsaved changes asks whether to save, and a
 * failed save keeps the window open.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PinballEditor
{
	public class MainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabControlMain;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuItemFile;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.MenuItem menuItemEdit;
		private System.Windows.Forms.MenuItem menuItemAddScene;
		private System.Windows.Forms.ContextMenu contextMenuScenePage;
		private System.Windows.Forms.MenuItem menuItemSceneRename;
		private System.Windows.Forms.MenuItem menuItemSceneDelete;
		private System.Windows.Forms.MenuItem menuItemSave;
		private System.Windows.Forms.MenuItem menuItemFileSep1;
		private System.Windows.Forms.MenuItem menuItemFileSep2;
		private System.Windows.Forms.MenuItem menuItemExport;
		private System.Windows.Forms.MenuItem menuItemEditCollisions;
		private System.Windows.Forms.MenuItem menuItemSceneSep;
		private System.Windows.Forms.MenuItem menuItemSceneProperties;
		private System.Windows.Forms.MenuItem menuItemProjectProperties;

		/// <summary>
		/// Captured right after InitializeComponent, so the change marker is always added to the
		/// designer title and never stacks on an earlier marker.
		/// </summary>
		private string m_base_title;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private Project m_project = new Project();

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_base_title = Text;
			m_project.Load();
			m_project.ChangedEvent += new PinballEditor.ProjectChangedEvent( m_project_ChangedEvent );

			// Adding pages in scene-list order makes tab index i correspond to scenes[i].
			foreach( Scene scene in m_project.scenes )
				AddScenePage( scene );
		}

		/// <summary>
		/// Clean up any resources being used.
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
			this.tabControlMain = new System.Windows.Forms.TabControl();
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuItemFile = new System.Windows.Forms.MenuItem();
			this.menuItemSave = new System.Windows.Forms.MenuItem();
			this.menuItemFileSep1 = new System.Windows.Forms.MenuItem();
			this.menuItemExport = new System.Windows.Forms.MenuItem();
			this.menuItemFileSep2 = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.menuItemEdit = new System.Windows.Forms.MenuItem();
			this.menuItemAddScene = new System.Windows.Forms.MenuItem();
			this.menuItemEditCollisions = new System.Windows.Forms.MenuItem();
			this.contextMenuScenePage = new System.Windows.Forms.ContextMenu();
			this.menuItemSceneRename = new System.Windows.Forms.MenuItem();
			this.menuItemSceneDelete = new System.Windows.Forms.MenuItem();
			this.menuItemSceneSep = new System.Windows.Forms.MenuItem();
			this.menuItemSceneProperties = new System.Windows.Forms.MenuItem();
			this.menuItemProjectProperties = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// tabControlMain
			// 
			this.tabControlMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControlMain.Location = new System.Drawing.Point(0, 0);
			this.tabControlMain.Name = "tabControlMain";
			this.tabControlMain.SelectedIndex = 0;
			this.tabControlMain.Size = new System.Drawing.Size(792, 542);
			this.tabControlMain.TabIndex = 0;
			this.tabControlMain.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tabControlMain_MouseUp);
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuItemFile,
																					 this.menuItemEdit});
			// 
			// menuItemFile
			// 
			this.menuItemFile.Index = 0;
			this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItemSave,
																						 this.menuItemFileSep1,
																						 this.menuItemExport,
																						 this.menuItemFileSep2,
																						 this.menuItemExit});
			this.menuItemFile.Text = "&File";
			// 
			// menuItemSave
			// 
			this.menuItemSave.Index = 0;
			this.menuItemSave.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.menuItemSave.Text = "&Save";
			this.menuItemSave.Click += new System.EventHandler(this.menuItemSave_Click);
			// 
			// menuItemFileSep1
			// 
			this.menuItemFileSep1.Index = 1;
			this.menuItemFileSep1.Text = "-";
			// 
			// menuItemExport
			// 
			this.menuItemExport.Index = 2;
			this.menuItemExport.Shortcut = System.Windows.Forms.Shortcut.CtrlE;
			this.menuItemExport.Text = "&Export";
			this.menuItemExport.Click += new System.EventHandler(this.menuItemExport_Click);
			// 
			// menuItemFileSep2
			// 
			this.menuItemFileSep2.Index = 3;
			this.menuItemFileSep2.Text = "-";
			// 
			// menuItemExit
			// 
			this.menuItemExit.Index = 4;
			this.menuItemExit.Text = "E&xit";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// menuItemEdit
			// 
			this.menuItemEdit.Index = 1;
			this.menuItemEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItemAddScene,
																						 this.menuItemEditCollisions,
																						 this.menuItemProjectProperties});
			this.menuItemEdit.Text = "&Edit";
			// 
			// menuItemAddScene
			// 
			this.menuItemAddScene.Index = 0;
			this.menuItemAddScene.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
			this.menuItemAddScene.Text = "Add &scene";
			this.menuItemAddScene.Click += new System.EventHandler(this.menuItemAddScene_Click);
			// 
			// menuItemEditCollisions
			// 
			this.menuItemEditCollisions.Index = 1;
			this.menuItemEditCollisions.Text = "Edit &collision groups";
			this.menuItemEditCollisions.Click += new System.EventHandler(this.menuItemEditCollisions_Click);
			// 
			// contextMenuScenePage
			// 
			this.contextMenuScenePage.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								 this.menuItemSceneRename,
																								 this.menuItemSceneDelete,
																								 this.menuItemSceneSep,
																								 this.menuItemSceneProperties});
			// 
			// menuItemSceneRename
			// 
			this.menuItemSceneRename.Index = 0;
			this.menuItemSceneRename.Text = "&Rename";
			this.menuItemSceneRename.Click += new System.EventHandler(this.menuItemSceneRename_Click);
			// 
			// menuItemSceneDelete
			// 
			this.menuItemSceneDelete.Index = 1;
			this.menuItemSceneDelete.Text = "&Delete";
			this.menuItemSceneDelete.Click += new System.EventHandler(this.menuItemSceneDelete_Click);
			// 
			// menuItemSceneSep
			// 
			this.menuItemSceneSep.Index = 2;
			this.menuItemSceneSep.Text = "-";
			// 
			// menuItemSceneProperties
			// 
			this.menuItemSceneProperties.Index = 3;
			this.menuItemSceneProperties.Text = "&Properties";
			this.menuItemSceneProperties.Click += new System.EventHandler(this.menuItemSceneProperties_Click);
			// 
			// menuItemProjectProperties
			// 
			this.menuItemProjectProperties.Index = 2;
			this.menuItemProjectProperties.Text = "&Project properties";
			this.menuItemProjectProperties.Click += new System.EventHandler(this.menuItemProjectProperties_Click);
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(792, 542);
			this.Controls.Add(this.tabControlMain);
			this.Menu = this.mainMenu;
			this.Name = "MainForm";
			this.Text = "Pinball Editor";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run( new MainForm() );
		}

		private void menuItemExit_Click( object sender, System.EventArgs e )
		{
			Close();
		}

		private void menuItemAddScene_Click( object sender, System.EventArgs e )
		{
			Scene scene = m_project.NewScene();
			AddScenePage( scene );
		}

		private void AddScenePage( Scene scene )
		{
			// Each tab page holds one SceneEditor that fills the page.
			SceneEditor editor = new SceneEditor( scene );
			editor.Dock = DockStyle.Fill;
			TabPage page = new TabPage( scene.name );
			page.Controls.Add( editor );
			tabControlMain.TabPages.Add( page );
		}

		private void menuItemSceneDelete_Click( object sender, System.EventArgs e )
		{
			// This index addresses both the tab pages and m_project.scenes.
			int i = tabControlMain.SelectedIndex;
			// With no scene left there is no tab, and the menu has nothing to act on.
			if( tabControlMain.TabCount == 0 )
				return;
			Scene scene = (Scene)m_project.scenes[i];

			// Button2 makes "No" the default, so pressing Enter does not delete the scene.
			DialogResult r = MessageBox.Show(
				this,
				"Really remove '" + scene.name + "'?",
				"Delete scene?",
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Warning,
				MessageBoxDefaultButton.Button2 );

			if( r == DialogResult.Yes )
			{
				m_project.Changed = true;
				// The scene and its tab are removed at the same index, which keeps the two lists
				// aligned.
				m_project.scenes.RemoveAt( i );
				tabControlMain.TabPages.RemoveAt( i );
			}
		}

		private void menuItemSceneRename_Click( object sender, System.EventArgs e )
		{
			int i = tabControlMain.SelectedIndex;
			if( tabControlMain.TabCount == 0 )
				return;
			Scene scene = (Scene)m_project.scenes[i];
			string new_name = RenameSceneDialog.Show( this, scene.name );

			// A null name means the rename dialog was dismissed, and a kept name needs no rename;
			// either way nothing changes.
			if( new_name == null || new_name == scene.name )
				return;

			// A non-null result means another scene already uses the name, so the rename is
			// refused and scene names stay unique.
			if( m_project.GetScene( new_name ) != null )
			{
				MessageBox.Show(
					this,
					"Scene '" + new_name + "' already exists!",
					"Scene already exists!",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error );
			}
			else
			{
				scene.name = new_name;
				scene.Changed = true;
				// The tab caption is updated as well, so it keeps showing the scene's name.
				tabControlMain.TabPages[i].Text = new_name;
			}
		}

		private void MainForm_Closing( object sender, System.ComponentModel.CancelEventArgs e )
		{
			if( m_project.Changed )
			{
				DialogResult r = MessageBox.Show(
					this,
					"Project changed; save before quitting?",
					"Project changed",
					MessageBoxButtons.YesNoCancel,
					MessageBoxIcon.Warning,
					MessageBoxDefaultButton.Button3 );

				// Cancel keeps the form open. "No" falls through and closes without saving.
				if( r == DialogResult.Cancel )
					e.Cancel = true;

				// If the user chose Yes but saving fails, the form stays open so the changes are
				// not lost.
				if( r == DialogResult.Yes && !Save() )
					e.Cancel = true;
			}
		}

		private void tabControlMain_MouseUp( object sender, System.Windows.Forms.MouseEventArgs e )
		{
			if( e.Button == MouseButtons.Right )
			{
				// The menu appears where the mouse was released. Its actions apply to the selected
				// tab, read through SelectedIndex.
				contextMenuScenePage.Show( tabControlMain, new Point( e.X, e.Y ) );
			}
		}

		private void menuItemSave_Click( object sender, System.EventArgs e )
		{
			Save();
		}

		/// <summary>
		/// For example, if is_changed is true the title becomes "Pinball Editor  -  PROJECT
		/// CHANGED". If it is false, the base title is restored.
		/// </summary>
		private void m_project_ChangedEvent( bool is_changed )
		{
			string title = m_base_title;
			if( is_changed )
				title += "  -  PROJECT CHANGED";
			Text = title;
		}

		private void menuItemExport_Click( object sender, System.EventArgs e )
		{
			bool success = ExportingDialog.Show( this, m_project );
			
			if( !success )
			{
				MessageBox.Show(
					this,
					"Unable to export the project!",
					"Export error!",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error );
			}
		}

		/// <summary>
		/// Reports a failed save to the user and returns false, so MainForm_Closing can cancel the
		/// close.
		/// </summary>
		private bool Save()
		{
			bool success = m_project.Save();

			if( !success )
			{
				MessageBox.Show(
					this,
					"Unable to save the project file!",
					"Save error!",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error );
				return false;
			}

			return true;
		}

		private void menuItemEditCollisions_Click( object sender, System.EventArgs e )
		{
			Form form = new CollisionGroupEditorForm( m_project );
			form.ShowDialog( this );
			// ShowDialog does not dispose a modal form, so it is disposed here once the dialog
			// closes.
			form.Dispose();
		}

		private void menuItemSceneProperties_Click( object sender, System.EventArgs e )
		{
			int i = tabControlMain.SelectedIndex;
			if( tabControlMain.TabCount == 0 )
				return;
			Scene scene = (Scene)m_project.scenes[i];
			Form form = new ScenePropertiesDialog( scene );
			form.ShowDialog( this );
			form.Dispose();
		}

		private void menuItemProjectProperties_Click( object sender, System.EventArgs e )
		{
			// The same properties dialog used for scenes receives the whole project here.
			Form form = new ScenePropertiesDialog( m_project );
			form.ShowDialog( this );
			form.Dispose();
		}
	}
}
