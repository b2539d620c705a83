using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace PinballEditor
{
	/// <summary>
	/// A ListView with reorderable rows by drag and drop.
	/// </summary>
	public class ReorderableListView : System.Windows.Forms.ListView
	{
		/// <summary>
		/// This object is the drag payload. Only its owner control matters when payloads are
		/// compared.
		/// </summary>
		private ReorderClass m_reorder_helper; // helper object for reordering
	
		#region properties
		/// <summary>
		/// Whether rows in the list view can be reordered by drag and dropping.
		/// </summary>
		[Category("Behavior"),Description("Allows reordering the list view rows by drag and dropping.")]
		public bool AllowRowReorder {
			get { return m_allow_row_reorder; }
			set { m_allow_row_reorder = value; }
		}
		#endregion

		#region events
		/// <summary>
		/// The event raised when row(s) are moved by dragging.
		/// </summary>
		[Category("Action"),Description("Event for when row(s) have been dragged.")]
		public event RowDragEvent RowsDragged;
		#endregion

		#region other vars
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private bool m_allow_row_reorder = false; // are the rows reorderable
		#endregion

		//------------------------------------------------------
		/// <summary>
		/// Default constructor.
		/// </summary>
		//------------------------------------------------------
		public ReorderableListView()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			m_reorder_helper = new ReorderClass(this); // create reorder helper object
			// Without AllowDrop the control raises no DragEnter, DragOver or DragDrop events, and
			// rows could not be dropped.
			AllowDrop = true; // we need our drag/drop stuff :-)
		}

		//------------------------------------------------------
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		//------------------------------------------------------
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		//------------------------------------------------------
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		//------------------------------------------------------
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		//------------------------------------------------------
		/// <summary>
		/// Event raised when dragging one or more rows begins.
		/// </summary>
		//------------------------------------------------------
		protected override void OnItemDrag(ItemDragEventArgs e)
		{
			base.OnItemDrag(e);

			// begin dragging if rows are reorderable
			if(AllowRowReorder)
				DoDragDrop(m_reorder_helper, DragDropEffects.Move);
		}

		//------------------------------------------------------
		/// <summary>
		/// Event raised when dragged data enters the drop area.
		/// </summary>
		//------------------------------------------------------
		protected override void OnDragEnter(DragEventArgs e)
		{
			base.OnDragEnter(e);

			// deny drop if rows are not reorderable
			if(!AllowRowReorder)
			{
				e.Effect = DragDropEffects.None;
				return;
			}

			// deny drop if the drag data isn't ReorderClass
			if(!e.Data.GetDataPresent(typeof(ReorderClass)))
			{
				e.Effect = DragDropEffects.None;
				return;
			}

			// allow drop only if the source is from the same listview
			ReorderClass o = (ReorderClass)e.Data.GetData(typeof(ReorderClass));
			// The overloaded == compares owners, so rows dragged from another ReorderableListView
			// are refused.
			if(o == m_reorder_helper)
				e.Effect = DragDropEffects.Move;
			else
				e.Effect = DragDropEffects.None;
		}

		//------------------------------------------------------
		/// <summary>
		/// Event raised when the dragged data is hovering over
		/// the drop area.
		/// </summary>
		//------------------------------------------------------
		protected override void OnDragOver(DragEventArgs e)
		{
			// deny drop if rows are not reorderable
			if(!AllowRowReorder)
			{
				e.Effect = DragDropEffects.None;
				return;
			}

			// deny drop if the data isn't ReorderClass
			if(!e.Data.GetDataPresent(typeof(ReorderClass)))
			{
				e.Effect = DragDropEffects.None;
				return;
			}

			// calculate the item being hovered over
			Point pt = PointToClient(new Point(e.X, e.Y));
			ListViewItem item_hover = GetItemAt(pt.X,pt.Y);

			// deny drop if no item is associated with the coord
			if(item_hover == null)
			{
				e.Effect = DragDropEffects.None;
				return;
			}

			// don't allow a drop at the selected/dragged item
			foreach(ListViewItem item_sel in SelectedItems)
			{
				// Dropping onto any selected row would be a no-op, so it is refused.
				if(item_sel.Index == item_hover.Index)
				{
					e.Effect = DragDropEffects.None;
					// Scrolling the hovered row into view lets a drag reach rows outside the
					// visible area.
					item_hover.EnsureVisible();
					return;
				}
			}

			// DragOver subscribers run only when the checks above pass, and the Effect they set is
			// overwritten below.
			base.OnDragOver(e);

			// allow drop only if the source is from the same listview
			ReorderClass o = (ReorderClass)e.Data.GetData(typeof(ReorderClass));
			if(o == m_reorder_helper)
			{
				e.Effect = DragDropEffects.Move;
				item_hover.EnsureVisible();
			}
			else
				e.Effect = DragDropEffects.None;
		}

		//------------------------------------------------------
		/// <summary>
		/// Event raised when the dragged data is dropped.
		/// </summary>
		//------------------------------------------------------
		protected override void OnDragDrop(DragEventArgs e)
		{
			base.OnDragDrop(e);

			// exit if rows aren't reorderable
			if(!AllowRowReorder)
				return;

			// shouldn't happen, but be sure anyway
			if(SelectedItems.Count == 0)
				return;

			// calculate the item over which the drop occurs
			Point pt = PointToClient(new Point(e.X, e.Y));
			// A drop on empty space below the rows does nothing.
			ListViewItem item_hover = GetItemAt(pt.X,pt.Y);

			// exit if item is null
			if(item_hover == null)
				return;

			// calculate the item index where the reorder occurs
			int index = item_hover.Index;
			// When moving down, the rows go after the hovered row, which compensates for the
			// originals being removed later. With rows 0..4, dragging row 1 onto row 3 inserts at
			// 4. After row 1 is removed, the row ends up at index 3.
			if(index > SelectedItems[0].Index)
				index++;

			// get the rows to reorder
			ArrayList rows = new ArrayList(SelectedItems.Count);
			ArrayList sel_rows = new ArrayList(SelectedItems);
			foreach(ListViewItem item in SelectedItems)
				rows.Add(item.Clone());

			// insert rows in new locations
			for(int i=rows.Count-1;i>=0;i--)
			{
				ListViewItem item = (ListViewItem)rows[i];
				Items.Insert(index, item);
			}

			// remove the original rows
			foreach(ListViewItem item in sel_rows)
				Items.Remove(item);
			// put each original back in place of its copy, so the rows the user pressed stay in the list
			for(int i=0;i<rows.Count;i++)
				Items[((ListViewItem)rows[i]).Index] = (ListViewItem)sel_rows[i];

			// notify clients
			if(RowsDragged != null)
				RowsDragged(this, EventArgs.Empty);
		}

		//===============================================================
		/// <summary>
		/// A helper class to identify when the drag operation for reordering
		/// rows originated from the same listview.
		/// </summary>
		//---------------------------------------------------------
		private class ReorderClass
		{
			private Control m_owner;

			/// <summary>
			/// Both operands must be non-null. A null operand throws when m_owner is read.
			/// </summary>
			public static bool operator==(ReorderClass cls1, ReorderClass cls2)
				{ return (cls1.m_owner == cls2.m_owner); }
			public static bool operator!=(ReorderClass cls1, ReorderClass cls2)
				{ return !(cls1 == cls2); }

			public ReorderClass(Control owner)
				{ m_owner = owner; }

			public override bool Equals(object obj)
			{
				if(obj == null || !(obj is ReorderClass))
					return false;
				return (this == (ReorderClass)obj);
			}

			/// <summary>
			/// Hashes the owner so that it agrees with the owner-based equality.
			/// </summary>
			public override int GetHashCode()
				{ return m_owner.GetHashCode(); }
		}
	}
}
