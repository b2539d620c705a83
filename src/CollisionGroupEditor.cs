/*
 * Drop-down editing and display text for a SceneObject's collision-group property, stored as an
 * integer index. Both classes reach the project the same way, through context.Instance cast to
 * SceneObject and then owner.owner. The editor lists every group of the project in a ListBox,
 * preselects the current index and closes as soon as the selection changes. It then returns the
 * chosen index. The converter offers the group ids as the only allowed values and turns an index
 * into that group's name for display.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace PinballEditor
{
	public class CollisionGroupEditor : System.Drawing.Design.UITypeEditor
	{
		private IWindowsFormsEditorService	m_editor_service	= null;

		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
		}

		public override object	EditValue(ITypeDescriptorContext context,
			IServiceProvider provider, object value)
		{
			// Kept in a field because the SelectedIndexChanged handler needs it to close the
			// drop-down.
			m_editor_service	= (IWindowsFormsEditorService)provider.GetService(
				typeof(IWindowsFormsEditorService));

			SceneObject	so = (SceneObject) context.Instance;
			Project	proj = so.owner.owner;

			ListBox	list = new ListBox();
			foreach (CollisionGroup cg in proj.col_groups)
				list.Items.Add(cg);
			// The stored value is an index into col_groups, so index 0 selects the first group
			// listed.
			list.SelectedIndex	= (int) value;
			// Hooked only after the preselection so that setting the initial index does not close
			// the drop-down at once.
			list.SelectedIndexChanged += new EventHandler(list_SelectedIndexChanged);

			// Blocks until the drop-down closes, either through the handler below or by the user
			// dismissing it.
			m_editor_service.DropDownControl(list);

			// With no selection (SelectedIndex -1), the property keeps its old value.
			if (list.SelectedIndex >= 0)
				return list.SelectedIndex;
			return value;
		}

		void list_SelectedIndexChanged(object sender, EventArgs e)
		{
			m_editor_service.CloseDropDown();
		}
	}

	public class  CollisionGroupConverter : TypeConverter
	{
		public override bool GetStandardValuesSupported(
			ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool GetStandardValuesExclusive(
			ITypeDescriptorContext context)
		{
			// Exclusive values make the property grid accept only entries from the list.
			return true;
		}

		public override StandardValuesCollection GetStandardValues(
			ITypeDescriptorContext context)
		{
			ArrayList	al = new ArrayList();
			SceneObject	so = (SceneObject) context.Instance;
			Project		proj = so.owner.owner;
			foreach (CollisionGroup cg in proj.col_groups)
				al.Add(cg.id);
			return new StandardValuesCollection(al);
		}

		public override bool CanConvertTo(
			ITypeDescriptorContext context, Type destinationType)
		{
			// String conversion is offered only with a context, because finding the name needs the
			// edited instance.
			return context != null && destinationType == typeof(string);
		}

		public override object ConvertTo(ITypeDescriptorContext context,
			System.Globalization.CultureInfo culture, object value,
			Type destinationType)
		{
			if (context == null || context.Instance == null
				|| destinationType != typeof(string))
			{
				return base.ConvertTo(context, culture, value, destinationType);
			}
			else
			{
				SceneObject	so = (SceneObject) context.Instance;
				Project		proj = so.owner.owner;

				// The value is used as a position in col_groups, so value 2 shows the third
				// group's name.
				CollisionGroup	cg = proj.col_groups[(int) value];

				return cg.name;
			}
		}
	}
}
