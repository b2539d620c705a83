/*
 * A named marker at a world position that refers to up to two movable walls by name. It is edited
 * in a property grid and read from or written to an XML element. Property setters flag the owning
 * scene as changed. SceneMovableWallLister supplies the choices for the targets: an empty entry
 * plus the name of each MovableWall in the scene.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Xml;

namespace PinballEditor
{
	public class	SceneLink
	{
		public Scene	owner;
		public string	name;

		private PointF	m_pos;
		private string	m_link_1;
		private string	m_link_2;

		public bool		is_selected;

		[Browsable(false)]
		public bool Changed
		{
			// Has no storage of its own and forwards to the scene's flag, so owner must be set
			// before any setter runs.
			get { return owner.Changed; }
			set { owner.Changed = value; }
		}

		[DescriptionAttribute("The links world position.")]
		public	PointF Position
		{
			get { return m_pos; }
			// Load writes the fields directly, so loading does not mark the scene as changed.
			set { m_pos = value; Changed = true; }
		}

		[DescriptionAttribute("The first target for the link.")]
		[TypeConverter(typeof(SceneMovableWallLister))]
		public	string LinkObject1
		{
			get { return m_link_1; }
			set { m_link_1 = value; Changed = true; }
		}

		[DescriptionAttribute("The second target for the link.")]
		[TypeConverter(typeof(SceneMovableWallLister))]
		public	string LinkObject2
		{
			get { return m_link_2; }
			set { m_link_2 = value; Changed = true; }
		}

		public void	Load(XmlElement link_node)
		{
			name = Util.GetAttr(link_node, "name");
			m_link_1 = Util.GetAttr(link_node, "link_1");
			m_link_2 = Util.GetAttr(link_node, "link_2");
			// If the position element is missing, ParsePointF returns PointF.Empty.
			m_pos = Util.ParsePointF(link_node["position"]);
		}

		public void	Save(XmlElement link_node)
		{
			link_node.SetAttribute("name",	name);
			link_node.SetAttribute("link_1",		m_link_1);
			link_node.SetAttribute("link_2",		m_link_2);

			XmlElement	e = link_node.OwnerDocument.CreateElement("position");
			// The float is formatted with the current culture; Util.ParseFloat turns a comma back
			// into a dot, so 1,5 reads back as 1.5.
			e.SetAttribute("x", "" + m_pos.X);
			e.SetAttribute("y", "" + m_pos.Y);
			link_node.AppendChild(e);
		}

		public override string	ToString()
		{
			return name;
		}
	}

	public class SceneMovableWallLister : TypeConverter
	{
		/// <summary>
		/// Exclusivity is not overridden here, so the list is offered without restricting typed
		/// values.
		/// </summary>
		public override bool	GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection	GetStandardValues(ITypeDescriptorContext context)
		{
			System.Collections.ArrayList values = new System.Collections.ArrayList();
			// The empty entry lets a target be cleared.
			values.Add("");			// Nothing

			Scene	scene = null;
			if (context.Instance is SceneLink)
				scene	= ((SceneLink) context.Instance).owner;
			// Works for either a SceneLink or a SceneObject instance; anything else gets only the
			// empty entry.
			if (context.Instance is SceneObject)
				scene	= ((SceneObject) context.Instance).owner;

			if (scene != null)
			{
				foreach (SceneObject so in scene.objects)
				{
					if (so.Type == SceneObjectType.MovableWall)
						values.Add(so.name);
				}
			}

			return new StandardValuesCollection(values);
		}
	}
}
