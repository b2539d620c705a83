/*
 * Holds one editable polygon outline in a scene, together with its game settings and optional
 * images, and keeps a bounding box over all of them. Most property setters mark the owning scene
 * changed through Changed, so owner must be set before they run. The geometry methods move,
 * select, insert, remove, reverse or transform entries of points, and most of them then call
 * Update to rebuild the box from the points and image rectangles. Load reads an XML element in the
 * layout that Save writes. Props refuse point picking, selection, insertion and removal.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.Xml;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace PinballEditor
{
	public partial class SceneObject
	{
		/// <summary>
		/// Changed reads and writes this scene's flag, so owner must be non-null before any setter
		/// that sets Changed runs.
		/// </summary>
		public Scene owner;

		private string m_name = "";
		[Browsable(false)]
		public string name
		{
			get { return m_name; }
			set 
			{ 
				// The assert runs only in debug builds; release builds accept null or empty names.
				Debug.Assert(value != null && value != "");
				m_name = value; 
			}
		}

		[Browsable(false)]
		public bool Changed
		{
			get { return owner.Changed; }
			set { owner.Changed = value; }
		}

		[Description("The object type. Wall is a solid collision area, MovableWall is a solid area that acts physically, Trigger is an area that triggers events but which does not collide into anything, Special is a game specific area. A Prop is a simply some visible image/area.")]
		public SceneObjectType Type
		{
			get { return m_type; }
			set 
			{ 
				m_type = value; 
				Changed = true;
				// Selections are cleared on every type change, so no point stays selected after a
				// switch to Prop, whose points can no longer be picked.
				ClearSelections();
			}
		}
		private SceneObjectType m_type = SceneObjectType.Wall;

		private int m_col_group = 0;
		[Description("The collision group for the object.")]
		[Editor(typeof(CollisionGroupEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(CollisionGroupConverter))]		
		public int ColGroup
		{
			get { return m_col_group; }
			set 
			{ 
				m_col_group = value; 
				Changed = true;
			}
		}

		private bool m_no_other_force = false;
		[Description("Hits with objects from others scenes, but takes no feedback (hits) from them. Useful on the paddles.")]
		public bool NoForceFromOtherScenes
		{
			get { return m_no_other_force; }
			set 
			{ 
				m_no_other_force = value; 
				Changed = true;
			}
		}

		private string m_game_id = "";
		[Description("The id string that identifies the object in the game. May be blank.")]
		public string GameId
		{
			get { return m_game_id; }
			set 
			{ 
				m_game_id = value; 
				Changed = true;
			}
		}

		private float m_weight = 1.0f;
		[Description("The weight for movable physical walls.")]
		public float Weight
		{
			get { return m_weight; }
			set 
			{ 
				m_weight = value; 
				Changed = true;
			}
		}

		private PointF m_center;
		[Description("The objects center position.")]
		public PointF Center
		{
			get { return m_center; }
			set 
			{ 
				m_center = value; 
				Changed = true;
			}
		}

		private string m_link_object;
		[Description("(FOR PROPS AND TRIGGERS ONLY). The movable wall this prop/trigger is linked to (attached to the objects).")]
		[TypeConverter(typeof(SceneMovableWallLister))]
		public string LinkObject
		{
			get { return m_link_object; }
			set 
			{ 
				m_link_object = value; 
				Changed = true;
			}
		}

		private string m_img_name;
		[Editor(typeof(SceneObjectImageEditor), typeof(UITypeEditor))]
		[Description("The objects image name.")]
		public string ImageName
		{
			get { return m_img_name; }
			set 
			{ 
				m_img_name = value;
				// Any current image is dropped first, and an empty name leaves it null. If loading
				// throws, the exception is discarded, image stays null and the name is still
				// stored. Update runs only after a successful load.
				try
				{
					this.image = null;
					if (m_img_name != "")
					{
						this.image = Image.FromFile(m_img_name);
						Update();			
					}
				}
				catch(Exception)
				{
				}
				Changed = true;
			}
		}

		private string m_img_altname;
		[Editor(typeof(SceneObjectImageEditor), typeof(UITypeEditor))]
		[Description("The objects alternate image name.")]
		public string ImageNameAlt
		{
			get { return m_img_altname; }
			set 
			{ 
				m_img_altname = value; 
				// Uses the same handling as ImageName; Update also adds this image's rectangle to
				// the bounding box.
				try
				{
					this.altimage = null;
					if (m_img_altname != "")
					{
						this.altimage = Image.FromFile(m_img_altname);
						Update();			
					}
				}
				catch(Exception)
				{
				}
				Changed = true;
			}
		}
		/// <summary>
		/// These are null when no file name is set or loading failed; the copy constructor shares
		/// them by reference.
		/// </summary>
		public Image image;
		public Image altimage;

		private SceneObjectDrawLayer m_img_layer = SceneObjectDrawLayer.Normal;
		[Description("The objects draw layer.")]
		public SceneObjectDrawLayer ImageDrawLayer
		{
			get { return m_img_layer; }
			set 
			{ 
				m_img_layer = value; 
				Changed = true;
			}
		}

		private SceneObjectDrawMode m_img_mode = SceneObjectDrawMode.Normal;
		[Description("The drawing mode for the object. (note, this is not emulated by the editor)")]
		public SceneObjectDrawMode ImageDrawMode
		{
			get { return m_img_mode; }
			set 
			{ 
				m_img_mode = value; 
				Changed = true;
			}
		}

		private float m_img_scale = 1.0f;
		[Description("The scale factor for the objects image.")]
		public float ImageScale
		{
			get { return m_img_scale; }
			set 
			{ 
				// Values at or below 0.001 are ignored and the old scale is kept, so the image
				// sizes in Update stay positive.
				if (value <= 0.001f)
					return;

				m_img_scale = value; 
				Changed = true;
				Update();
			}
		}

		public float m_img_pos_x = 0;
		[Description("The image center position (x-coord) from the objects center.")]
		public float ImagePosX
		{
			get { return m_img_pos_x; }
			set 
			{ 
				m_img_pos_x = value; 
				Changed = true;
			}
		}

		public float m_img_pos_y = 0;
		[Description("The image center position (y-coord) from the objects center.")]
		public float ImagePosY
		{
			get { return m_img_pos_y; }
			set 
			{ 
				m_img_pos_y = value; 
				Changed = true;
			}
		}

		/// <summary>
		/// Holds the outline vertices in order; TransformAroundCenter reverses them after a mirror
		/// to keep the winding direction.
		/// </summary>
		public ArrayList points = new ArrayList();

		[Browsable(false)]
		public int SelectedCount
		{
			get
			{
				int num = 0;
				foreach (SceneObjectPoint p in points)
					if (p.is_selected)
						num++;	
				return num;
			}
		}

		private RectangleF m_bbox;
		[Browsable(false)]
		public RectangleF BoundingBox
		{
			get { return m_bbox; }
		}		

		public SceneObject(PointF center)
		{
			// Starts as a 50 by 50 square around center: center (100,100) gives (75,125),
			// (125,125), (125,75), (75,75) in that order.
			PointF half_size = new PointF(25, 25);
			m_center = center;
			points.Add(new SceneObjectPoint(m_center.X - half_size.X, m_center.Y + half_size.Y));
			points.Add(new SceneObjectPoint(m_center.X + half_size.X, m_center.Y + half_size.Y));
			points.Add(new SceneObjectPoint(m_center.X + half_size.X, m_center.Y - half_size.Y));
			points.Add(new SceneObjectPoint(m_center.X - half_size.X, m_center.Y - half_size.Y));			
			Update();
		}

		/// <summary>
		/// Copies every field directly, without marking the scene changed. Images are shared by
		/// reference, and each point is rebuilt from its position alone, so is_selected is not
		/// copied.
		/// </summary>
		public SceneObject(SceneObject src)
		{
			this.owner = src.owner;
			this.name = src.name;
			m_type = src.m_type;
			m_col_group = src.m_col_group;
			m_no_other_force = src.m_no_other_force;
			m_game_id = src.m_game_id;
			m_weight = src.m_weight;
			m_center = src.m_center;
			m_link_object = src.m_link_object;

			m_img_name = src.m_img_name;
			m_img_altname = src.m_img_altname;
			m_img_layer = src.m_img_layer;
			m_img_mode = src.m_img_mode;
			m_img_scale = src.m_img_scale;
			m_img_pos_x = src.m_img_pos_x;
			m_img_pos_y = src.m_img_pos_y;
			this.image = src.image;
			this.altimage = src.altimage;
			m_bbox = src.m_bbox;
			
			foreach (SceneObjectPoint p in src.points)
				this.points.Add(new SceneObjectPoint(p.pos));
		}

		public void Load(XmlElement obj_node)
		{
			name = Util.GetAttr(obj_node, "name");
			m_game_id = Util.GetAttr(obj_node, "game_id");
			m_weight = Util.GetFloatAttr(obj_node, "weight");
			m_type = (SceneObjectType)Enum.Parse(typeof(SceneObjectType), obj_node.GetAttribute("type"), true);
			m_col_group = Util.GetIntAttr(obj_node, "col_group");
			m_no_other_force = (Util.GetIntAttr(obj_node, "no_other_force") != 0);

			XmlElement link_node = obj_node["link"];
			if (link_node != null)
				m_link_object = Util.GetAttr(link_node, "to");

			XmlElement img_node = obj_node["image"];
			if (img_node != null)
			{
				// These go through the setters, so they load the image files, set Changed (which
				// needs owner) and call Update with the previous center. A scale at or below 0.001
				// keeps the current one.
				this.ImageName = Util.GetAttr(img_node, "filename");
				this.ImageNameAlt = Util.GetAttr(img_node, "altname");
				this.ImageDrawLayer = (SceneObjectDrawLayer)Util.GetEnumAttr(img_node, "layer", typeof(SceneObjectDrawLayer), SceneObjectDrawLayer.Normal);
				this.ImageDrawMode = (SceneObjectDrawMode)Util.GetEnumAttr(img_node, "mode", typeof(SceneObjectDrawMode), SceneObjectDrawMode.Normal);
				this.ImageScale = Util.GetFloatAttr(img_node, "scale");
				this.ImagePosX = Util.GetFloatAttr(img_node, "pos_x");
				this.ImagePosY = Util.GetFloatAttr(img_node, "pos_y");
			}

			m_center = Util.ParsePointF(obj_node["center"]);
			points.Clear();
			XmlElement pointsNode = obj_node["points"];
			// A missing points element leaves pointsNode null and the loop throws, so that element
			// is required.
			foreach (XmlElement pointNode in pointsNode.SelectNodes("point"))
			{			
				SceneObjectPoint p = new SceneObjectPoint();
				p.pos = Util.ParsePointF(pointNode);
				points.Add(p);
			}
			
			// Runs after the center and points are read, so the box reflects the loaded geometry
			// and not the state the image setters saw.
			Update();
		}

		public void Save(XmlElement obj_node)
		{
			obj_node.SetAttribute("name", name);
			obj_node.SetAttribute("game_id", m_game_id);
			obj_node.SetAttribute("weight", m_weight.ToString());
			obj_node.SetAttribute("type", m_type.ToString());
			obj_node.SetAttribute("col_group", "" + m_col_group);
			obj_node.SetAttribute("no_other_force", m_no_other_force?"1":"0");

			// The link and image children are always written, even when unset; Load reads them
			// only when present.
			XmlElement link_node = obj_node.OwnerDocument.CreateElement("link");
			link_node.SetAttribute("to", m_link_object);
			obj_node.AppendChild(link_node);
			
			XmlElement img_node = obj_node.OwnerDocument.CreateElement("image");
			img_node.SetAttribute("filename", m_img_name);
			img_node.SetAttribute("altname", m_img_altname);
			img_node.SetAttribute("layer", "" + m_img_layer);
			img_node.SetAttribute("mode", "" + m_img_mode);
			img_node.SetAttribute("scale", "" + m_img_scale);
			img_node.SetAttribute("pos_x", "" + m_img_pos_x);
			img_node.SetAttribute("pos_y", "" + m_img_pos_y);
			obj_node.AppendChild(img_node);

			XmlElement centerNode = obj_node.OwnerDocument.CreateElement("center");
			centerNode.SetAttribute("x", "" + m_center.X);
			centerNode.SetAttribute("y", "" + m_center.Y);
			obj_node.AppendChild(centerNode);
			
			XmlElement pointsNode = obj_node.OwnerDocument.CreateElement("points");
			obj_node.AppendChild(pointsNode);

			foreach (SceneObjectPoint p in points)
			{
				XmlElement pointNode = obj_node.OwnerDocument.CreateElement("point");
				pointNode.SetAttribute("x", "" + p.pos.X);
				pointNode.SetAttribute("y", "" + p.pos.Y);
				pointsNode.AppendChild(pointNode);
			}
		}

		public void Move(float dx, float dy)
		{
			// Shifts the center and every point by the same delta, so images, which are placed
			// relative to the center, move with the outline.
			m_center.X += dx;
			m_center.Y += dy;

			for (int i=0; i<points.Count; i++)
			{
				SceneObjectPoint p = (SceneObjectPoint)points[i];
				p.pos.X += dx;
				p.pos.Y += dy;
			}
			
			Update();
		}

		public void MoveSelectedPoints(float dx, float dy)
		{
			bool updated = false;

			for (int i=0; i<points.Count; i++)
			{
				SceneObjectPoint p = (SceneObjectPoint)points[i];
				if (p.is_selected)
				{
					p.pos.X += dx;
					p.pos.Y += dy;
					updated = true;
				}
			}

			if (updated)
				Update();
		}

		public void RemoveSelectedPoints()
		{
			if (m_type == SceneObjectType.Prop)
				return;
			 
			int i=0;
			// Removal stops once three points remain, so four points that are all selected lose
			// only index 0. i advances only past unselected points, because RemoveAt shifts the
			// next point into slot i.
			while (i<points.Count && points.Count > 3)
			{
				SceneObjectPoint p = (SceneObjectPoint)points[i];
				if (p.is_selected)
					points.RemoveAt(i);
				else
					i++;
			}
			
			ClearSelections();
			Changed = true;
			Update();
		}

		/// <summary>
		/// Clears previous selections first, even for a Prop, and returns how many points lie in
		/// rect. RectangleF.Contains counts the left and top edges but not the right and bottom
		/// ones.
		/// </summary>
		public int SelectPoints(RectangleF rect)
		{
			ClearSelections();
			if (m_type == SceneObjectType.Prop)
				return 0;

			int num = 0;
			for (int i=0; i<points.Count; i++)
			{
				SceneObjectPoint p = (SceneObjectPoint)points[i];
				if (rect.Contains(p.pos))
				{
					p.is_selected = true;
					num++;
				}
			}

			return num;
		}
		
		/// <summary>
		/// With Select, clears the selections and then selects the nearest point within max_dist.
		/// With FindFromSelected, it searches only the selected points and changes nothing. Any
		/// other mode only reports whether a point is in range.
		/// </summary>
		public bool PickClosestPoint(PointF pos, float max_dist, PickMode select_mode)
		{
			if (select_mode == PickMode.Select)
				ClearSelections();

			if (m_type == SceneObjectType.Prop)
				return false;
		
			// Starts above max_dist, so the first point in range is taken. The strict < keeps the
			// earlier index on ties: two points both 3 away, with max_dist 5, give the lower
			// index.
			float distance = max_dist+1;
			int pickedpoint = -1;

			for (int i=0; i<points.Count; i++)
			{
				SceneObjectPoint p = (SceneObjectPoint)points[i];
				if ((select_mode == PickMode.FindFromSelected) && !p.is_selected)
					continue;
					
				float d = MathUtil.Dist(pos, p.pos);

				if (d < distance && d <= max_dist)
				{
					distance = d;
					pickedpoint = i;
				}
			}

			if (pickedpoint < 0)
				return false;

			if (select_mode == PickMode.Select)
			{
				SceneObjectPoint p = (SceneObjectPoint)points[pickedpoint];
				p.is_selected = true;
			}

			return true;				
		}

		public void ClearSelections()
		{
			for (int i=0; i<points.Count; i++)
			{
				SceneObjectPoint p = (SceneObjectPoint)points[i];
				p.is_selected = false;
			}
		}

		public bool InsertNewPoint(PointF pos)
		{
			if (m_type == SceneObjectType.Prop)
				return false;

			int num = points.Count;
			int pickedpoint = -1;
			PointF pickedpos = PointF.Empty;
			float distance = 99999;

			for (int i=0; i<points.Count; i++)
			{
				SceneObjectPoint a = (SceneObjectPoint)points[i];
				// Edge i runs from point i to point (i+1) % num, so the last edge closes the loop
				// back to point 0.
				SceneObjectPoint b = (SceneObjectPoint)points[(i+1) % num];

				PointF edge = MathUtil.Sub(b.pos, a.pos);
				PointF to_pos = MathUtil.Sub(pos, a.pos);

				float dot = MathUtil.Dot(edge, to_pos);
				float edge_len = MathUtil.Length(edge);
				// param is where pos projects onto the edge, as a fraction of its length. With
				// a=(0,0), b=(10,0) and pos=(4,3): dot 40, length squared 100, param 0.4,
				// projection (4,0), d 3. A zero-length edge gives NaN, which fails every
				// comparison below and is never picked.
				float param = dot / (edge_len * edge_len);

				if (param < 0 || param > 1)
					continue;

				PointF projPoint = MathUtil.Add(a.pos, MathUtil.Scale(edge, param));
				float d = MathUtil.Dist(projPoint, pos);
				
				if (d < distance && d <= 10)
				{
					// Inserting at i+1 places the new point between a and b; for the closing edge
					// that index is num, so the point is appended after the last one.
					pickedpoint = i+1;
					pickedpos = projPoint;
					distance = d;
				}
			}

			if (pickedpoint < 0)
				return false;

			SceneObjectPoint new_point = new SceneObjectPoint(pickedpos);
			// The new point is added to any existing selection. No Update is needed, because the
			// point lies on an existing edge and so inside the current box.
			new_point.is_selected = true;
			points.Insert(pickedpoint, new_point);
			Changed = true;
			return true;
		}

		public void ReversePoints()
		{
			int num = points.Count;
			// Swaps from both ends toward the middle: four points swap 0 with 3 and 1 with 2, and
			// an odd middle point stays in place.
			for (int i = 0, j = num - 1; i < j; i++, j--)
			{
				object temp = points[i];
				points[i] = points[j];
				points[j] = temp;
			}
			Changed = true;
		}

		/// <summary>
		/// Applies the matrix's rotation, scale and shear to each point relative to the center;
		/// TransformVectors ignores the matrix's translation, so the center stays put. A negative
		/// 2x2 determinant marks a mirror: scaling by (-1, 1) gives -1.
		/// </summary>
		public void TransformAroundCenter(Matrix mtx)
		{
			//reverse order if flipped
			float mirror_det = (mtx.Elements[0] * mtx.Elements[3]) - (mtx.Elements[1] * mtx.Elements[2]);
			PointF[] pt = new PointF[1];
			
			for (int i=0; i<points.Count; i++)
			{
				SceneObjectPoint p = (SceneObjectPoint)points[i];
				pt[0] = MathUtil.Sub(p.pos, m_center);
				mtx.TransformVectors(pt);
				p.pos = MathUtil.Add(m_center, pt[0]);
			}			

			if (mirror_det < 0)
				ReversePoints();

			Changed = true;
			Update();
		}

		/// <summary>
		/// Recomputes the bounding box from the points and the rectangles the loaded images are
		/// drawn in, placed as EditAreaControl.DrawImage places them.
		/// </summary>
		public void Update()
		{
			// first records that m_bbox holds nothing yet from this call; each point adds a
			// zero-size rectangle, so the union spans the points' extent.
			bool first = true;
			foreach (SceneObjectPoint p in points)
			{
				RectangleF r = new RectangleF(p.pos, SizeF.Empty);
				m_bbox = first ? r : RectangleF.Union(m_bbox, r);
				first = false;
			}

			foreach (Image img in new Image[] { image, altimage })
			{
				if (img == null)
					continue;
				// The image rectangle is scaled and centered at the center plus the image offset:
				// a 40x20 image at scale 2, with center (100,100) and offsets (10,0), covers x 70
				// to 150 and y 80 to 120.
				float w = img.Width * m_img_scale;
				float h = img.Height * m_img_scale;
				RectangleF r = new RectangleF(m_center.X + m_img_pos_x - w / 2, m_center.Y + m_img_pos_y - h / 2, w, h);
				m_bbox = first ? r : RectangleF.Union(m_bbox, r);
				first = false;
			}

			// With no points and no images, the box is empty.
			if (first)
				m_bbox = RectangleF.Empty;
		}

		public override string ToString()
		{
			return name;
		}
	}
}
