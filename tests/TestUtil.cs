using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The tests change the working directory, which is the editor's project folder, and share one X
// display, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PinballEditor.Tests
{
	/// <summary>
	/// A temporary project folder that is the working directory until disposed.
	/// </summary>
	public sealed class TempProject : IDisposable
	{
		public readonly string dir;
		private readonly string m_old_dir;

		public TempProject()
		{
			dir = Path.Combine(Path.GetTempPath(), "pinball-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			m_old_dir = Environment.CurrentDirectory;
			Environment.CurrentDirectory = dir;
		}

		public void Write(string file, string text)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
			File.WriteAllText(file, text);
		}

		/// <summary>
		/// Writes a one-colour PNG into Images/ and returns its path as the editor lists it.
		/// </summary>
		public string Image(string name, int w, int h, Color color)
		{
			Directory.CreateDirectory("Images");
			string path = Path.Combine("Images", name);
			using (Bitmap b = new Bitmap(w, h))
			{
				using (Graphics g = Graphics.FromImage(b))
					g.Clear(color);
				b.Save(path, System.Drawing.Imaging.ImageFormat.Png);
			}
			return path;
		}

		public void Dispose()
		{
			Environment.CurrentDirectory = m_old_dir;
			Directory.Delete(dir, true);
		}
	}

	/// <summary>
	/// Reaches the private fields and handlers that the forms wire together.
	/// </summary>
	public static class Ui
	{
		private const BindingFlags ANY = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		public static T Get<T>(object obj, string field)
		{
			return (T) obj.GetType().GetField(field, ANY).GetValue(obj);
		}

		public static object Call(object obj, string method, params object[] args)
		{
			return obj.GetType().GetMethod(method, ANY).Invoke(obj, args);
		}

		public static void Click(object obj, string handler)
		{
			Call(obj, handler, obj, EventArgs.Empty);
		}

		/// <summary>
		/// Shows the control docked in a form, so that its handles exist as in the editor.
		/// </summary>
		public static Form Host(Control control)
		{
			Form form = new Form();
			form.ClientSize = new Size(900, 600);
			control.Dock = DockStyle.Fill;
			form.Controls.Add(control);
			form.Show();
			Application.DoEvents();
			return form;
		}

		/// <summary>
		/// Runs act on the next shown form of type T, from a timer that the modal loop pumps.
		/// </summary>
		public static void WhenShown<T>(Action<T> act) where T : Form
		{
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form is T && form.Visible)
					{
						timer.Stop();
						act((T) form);
						return;
					}
				}
			};
			timer.Start();
		}

		public static void Mouse(Control area, string handler, MouseButtons button, int x, int y)
		{
			Call(area, handler, new MouseEventArgs(button, 1, x, y, 0));
		}

		/// <summary>
		/// Presses the left button at one point, moves to another and releases there; the same
		/// point twice is a click. The first step, two pixels right, only starts the drag, so what
		/// is dragged moves by the rest of the way.
		/// </summary>
		public static void Drag(Control area, int x0, int y0, int x1, int y1)
		{
			Mouse(area, "OnMouseMove", MouseButtons.None, x0, y0);
			Mouse(area, "OnMouseDown", MouseButtons.Left, x0, y0);
			if (x0 != x1 || y0 != y1)
			{
				Mouse(area, "OnMouseMove", MouseButtons.Left, x0 + 2, y0);
				Mouse(area, "OnMouseMove", MouseButtons.Left, x1, y1);
			}
			Mouse(area, "OnMouseUp", MouseButtons.Left, x1, y1);
		}
	}

	/// <summary>
	/// The context a property grid hands to a type converter: only the edited instance.
	/// </summary>
	public class GridContext : ITypeDescriptorContext
	{
		public GridContext(object instance) { Instance = instance; }
		public object Instance { get; private set; }
		public IContainer Container { get { return null; } }
		public PropertyDescriptor PropertyDescriptor { get { return null; } }
		public void OnComponentChanged() { }
		public bool OnComponentChanging() { return true; }
		public object GetService(Type service_type) { return null; }
	}
}
