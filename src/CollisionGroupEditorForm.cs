/*
 * Lets the user rename collision groups and set which groups each one collides with, writing every
 * change straight into the project's CollisionGroup objects and flagging each edited group as
 * Changed. The constructor adds the groups to both lists in project order, so a list index equals
 * the group's index in col_groups, and the edit handlers rely on that to find the group. Selecting
 * a group fills the name box and the check marks from it while m_filling is set, so the
 * TextChanged and ItemCheck handlers ignore those updates from code.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PinballEditor
{
	/// <summary>
	/// Edits the name of each collision group and the groups it collides with. Item j of the
	/// checked list stands for bit j of the mask. Every edit applies at once.
	/// </summary>
	public class CollisionGroupEditorForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox listBoxGroups;
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.TextBox textBoxName;
		private System.Windows.Forms.Label labelCollidesWith;
		private System.Windows.Forms.CheckedListBox checkedListBoxCollidesWith;
		private System.Windows.Forms.Button buttonClose;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The groups are edited in place through this reference, so closing the form leaves
		/// nothing to save or undo.
		/// </summary>
		private Project m_project;
		// Set while the controls are filled from a group, so that filling them is not taken as an
		// edit.
		private bool m_filling = false;

		public CollisionGroupEditorForm(Project project)
		{
			InitializeComponent();
			m_project = project;
			foreach (CollisionGroup cg in m_project.col_groups)
			{
				listBoxGroups.Items.Add(cg);
				checkedListBoxCollidesWith.Items.Add(cg);
			}
			// Setting the index raises SelectedIndexChanged, which fills the name box and check
			// marks from the first group.
			listBoxGroups.SelectedIndex = 0;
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
			this.listBoxGroups = new System.Windows.Forms.ListBox ();
			this.labelName = new System.Windows.Forms.Label ();
			this.textBoxName = new System.Windows.Forms.TextBox ();
			this.labelCollidesWith = new System.Windows.Forms.Label ();
			this.checkedListBoxCollidesWith = new System.Windows.Forms.CheckedListBox ();
			this.buttonClose = new System.Windows.Forms.Button ();
			this.SuspendLayout ();
			// 
			// listBoxGroups
			// 
			this.listBoxGroups.Location = new System.Drawing.Point (8, 8);
			this.listBoxGroups.Name = "listBoxGroups";
			this.listBoxGroups.Size = new System.Drawing.Size (160, 316);
			this.listBoxGroups.TabIndex = 0;
			this.listBoxGroups.SelectedIndexChanged += new System.EventHandler (this.listBoxGroups_SelectedIndexChanged);
			// 
			// labelName
			// 
			this.labelName.Location = new System.Drawing.Point (176, 8);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size (176, 16);
			this.labelName.TabIndex = 1;
			this.labelName.Text = "Name:";
			// 
			// textBoxName
			// 
			this.textBoxName.Location = new System.Drawing.Point (176, 24);
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Size = new System.Drawing.Size (176, 20);
			this.textBoxName.TabIndex = 2;
			this.textBoxName.TextChanged += new System.EventHandler (this.textBoxName_TextChanged);
			// 
			// labelCollidesWith
			// 
			this.labelCollidesWith.Location = new System.Drawing.Point (176, 56);
			this.labelCollidesWith.Name = "labelCollidesWith";
			this.labelCollidesWith.Size = new System.Drawing.Size (176, 16);
			this.labelCollidesWith.TabIndex = 3;
			this.labelCollidesWith.Text = "Collides with:";
			// 
			// checkedListBoxCollidesWith
			// 
			this.checkedListBoxCollidesWith.CheckOnClick = true;
			this.checkedListBoxCollidesWith.Location = new System.Drawing.Point (176, 72);
			this.checkedListBoxCollidesWith.Name = "checkedListBoxCollidesWith";
			this.checkedListBoxCollidesWith.Size = new System.Drawing.Size (176, 252);
			this.checkedListBoxCollidesWith.TabIndex = 4;
			this.checkedListBoxCollidesWith.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler (this.checkedListBoxCollidesWith_ItemCheck);
			// 
			// buttonClose
			// 
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.Location = new System.Drawing.Point (277, 336);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.TabIndex = 5;
			this.buttonClose.Text = "Close";
			// 
			// CollisionGroupEditorForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size (5, 13);
			this.CancelButton = this.buttonClose;
			this.ClientSize = new System.Drawing.Size (360, 368);
			this.Controls.Add (this.listBoxGroups);
			this.Controls.Add (this.labelName);
			this.Controls.Add (this.textBoxName);
			this.Controls.Add (this.labelCollidesWith);
			this.Controls.Add (this.checkedListBoxCollidesWith);
			this.Controls.Add (this.buttonClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CollisionGroupEditorForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Collision groups";
			this.ResumeLayout (false);
		}

		private void listBoxGroups_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			CollisionGroup cg = (CollisionGroup) listBoxGroups.SelectedItem;
			// A null item means nothing is selected, and the controls keep their contents.
			if (cg == null)
				return;

			m_filling = true;
			textBoxName.Text = cg.name;
			// Item j is checked when bit j of the mask is set. A mask of 5 (binary 101) checks
			// items 0 and 2 and clears the rest.
			for (int j = 0; j < checkedListBoxCollidesWith.Items.Count; j++)
				checkedListBoxCollidesWith.SetItemChecked(j, (cg.collides_with & (1u << j)) != 0);
			m_filling = false;
		}

		private void textBoxName_TextChanged(object sender, System.EventArgs e)
		{
			// The group is looked up by index, which matches col_groups because both lists were
			// filled in that order.
			int i = listBoxGroups.SelectedIndex;
			// Returns while m_filling is set, so the fill from code is not recorded as a rename,
			// and also when no group is selected.
			if (m_filling || i < 0)
				return;

			CollisionGroup cg = m_project.col_groups[i];
			cg.name = textBoxName.Text;
			cg.Changed = true;

			// Setting the item again makes both lists show the new name.
			m_filling = true;
			listBoxGroups.Items[i] = cg;
			checkedListBoxCollidesWith.Items[i] = cg;
			m_filling = false;
		}

		private void checkedListBoxCollidesWith_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// ItemCheck fires before the check state changes, so the new state is taken from
			// e.NewValue rather than from the list.
			int i = listBoxGroups.SelectedIndex;
			if (m_filling || i < 0)
				return;

			CollisionGroup cg = m_project.col_groups[i];
			// Checking item j sets bit j and unchecking it clears bit j, leaving the other bits
			// alone. For example, a mask with every bit set becomes ~5u after items 0 and 2 are
			// unchecked.
			if (e.NewValue == CheckState.Checked)
				cg.collides_with |= (1u << e.Index);
			else
				cg.collides_with &= ~(1u << e.Index);
			cg.Changed = true;
		}
	}
}
