/*
 * Holds one scene's objects and links and handles their XML loading and saving, unique default
 * naming, renaming that keeps links pointing at objects by name, nearest-item picking, selection
 * and an overall bounding box. Changed reads and writes the owning Project. Load and NewObject set
 * it, so owner must be set before either runs. The constructor does not need owner, because Update
 * touches only the empty lists. Update recomputes the bounding box from the objects' boxes and the
 * link positions, and the methods that add items or move links call it.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Xml;

namespace PinballEditor
{
	public partial class Scene
	{
		public Project owner;
		public string name;
		public ArrayList objects = new ArrayList();
		public ArrayList links = new ArrayList();

		private float m_export_scale = 1.0f;
		private RectangleF m_bbox;

		/// <summary>
		/// This throws if owner is null.
		/// </summary>
		[Browsable(false)]
		public bool Changed { get { return owner.Changed; } set { owner.Changed = value; } }

		[Description("The scale multiplier used on the scene when exporting. Use this to make scenes in different scales.")]
		public float ExportScale
		{
			get { return m_export_scale; }
			set
			{
				m_export_scale = value;
				Changed = true;
			}
		}

		[Browsable(false)]
		public RectangleF BoundingBox { get { return m_bbox; } }

		public Scene()
		{
			Update();
		}

		public void Load( XmlElement scene_node )
		{
			name = Util.GetAttr( scene_node, "name" );

			XmlElement attrs = scene_node["attrs"];
			if( attrs != null )
			{
				// The field is set directly, so loading does not mark the project changed. When
				// the attribute is absent, the current value is passed in and kept.
				m_export_scale = Util.GetFloatAttr( attrs, "export_scale", m_export_scale );
			}

			objects.Clear();
			links.Clear();

			foreach( XmlElement obj_node in scene_node.SelectNodes( "object" ) )
			{
				// Each object is first created with a fresh default name and then filled from its
				// node.
				SceneObject obj = NewObject( PointF.Empty );
				obj.Load( obj_node );
			}
			foreach( XmlElement link_node in scene_node.SelectNodes( "link" ) )
			{
				SceneLink link = NewLink();
				link.Load( link_node );
			}

			Update();
		}

		public void Save( XmlElement scene_node )
		{
			scene_node.SetAttribute( "name", name );

			XmlElement attrs = scene_node.OwnerDocument.CreateElement( "attrs" );
			scene_node.AppendChild( attrs );
			attrs.SetAttribute( "export_scale", "" + m_export_scale );

			foreach( SceneObject obj in objects )
			{
				XmlElement obj_node = scene_node.OwnerDocument.CreateElement( "object" );
				scene_node.AppendChild( obj_node );
				obj.Save( obj_node );
			}
			foreach( SceneLink link in links )
			{
				XmlElement link_node = scene_node.OwnerDocument.CreateElement( "link" );
				scene_node.AppendChild( link_node );
				link.Save( link_node );
			}
		}

		public SceneObject NewObject( PointF center )
		{
			string new_name;
			int i = 0;
			// The smallest free number is used: with Object1 and Object3 present, the new name is
			// Object2.
			while( true )
			{
				i++;
				new_name = "Object" + i;
				if( GetObject(new_name) == null ) break;
			}

			var obj = new SceneObject( center );
			obj.owner = this;
			obj.name = new_name;
			Changed = true;
			objects.Add( obj );
			Update();
			return obj;
		}

		public SceneLink NewLink()
		{
			string new_name;
			int i = 0;
			while( true )
			{
				i++;
				new_name = "Link" + i;
				if( GetLink(new_name) == null ) break;
			}

			SceneLink link = new SceneLink();
			link.owner = this;
			link.name = new_name;
			Changed = true;
			links.Add( link );
			Update();
			return link;
		}

		public SceneObject GetObject( string name )
		{
			foreach( SceneObject obj in objects )
				if( name == obj.name )
					return obj;
			return null;
		}

		public SceneLink GetLink( string name )
		{
			foreach( SceneLink link in links )
				if( name == link.name )
					return link;
			return null;
		}

		/// <summary>
		/// Links to the removed object are cleared to the empty name. The bounding box is not
		/// recomputed here.
		/// </summary>
		public void RemoveObject( SceneObject obj )
		{
			System.Diagnostics.Debug.Assert( obj.owner == this );
			foreach( SceneLink link in links )
			{
				if( link.LinkObject1 == obj.name ) link.LinkObject1 = "";
				if( link.LinkObject2 == obj.name ) link.LinkObject2 = "";
			}
			objects.Remove( obj );
		}

		public void RenameObject( SceneObject obj, string new_name )
		{
			System.Diagnostics.Debug.Assert( obj.owner == this );
			System.Diagnostics.Debug.Assert( this.GetObject(new_name) == null );
			System.Diagnostics.Debug.Assert( new_name != null );
			string old_name = obj.name;
			obj.name = new_name;
			// Links whose object is unset hold the empty name, so renaming from the empty name
			// would wrongly attach all of them.
			if( old_name == "" ) return; // if the name was empty, we're done

			// otherwise, fix all links
			foreach( SceneLink link in links )
			{
				if( link.LinkObject1 == old_name ) link.LinkObject1 = new_name;
				if( link.LinkObject2 == old_name ) link.LinkObject2 = new_name;
			}
		}

		public SceneObject GetClosestObject( PointF pt, float max_dist )
		{
			// Starting above max_dist lets the first object within range win. On equal distances
			// the earlier object is kept, and the method returns null if nothing is within
			// max_dist.
			float closest_dist = max_dist + 1;
			SceneObject closest = null;
			foreach( SceneObject obj in objects )
			{
				float dist = MathUtil.Dist( pt, obj.Center );
				if( dist < closest_dist && dist <= max_dist )
				{
					closest_dist = dist;
					closest = obj;
				}
			}
			return closest;
		}

		public void MoveSelectedLinks( float dx, float dy )
		{
			bool any_moved = false;

			foreach( SceneLink link in links )
			{
				if( link.is_selected )
				{
					PointF pos = link.Position;
					pos.X += dx;
					pos.Y += dy;
					link.Position = pos;
					any_moved = true;
				}
			}

			// Link positions feed the scene's bounding box, so it is recomputed after a move.
			if( any_moved ) Update();
		}

		public int SelectLinks( RectangleF rect )
		{
			// Object selections are cleared as well, not just link selections. RectangleF.Contains
			// counts the left and top edges but not the right and bottom ones.
			ClearSelections();

			int count = 0;
			foreach( SceneLink link in links )
			{
				if( rect.Contains( link.Position ) )
				{
					link.is_selected = true;
					count++;
				}
			}

			return count;
		}

		/// <summary>
		/// In Select mode the selection is replaced by the closest link. In FindFromSelected only
		/// already selected links count and no selection changes. The result tells whether any link
		/// lay within max_dist.
		/// </summary>
		public bool PickClosestLink( PointF pos, float max_dist, PickMode select_mode )
		{
			if( select_mode == PickMode.Select )
				ClearSelections();

			float closest_dist = max_dist + 1;
			SceneLink closest = null;
			for( int i = 0; i < links.Count; i++ )
			{
				var link = (SceneLink)links[i];

				// are we looking only for selected links?
				if( select_mode == PickMode.FindFromSelected && !link.is_selected )
					continue;

				float dist = MathUtil.Dist( pos, link.Position );
				if( dist < closest_dist && dist <= max_dist )
				{
					closest_dist = dist;
					closest = link;
				}
			}

			if( closest == null )
				return false;

			if( select_mode == PickMode.Select )
				closest.is_selected = true;

			return true;
		}

		/// <summary>
		/// Updates each object, then joins their boxes and the link positions into the scene's box.
		/// </summary>
		public void Update()
		{
			bool first = true;
			foreach( SceneObject obj in objects )
			{
				obj.Update();
				// The first box starts the union so the stale previous box is never merged in. An
				// object box (0,0,10,10) and a link at (20,5) give (0,0,20,10).
				m_bbox = first ? obj.BoundingBox : RectangleF.Union( m_bbox, obj.BoundingBox );
				first = false;
			}
			foreach( SceneLink link in links )
			{
				RectangleF r = new RectangleF( link.Position, SizeF.Empty );
				m_bbox = first ? r : RectangleF.Union( m_bbox, r );
				first = false;
			}

			// A scene with no objects and no links gets RectangleF.Empty.
			if( first )
				m_bbox = RectangleF.Empty;
		}

		public void ClearSelections()
		{
			foreach( SceneObject obj in objects )
				obj.ClearSelections();

			foreach( SceneLink link in links )
				link.is_selected = false;
		}
	}
}
