using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using System.ComponentModel;

namespace PinballEditor
{
	/// <summary>
	/// Custom editor for the SceneObject.ImageName property. This shows a
	/// drop down used to pick the image.
	/// </summary>
	public class	SceneObjectImageEditor : System.Drawing.Design.UITypeEditor
	{
		/// <summary>
		/// Opens a drop-down editor instead of a modal dialog.
		/// </summary>
		public override UITypeEditorEditStyle	GetEditStyle(
			ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object	EditValue(ITypeDescriptorContext context,
			IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService	srv = 
				(IWindowsFormsEditorService) provider.GetService(
				typeof(IWindowsFormsEditorService));

			// The control starts from the current image name; whatever it reports as SelectedValue
			// becomes the new property value.
			PickImageControl	control = new PickImageControl((string) value);
			srv.DropDownControl(control);

			return control.SelectedValue;
		}
	}
}
