using System;
using System.Drawing;
using System.Windows.Forms;

namespace PinballEditor
{
	/// <summary>
	/// A list view of available images, which also draws the files.
	/// </summary>
	public class PickImageControl : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// This is a relative path, so the folder is looked up under the process's current working
        /// directory.
        /// </summary>
        private const string IMG_DIR = "Images";
        
		private System.Windows.Forms.ListBox listBoxImages;
        private System.Windows.Forms.Splitter splitter;
        private System.Windows.Forms.Panel panelPreview;
        private string m_sel_value;
        /// <summary>
        /// The image currently shown in the preview; it is disposed and replaced on each selection
        /// change.
        /// </summary>
        private System.Drawing.Image m_show_img;
    
        public string SelectedValue
        {
            get { return m_sel_value; }
        }
    
		private System.ComponentModel.Container components = null;

		public PickImageControl ()
		{
			InitializeComponent ();
		}
        
        public PickImageControl (string def_val) : this ()
        {
            m_sel_value = def_val;
        
            int selind = 0;
            listBoxImages.Items.Add ("<none>");
            try {
                foreach (string file in System.IO.Directory.GetFiles (IMG_DIR, "*.png")) {
                    listBoxImages.Items.Add (file);
                    // The match ignores case and compares the full path returned by GetFiles,
                    // including the Images folder prefix.
                    if (String.Compare (file, def_val, true) == 0)
                        selind = listBoxImages.Items.Count - 1;
                }
            }
            catch (Exception) {
            }
            
            // Setting the index raises SelectedIndexChanged, which overwrites m_sel_value; a
            // def_val with no match therefore ends up as "".
            listBoxImages.SelectedIndex = selind;
        }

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

		private void InitializeComponent()
		{
			this.listBoxImages = new System.Windows.Forms.ListBox();
            this.splitter = new System.Windows.Forms.Splitter();
            this.panelPreview = new System.Windows.Forms.Panel();
			this.SuspendLayout();
            
			// 
			// listBoxImages
			// 
			this.listBoxImages.Dock = System.Windows.Forms.DockStyle.Left;
			this.listBoxImages.Location = new System.Drawing.Point(0, 0);
			this.listBoxImages.Name = "listBoxImages";
			this.listBoxImages.Size = new System.Drawing.Size(168, 134);
			this.listBoxImages.TabIndex = 0;
            this.listBoxImages.SelectedIndexChanged += new System.EventHandler (this.listBoxImages_SelectedIndexChanged);
            
            // splitter
            // 
            this.splitter.Location = new System.Drawing.Point (168, 0);
            this.splitter.Name = "splitter";
            this.splitter.Size = new System.Drawing.Size (3, 144);
            this.splitter.TabIndex = 1;
            this.splitter.TabStop = false;
            
            // 
            // panelPreview
            // 
            this.panelPreview.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panelPreview.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelPreview.Location = new System.Drawing.Point (171, 0);
            this.panelPreview.Name = "panelPreview";
            this.panelPreview.Size = new System.Drawing.Size (117, 144);
            this.panelPreview.TabIndex = 2;
            this.panelPreview.Paint += new System.Windows.Forms.PaintEventHandler (this.panelPreview_Paint);
			// 
			// PickImageControl
			// 
            this.Controls.Add (this.panelPreview);
            this.Controls.Add (this.splitter);
			this.Controls.Add(this.listBoxImages);
			this.Name = "PickImageControl";
			this.Size = new System.Drawing.Size(288, 144);
			this.ResumeLayout(false);

		}
        
        private void listBoxImages_SelectedIndexChanged (object sender, EventArgs e)
        {
            int ind = listBoxImages.SelectedIndex;
            m_sel_value = (ind == 0 ? "" : (string) listBoxImages.Items[ind]);
            
            if (m_show_img != null)
                m_show_img.Dispose ();
            m_show_img = null;
            if (ind > 0) {
                try {
                    // A file that fails to load leaves m_show_img null, so the panel paints the
                    // no-image box.
                    m_show_img = Image.FromFile (m_sel_value);
                }
                catch (Exception) {
                }
            }
            
            panelPreview.Invalidate ();
        }
        
        private void panelPreview_Paint (object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            
            // Leaves a 5-pixel margin on each side. With no image, rw and rh equal w, so the box
            // is square.
            int w = panelPreview.Width - 10;
            int rw = (m_show_img == null ? w : m_show_img.Width);
            int rh = (m_show_img == null ? w : m_show_img.Height);
            if (rw <= 0) rw = 1;
            if (rh <= 0) rh = 1;
            
            // Caps the width at the image width so images are never scaled up. For example, a
            // 117-pixel panel gives w = 107; a 200x100 image then draws at 107x53, and a 50x80
            // image at 50x80.
            if (w > rw)
                w = rw;
            float zy = (float) rh / rw;
            int h = (int) (w * zy);
            
            string strw = (m_show_img == null ? "<no image>" : "" + rw);
            string strh = (m_show_img == null ? "<no image>" : "" + rh);
            
            int x = 5, y = 5;
            g.DrawString ("Width: " + strw, Font, Brushes.Black, x, y); y += 15;
            g.DrawString ("Height: " + strh, Font, Brushes.Black, x, y); y += 15;
            // The frame sits one pixel outside the image rectangle, below the two 15-pixel text
            // lines.
            g.DrawRectangle (Pens.Black, x - 1, y - 1, w + 2, h + 2);
            
            if (m_show_img != null) {
                Rectangle dest_rect = new Rectangle (x, y, w, h);
                Rectangle src_rect = new Rectangle (0, 0, rw, rh);
                g.DrawImage (m_show_img, dest_rect, src_rect, GraphicsUnit.Pixel);
            } else {
                g.FillRectangle (Brushes.Black, x, y, w, h);
                g.DrawLine (Pens.Red, x, y, x + w - 1, y + h - 1);
                g.DrawLine (Pens.Red, x, y + h - 1, x + w - 1, y);
            }
        }
	}
}
