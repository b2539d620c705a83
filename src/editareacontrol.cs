using System;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace PinballEditor {

	/// <summary>
	/// The main edit area that displays the current scene.
	/// </summary>
	public class EditAreaControl : System.Windows.Forms.UserControl {
		private Scene m_scene; // current scene

		#region Properties

		/// <summary>
		/// The currently editing scene.
		/// </summary>
		[Browsable(false)]
		public Scene CurScene {
			get { return m_scene; }
			set { 
				m_scene = value; 
				UpdateSize(); 
				Invalidate();
			}
		}

		private System.ComponentModel.Container components = null;
		private EditAreaEditMode m_edit_mode = EditAreaEditMode.Objects;
		

		/// <summary>
		/// The current edit mode.
		/// </summary>
		[Category("Edit area")]
		[Description("The current edit mode.")]
		public EditAreaEditMode EditMode {
			get { return m_edit_mode; }
			set {
				if(m_edit_mode != value) {
					m_edit_mode = value;
					Invalidate();
				}
			}
		}

		private ArrayList m_selected = new ArrayList();
		/// <summary>
		/// Sets the selected objects.
		/// </summary>
		public ICollection SelectedObjects {
			set {
				// Only links get their is_selected flag set here; objects are tracked through
				// m_selected alone, while every flag in the scene is cleared first.
				m_scene.ClearSelections();
				m_selected.Clear();
				foreach(object obj in value) {
					m_selected.Add(obj);
					if(obj is SceneLink)
						((SceneLink)obj).is_selected = true;
				}
				Invalidate();
			}
		}

		private bool m_show_image_bounds = false;
		/// <summary>
		/// Indicates whether to draw the bounding box around the images.
		/// </summary>
		[Description("Show the image outlines.")]
		[Category("Edit area")]
		public bool ShowImageBounds {
			get { return m_show_image_bounds; }
			set {
				m_show_image_bounds = value;
				Invalidate();
			}
		}

		private bool m_use_alt_images = false;
		/// <summary>
		/// Indicates whether to use alternate images.
		/// </summary>
		[Category("Edit area")]
		[Description("Use alternate images for the objects, if they have them.")]
		public bool UseAltImages {
			get { return m_use_alt_images; }
			set {
				m_use_alt_images = value;
				Invalidate();
			}
		}

		private bool m_hide_edit_lines = false;
		/// <summary>
		/// Indicates whether the edit lines in the scene are drawn.
		/// </summary>
		[Category("Edit area")]
		[Description("Hides the edit lines, so that the map can be previewed.")]
		public bool HideEditLines {
			get { return m_hide_edit_lines; }
			set {
				m_hide_edit_lines = value;
				Invalidate();
			}
		}

		private bool m_hide_images = false;
		/// <summary>
		/// Indicates whether the images in the scene are drawn.
		/// </summary>
		[Category("Edit area")]
		[Description("Hides the images on the map, so that the edit lines can be better seen.")]
		public bool HideImages {
			get { return m_hide_images; }
			set { 
				m_hide_images = value;
				Invalidate();
			}
		}


		
		/// <summary>
		/// Event for objects selected from the edit area
		/// </summary>
		[Category("Action")]
		[Description("Event listener for when new objects are selected in the area.")]
		public event SceneObjectsSelectedEvent ObjectsSelectedEvent;

		/// <summary>
		/// Event for objects moved in the edit area
		/// </summary>
		[Category("Action")]
		[Description("Event listener for when new objects are moved in the area.")]
		public event SceneObjectsMovedEvent ObjectsMovedEvent;

		#endregion

		private DragMode m_drag_mode = DragMode.None;

		#region Init/Dispose
		/// <summary>
		/// Default constructor
		/// </summary>
		public EditAreaControl() {
			InitializeComponent();
			
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
		}

		/// <summary>
		/// Updates the size of the control based on the current bounding box.
		/// </summary>
		private void UpdateSize() {
			if(m_scene == null)
				return;

			m_scene.Update();
			RectangleF bounds = m_scene.BoundingBox;

			// Adds a 250-unit margin past the bottom-right of the scene so pieces can be dragged
			// beyond the current edge. Negative scene coordinates get no scroll room.
			AutoScrollMinSize = new Size((int)bounds.Right + 250, (int)bounds.Bottom + 250);
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.AutoScroll = true;
			this.Name = "EditAreaControl";
			this.Size = new System.Drawing.Size(192, 152);

			this.KeyDown +=new System.Windows.Forms.KeyEventHandler(EditAreaControl_KeyDown);
		}
		#endregion
		
		PointF[] m_temp_points = new PointF[3];

		#region Draw Scene
		/// <summary>
		/// Paint event handler.
		/// </summary>
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {

			if(this.DesignMode) {
				e.Graphics.FillRectangle(Brushes.Black, 0, 0, Width, Height);
				return;
			}

			Graphics g = e.Graphics;
			// The scene must be set before the first paint outside the designer, since m_scene is
			// used here with no null check.
			int num_objects = m_scene.objects.Count;

			// Move the gfx to take into account the view offset
			g.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
			RectangleF clip_rect = g.Clip.GetBounds(g);

			g.FillRectangle(Brushes.Black, clip_rect);

			// Normal-layer images are drawn before Top-layer ones, so Top images always appear
			// above them whatever their list order.
			DrawImages(g, clip_rect, SceneObjectDrawLayer.Normal);
			DrawImages(g, clip_rect, SceneObjectDrawLayer.Top);

			// Draw primatives
			for(int i = num_objects-1; i >= 0; i--) {
				SceneObject obj = (SceneObject)m_scene.objects[i];
				if(!clip_rect.IntersectsWith(obj.BoundingBox))
					continue;

				// Only draw if it's not in the selected list
				if(!m_selected.Contains(obj)) {
					DrawOutline(g, obj, false);
					// Passing true draws only the image bounds, and only when ShowImageBounds is
					// on; the image itself was already drawn in DrawImages.
					DrawImage(g, obj, true);
				}
			}

			foreach(object obj in m_selected) {
				SceneObject sobj = obj as SceneObject;
				if(sobj == null)
					continue;

				if(!clip_rect.IntersectsWith(sobj.BoundingBox))
					continue;

				DrawOutline(g, sobj, true);
				DrawImage(g, sobj, true);
			}

			// Unselected links are drawn first and selected ones after them so the highlighted
			// markers stay visible.
			foreach(SceneLink link in m_scene.links) {
				// skip the selected links, so that they can be drawn later
				if(m_selected.Contains(link))
					continue;

				DrawLink(g, link);
			}

			foreach(object obj in m_selected) {
				SceneLink link = obj as SceneLink;
				if(link == null)
					continue;

				DrawLink(g, link);
			}

			if(m_drag_mode == DragMode.DrawSelect) {
				Pen p = new Pen(Color.FromArgb(100, 0, 255, 0));
				int x0 = Math.Min(m_selarea_start_x, m_selarea_end_x);
				int y0 = Math.Min(m_selarea_start_y, m_selarea_end_y);
				int x1 = Math.Max(m_selarea_start_x, m_selarea_end_x);
				int y1 = Math.Max(m_selarea_start_y, m_selarea_end_y);

				// The +1 makes a zero-size drag still draw a visible one-pixel box.
				g.DrawRectangle(p, x0, y0, x1-x0+1, y1-y0+1);
				p.Dispose();
			}

		}

		/// <summary>
		/// Draws images that are in a particular drawing layer
		/// </summary>
		/// <param name="g">the graphics to draw to</param>
		/// <param name="clip_rect">The clipping rectangle in object space</param>
		/// <param name="layer">The layer to draw for</param>
		void DrawImages(Graphics g, RectangleF clip_rect, SceneObjectDrawLayer layer) {
			int num_objects = m_scene.objects.Count;

			// Draw images first, in reverse since the objects are painters sorted
			// (the closest are first)
			for(int i = num_objects - 1; i >= 0; i--) {
				SceneObject obj = (SceneObject)m_scene.objects[i];
				if(!clip_rect.IntersectsWith(obj.BoundingBox))
					continue;

				if(obj.ImageDrawLayer != layer)
					continue;

				DrawImage(g, obj, false);
			}
		}

		/// <summary>
		/// Draws the images for the scene objects
		/// </summary>
		/// <param name="g">The graphics</param>
		/// <param name="obj">The object</param>
		/// <param name="outline_mode">Whether to draw the bounding box around the image.
		/// Does not actually draw the image if this is true.</param>
		void DrawImage(Graphics g, SceneObject obj, bool outline_mode) {

			// Use the alternate image, if it exists and the toggle is true
			Image img = obj.image;
			if(m_use_alt_images && obj.altimage != null)
				img = obj.altimage;

			if(img == null)
				return;

			if(outline_mode && !m_show_image_bounds)
				return;

			if(outline_mode && m_hide_edit_lines)
				return;

			if(!outline_mode && m_hide_images)
				return;

			float w = img.Width * obj.ImageScale;
			float h = img.Height * obj.ImageScale;

			// side1 points up (negative Y), so side1_h minus side0_h reaches the top-left corner
			// from the center.
			PointF side0 = new PointF(w, 0);
			PointF side1 = new PointF(0, -h);

			PointF side0_h = MathUtil.Scale(side0, 0.5f);
			PointF side1_h = MathUtil.Scale(side1, 0.5f);
			PointF center = obj.Center;
			center.X += obj.ImagePosX;
			center.Y += obj.ImagePosY;

			// DrawImage with three points maps them to top-left, top-right and bottom-left,
			// placing the scaled image centered on obj.Center plus the image offset. For example,
			// a 20x10 image at scale 2 centered at (100,100) gives (80,90), (120,90) and (80,110).
			m_temp_points[0] = MathUtil.Add(center, MathUtil.Sub(side1_h, side0_h));
			m_temp_points[1] = MathUtil.Add(m_temp_points[0], side0);
			m_temp_points[2] = MathUtil.Sub(m_temp_points[0], side1);

			if(!outline_mode) {
				g.DrawImage(img, m_temp_points);
			} else {
				// Draw the rectangular bounding box
				PointF bottom_right = MathUtil.Add(m_temp_points[2], side0);

				Brush b = new SolidBrush(Color.FromArgb(100, 255, 255, 255));
				Pen p = new Pen(b);

				g.DrawLine(p, m_temp_points[0], m_temp_points[1]);
				g.DrawLine(p, m_temp_points[1], bottom_right);
				g.DrawLine(p, bottom_right, m_temp_points[2]);
				g.DrawLine(p, m_temp_points[2], m_temp_points[0]);
				p.Dispose();
				b.Dispose();
				
			}

		}


		/// <summary>
		/// Draws the control points/etc for a particular object outline.
		/// </summary>
		/// <param name="g">graphics context</param>
		/// <param name="obj">the object to draw</param>
		/// <param name="obj_selected">whether the object is selected</param>
		void DrawOutline(Graphics g, SceneObject obj, bool obj_selected) {
			int num_points = obj.points.Count;

			//Don't draw edit lines when hidden 
			if(m_hide_edit_lines)
				return;

			// Set edit colors
			Color edit_line_color = obj_selected ? Color.LightGray : Color.Gray;

			if(this.EditMode == EditAreaEditMode.Objects)
				if(obj_selected)
					edit_line_color = Color.Red;

			// Now interleave the other drawing stuff
			Brush edit_line_brush = null;

			switch(obj.Type) {
			case SceneObjectType.Wall:
			case SceneObjectType.MovableWall:
			default:
				edit_line_brush = new SolidBrush(edit_line_color);
				break;
			case SceneObjectType.Trigger:
			case SceneObjectType.Special:
				edit_line_brush = new HatchBrush(HatchStyle.Percent20, edit_line_color);
				break;
			case SceneObjectType.Prop:
				edit_line_brush = new HatchBrush(HatchStyle.Percent05, edit_line_color);
				break;
			}

			Pen edit_line_hilight_pen = new Pen(edit_line_brush, 2.5F);
			Pen edit_line_pen = new Pen(edit_line_brush, 1F);

			// The edge-normal ticks only appear for selected objects in Objects mode; a size of
			// zero turns them off.
			float outline_handle_size = ((EditMode==EditAreaEditMode.Objects)&&(obj_selected))?(10f):(0f);
			

			Color point_color = edit_line_color;
			Color selected_point_color = Color.Red;

			Brush point_brush = new SolidBrush(point_color);
			Brush selected_point_brush = new SolidBrush(selected_point_color);
			float point_size = 3f;

			if(EditMode == EditAreaEditMode.Points) {
				if(obj_selected)
					point_size = 10f;
			}

			float point_size_h = point_size / 2;

			// Used for drawing the control points
			Brush cross_point_brush = new SolidBrush(edit_line_color);

			Pen cross_point_pen = new Pen(cross_point_brush, 1F);

			float cross_point_size_x = (EditMode==EditAreaEditMode.Objects)?(10f):(3f);
			float cross_point_size_y = (EditMode==EditAreaEditMode.Objects)?(10f):(3f);


			// Draw points
			PointF outline_point = obj.Center;

			// Props draw no outline or point dots, only the center cross.
			if(obj.Type != SceneObjectType.Prop) {
			for(int i = 0; i < num_points; i++) {
				SceneObjectPoint p0 = (SceneObjectPoint)obj.points[i];
				// The modulo joins the last point back to the first so the outline forms a closed
				// loop.
				SceneObjectPoint p1 = (SceneObjectPoint)obj.points[(i+1)%num_points];
				
				g.DrawLine(edit_line_hilight_pen, p0.pos, p1.pos);

				// Draw the inside/outside marker thing
				if(outline_handle_size > 0f) {
					// half_edge is half of the edge vector; adding it to p0 gives the edge midpoint,
					// and its rotation by 90 degrees, (-y, x), gives the direction of the tick.
					PointF half_edge = MathUtil.Scale(MathUtil.Sub(p1.pos, p0.pos), 0.5f);
					PointF edge_mid = MathUtil.Add(p0.pos, half_edge);

					half_edge = MathUtil.Normalize(half_edge);
					PointF p = MathUtil.Scale(new PointF(-half_edge.Y, half_edge.X), outline_handle_size);

					PointF p2 = MathUtil.Add(edge_mid, p);

					g.DrawLine(edit_line_pen, edge_mid, p2);
				}
			}

			for(int i = 0; i < num_points; i++) {
				SceneObjectPoint p = (SceneObjectPoint)obj.points[i];
				Brush point_brush_flags = p.is_selected ? selected_point_brush : point_brush;
				g.FillEllipse(point_brush_flags, p.pos.X - point_size_h, p.pos.Y - point_size_h, point_size, point_size);
			}

			}

			// Draw the center handle
			g.DrawLine(cross_point_pen, 
				outline_point.X - cross_point_size_x, outline_point.Y,
				outline_point.X + cross_point_size_x, outline_point.Y);
			g.DrawLine(cross_point_pen,
				outline_point.X, outline_point.Y - cross_point_size_y,
				outline_point.X, outline_point.Y + cross_point_size_y);
			
		}


		/// <summary>
		/// Draws the link gfx
		/// </summary>
		void DrawLink(Graphics g, SceneLink link) {
			if(m_hide_edit_lines)
				return;

			// always draw the link, so turn off the alpha in links mode
			int alpha_value = (EditMode == EditAreaEditMode.Links) ? 255 : 100;

			// Set colors
			Color edit_line_color = link.is_selected ? Color.FromArgb(alpha_value, 255, 0, 0) :
				Color.FromArgb(alpha_value, 100, 100, 155);

			Pen edit_line_pen = new Pen(edit_line_color, 1F);

			float link_handle_size = 10f;
			float link_half_handle_size = link_handle_size / 2;


			// Draw points
			PointF point = link.Position;

			g.DrawEllipse(edit_line_pen, point.X - link_half_handle_size, point.Y - link_half_handle_size,
				link_handle_size, link_handle_size);
			g.DrawLine(edit_line_pen, 
				point.X - link_half_handle_size, point.Y,
				point.X + link_half_handle_size, point.Y);
			g.DrawLine(edit_line_pen, 
				point.X, point.Y - link_half_handle_size,
				point.X, point.Y + link_half_handle_size);
			edit_line_pen.Dispose();
		}
		#endregion

		/// <summary>
		/// Select area variables
		/// </summary>
		int m_mouse_last_x = 0;
		int m_mouse_last_y = 0;
		int m_mouse_buttons = 0;
		int m_selarea_start_x = 0;
		int m_selarea_start_y = 0;
		int m_selarea_end_x = 0;
		int m_selarea_end_y = 0;

		/// <summary>
		/// Mouse down event
		/// </summary>
		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e) {
			base.OnMouseDown (e);
			UpdateMousePos(e.X, e.Y);

			if( (e.Button != System.Windows.Forms.MouseButtons.Left) && 
				(e.Button != System.Windows.Forms.MouseButtons.Right)) {
				return;
			}

			int this_mouse_button = (e.Button == System.Windows.Forms.MouseButtons.Left) ? 1 : 2;
			// Bit 1 is the left button and bit 2 the right, so m_mouse_buttons tracks both while
			// they are held together.
			m_mouse_buttons |= this_mouse_button;

			// Converts the control-space mouse position to scene space; AutoScrollPosition is zero
			// or negative, so subtracting it adds the scroll offset. For example, a click at x=40
			// with AutoScrollPosition.X of -200 gives scene x 240.
			PointF mouse_pos = new PointF(m_mouse_last_x - AutoScrollPosition.X, m_mouse_last_y - AutoScrollPosition.Y);

			m_drag_mode = DragMode.None;

			// If the left button only is down, and nothing else is down (ie. this is the first mouse click)
			if(m_mouse_buttons == 1) {
				m_drag_mode = DragMode.PointSelect;

				m_selarea_start_x = (int)mouse_pos.X;
				m_selarea_start_y = (int)mouse_pos.Y;

				m_selarea_end_x = m_selarea_start_x;
				m_selarea_end_y = m_selarea_start_y;

				Invalidate();
			}
		}

		/// <summary>
		/// Mouse up event
		/// </summary>
		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e) {
			base.OnMouseUp (e);
			UpdateMousePos(e.X, e.Y);
			
			if( (e.Button != System.Windows.Forms.MouseButtons.Left) && 
				(e.Button != System.Windows.Forms.MouseButtons.Right)) {
				return;
			}

			int this_mouse_button = (e.Button == System.Windows.Forms.MouseButtons.Left) ? 1 : 2;
			m_mouse_buttons &= ~this_mouse_button;

			// A click with no drag selects under the point, a box drag selects inside the
			// rectangle, and a move recomputes the scroll area because the scene bounds may have
			// grown.
			switch(m_drag_mode) {
			case DragMode.PointSelect:
				SelectByPoint();
				break;
			case DragMode.DrawSelect:
				SelectByRectangle();
				break;
			case DragMode.MoveObjects:
			case DragMode.MoveLinks:
				UpdateSize();
				if(ObjectsMovedEvent != null) ObjectsMovedEvent(m_selected);
				break;
			case DragMode.MovePoints:
				UpdateSize();
				break;
			}

			m_drag_mode = DragMode.None;
			// The scene is updated after every release, including plain selections, so its cached
			// state matches the result of the gesture.
			m_scene.Update();
		}

		/// <summary>
		/// Mouse move event
		/// </summary>
		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e) {
			base.OnMouseMove (e);
			UpdateMousePos(e.X, e.Y);
		}


		/// <summary>
		/// Updates the mouse positions and the selection state
		/// </summary>
		/// <param name="new_x"></param>
		/// <param name="new_y"></param>
		private void UpdateMousePos(int new_x, int new_y) {
			// dx/dy are in screen pixels and are applied unchanged to scene coordinates, so
			// scrolling during a drag is not counted as movement; the deltas are computed before
			// the last position is overwritten.
			int dx = new_x - m_mouse_last_x;
			int dy = new_y - m_mouse_last_y;

			m_mouse_last_x = new_x;
			m_mouse_last_y = new_y;

			switch(m_drag_mode) {
			case DragMode.None:
				break;
			case DragMode.PointSelect:
				m_selarea_end_x = m_mouse_last_x - AutoScrollPosition.X;
				m_selarea_end_y = m_mouse_last_y - AutoScrollPosition.Y;

				//Test for initial movement
				if(Math.Abs(m_selarea_end_x - m_selarea_start_x) >1 || Math.Abs(m_selarea_end_y - m_selarea_start_y) > 1) {
					// Box selection is the default; the mode checks below may replace it with a
					// move mode when the press landed within 10 units of a selected handle.
					m_drag_mode = DragMode.DrawSelect;

					// Hit tests use the press position, not the current one, so a drag that begins
					// on a handle still grabs it even though the pointer has already moved.
					PointF pos = new PointF(m_selarea_start_x, m_selarea_start_y);
					//First, Test for object movement
					if(EditMode == EditAreaEditMode.Objects) {
						bool selected_object = false;
						foreach(SceneObject obj in m_selected)
							if(MathUtil.Dist(pos, obj.Center) < 10.0f)
								selected_object = true;

						if(selected_object)
							m_drag_mode = DragMode.MoveObjects;
					}

					//Second, test for point editing
					if(EditMode == EditAreaEditMode.Points) {
						bool selected_point = false;
						foreach(SceneObject obj in m_selected)
							if(obj.PickClosestPoint(pos, 10.0f, PickMode.FindFromSelected)) {
								selected_point = true;
								break;
							}

						// If no already-selected point was hit, a click-drag on an unselected
						// point first selects it through SelectByPoint and then moves it in the
						// same gesture.
						if(!selected_point) {
							foreach(SceneObject obj in m_selected)
								if(obj.PickClosestPoint(pos, 10.0f, PickMode.Find)) {
									// SelectByPoint reads m_selarea_end, which already holds the
									// current position, not the press position.
									SelectByPoint();
									selected_point = true;
									break;
								}
						}
						if(selected_point)
							m_drag_mode = DragMode.MovePoints;
					}

					//Third, test for link editing
					if(EditMode == EditAreaEditMode.Links) {
						bool selected_link = false;
						if(m_scene.PickClosestLink(pos, 10.0f, PickMode.FindFromSelected))
							selected_link = true;

						if(!selected_link) 
							if(m_scene.PickClosestLink(pos, 10.0f, PickMode.Find)) {
								SelectByPoint();
								selected_link = true;
							}
						if(selected_link)
							m_drag_mode = DragMode.MoveLinks;
					}
				}
				break;
			case DragMode.DrawSelect:
				m_selarea_end_x = m_mouse_last_x - AutoScrollPosition.X;
				m_selarea_end_y = m_mouse_last_y - AutoScrollPosition.Y;
				break;
			case DragMode.MoveObjects:
				foreach(SceneObject obj in m_selected)
					obj.Move(dx, dy);
				m_scene.Changed = true;
				break;
			case DragMode.MovePoints:
				foreach(SceneObject obj in m_selected)
					obj.MoveSelectedPoints(dx, dy);
				m_scene.Changed = true;
				break;
			case DragMode.MoveLinks:
				m_scene.MoveSelectedLinks(dx, dy);
				m_scene.Changed = true;
				break;
			}

			if(m_drag_mode != DragMode.None)
				Invalidate();
		}

		/// <summary>
		/// Selects objects by find the single closest point
		/// </summary>
		private void SelectByPoint() {
			PointF point = new PointF(m_selarea_end_x, m_selarea_end_y);

			if(EditMode == EditAreaEditMode.Objects) {
				m_selected.Clear();
				SceneObject obj = m_scene.GetClosestObject(point, 10.0f);
				if(obj != null)
					m_selected.Add(obj);

				if(ObjectsSelectedEvent != null) ObjectsSelectedEvent(m_selected);
			}

			if(EditMode == EditAreaEditMode.Points) {
				bool selected_point = false;

				// Only the first object that has a point within range gets a selection; every
				// later object has its selections cleared, so at most one point selection is left
				// across the selected objects.
				foreach(SceneObject obj in m_selected) {
					if(!selected_point)
						selected_point = obj.PickClosestPoint(point, 10.0f, PickMode.Select);
					else
						obj.ClearSelections();
				}
			}

			if(EditMode == EditAreaEditMode.Links) {
				m_scene.PickClosestLink(point, 10.0f, PickMode.Select);
				UpdateLinkSelections();
			}

			Invalidate();
		}

		/// <summary>
		/// Selects objects by finding all within the rectangular selection area
		/// </summary>
		private void SelectByRectangle() {
			int rx0 = Math.Min(m_selarea_start_x, m_selarea_end_x);
			int ry0 = Math.Min(m_selarea_start_y, m_selarea_end_y);
			int rx1 = Math.Max(m_selarea_start_x, m_selarea_end_x);
			int ry1 = Math.Max(m_selarea_start_y, m_selarea_end_y);
			// Width and height can be zero, and in that case RectangleF.Contains matches nothing.
			RectangleF rect = new RectangleF(rx0, ry0, rx1-rx0, ry1-ry0);

			if(EditMode == EditAreaEditMode.Objects) {
				m_selected.Clear();
				// Box selection in Objects mode tests only the object center, not the outline, so
				// an object selects only when its center lies inside the box.
				foreach(SceneObject obj in m_scene.objects)
					if(rect.Contains(obj.Center))
						m_selected.Add(obj);

				if(ObjectsSelectedEvent != null) ObjectsSelectedEvent(m_selected);
			}

			if(EditMode == EditAreaEditMode.Points) {
				// Points mode works only on the objects already selected; points of other objects
				// are never picked.
				foreach(SceneObject obj in m_selected)
					obj.SelectPoints(rect);
			}

			if(EditMode == EditAreaEditMode.Links) {
				m_scene.SelectLinks(rect);
				UpdateLinkSelections();
			}

			Invalidate();
		}

		/// <summary>
		/// Update the selections to match the seleted objects list
		/// </summary>
		private void UpdateLinkSelections() {
			// Rebuilds m_selected from the scene's link flags, so after a link selection it holds
			// only links and any selected objects are dropped.
			m_selected.Clear();

			foreach(SceneLink l in m_scene.links) 
				if(l.is_selected) 
					m_selected.Add(l);

			if(ObjectsSelectedEvent != null) ObjectsSelectedEvent(m_selected);
		}


		/// <summary>
		/// Handle key presses to delete a point/insert a point
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void EditAreaControl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			// Keys are ignored during a drag so the point list cannot change while it is being
			// moved.
			if(m_drag_mode != DragMode.None)
				return;

			if(e.KeyCode == System.Windows.Forms.Keys.Delete) {
				if(EditMode == EditAreaEditMode.Points) {
					foreach(SceneObject obj in m_selected)
						obj.RemoveSelectedPoints();
				}
			}

			if(e.KeyCode == System.Windows.Forms.Keys.Insert) {
				if(EditMode == EditAreaEditMode.Points) {
					// Uses the last known mouse position, which is kept up to date by mouse moves
					// even without dragging.
					PointF mouse_pos = new PointF(m_mouse_last_x - AutoScrollPosition.X, m_mouse_last_y - AutoScrollPosition.Y);

					foreach(SceneObject obj in m_selected)
						obj.ClearSelections();

					// Stops at the first object that accepts the new point, so one key press adds
					// at most one point.
					foreach(SceneObject obj in m_selected)
						if(obj.InsertNewPoint(mouse_pos))
							break;
				}
			}

			Invalidate();
		}

		/// <summary>
		/// Internal drag state.
		/// </summary>
		private enum DragMode {
			/// <summary>
			/// No dragging.
			/// </summary>
			None,

			/// <summary>
			/// The mouse was pressed but has not moved yet
			/// </summary>
			PointSelect,

			/// <summary>
			/// Rectangle selection mode
			/// </summary>
			DrawSelect,

			/// <summary>
			/// Objects: the user wants to move objects
			/// </summary>
			MoveObjects,

			/// <summary>
			/// Points: user wants to move points
			/// </summary>
			MovePoints,

			/// <summary>
			/// Links: user wants to move links
			/// </summary>
			MoveLinks,
		}
	}

}
