/*
 * Lets the user edit one pinball Scene through a left-hand panel with Objects and Links list
 * views, a property grid, and a central EditAreaControl that draws the scene. Each list item's Tag
 * holds the SceneObject or SceneLink it shows. Handlers use these Tags to reach the model, so
 * selection, renaming, deletion, cloning and transforms all go through the list views. Selection
 * passes both ways: selecting list items pushes the same objects to the property grid and the edit
 * area, and the edit area's ObjectsSelectedEvent selects the matching list items again. Edits set
 * the scene's or item's Changed flag and invalidate the edit area so it redraws.
 */
namespace PinballEditor
{
    #region Using directives

    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Diagnostics;
    using System.Windows.Forms;

    #endregion

    /// <summary>
    /// User control for editing the objects and links of a scene.
    /// </summary>
    public class SceneEditor
    : System.Windows.Forms.UserControl
    {
        #region Constructors

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Builds only the child controls, so m_scene stays null; the handlers that touch m_scene
        /// need the Scene constructor to have run first.
        /// </summary>
        public SceneEditor()
        {
            //
            // Required for Windows.Forms Class Composition Designer support
            //

            InitializeComponent();

        }

        public SceneEditor(Scene scene)
        : this()
        {
            m_scene = scene;
            // The edit area gets the scene before the lists are filled, so its redraw at the end
            // of this constructor has something to draw.
            editAreaControl.CurScene = m_scene;

            ListViewItem item;
            // Adds one item per object in scene order. This one-to-one, same-order pairing is what
            // listViewObjects_RowsDragged relies on when it writes the list order back into
            // m_scene.objects.
            foreach ( SceneObject obj in m_scene.objects )
            {
                item = new ListViewItem(obj.ToString());
                item.Tag = obj;
                listViewObjects.Items.Add(item);
            }
            ListViewItem link_item;
            // listViewLinks has ascending Sorting, so link items are shown by text rather than in
            // m_scene.links order; nothing writes that order back.
            foreach ( SceneLink lnk in m_scene.links )
            {
                link_item = new ListViewItem(lnk.ToString());
                link_item.Tag = lnk;
                listViewLinks.Items.Add(link_item);
            }

            listViewObjects.Update();
            editAreaControl.Invalidate();
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Designer components are released only on an explicit Dispose, not during
            // finalization.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelLeft = new System.Windows.Forms.Panel();
            this.tabControlObjects = new System.Windows.Forms.TabControl();
            this.tabPageObjects = new System.Windows.Forms.TabPage();
            this.listViewObjects = new ReorderableListView();
            this.columnHeaderObjectsName = new System.Windows.Forms.ColumnHeader();
            this.panelObjectsTop = new System.Windows.Forms.Panel();
            this.buttonFlipNormals = new System.Windows.Forms.Button();
            this.checkBoxImgOutline = new System.Windows.Forms.CheckBox();
            this.groupBoxObjectsEditMode = new System.Windows.Forms.GroupBox();
            this.radioButtonObjectsEditImage = new System.Windows.Forms.RadioButton();
            this.radioButtonObjectsEditPoints = new System.Windows.Forms.RadioButton();
            this.radioButtonObjectsEditObject = new System.Windows.Forms.RadioButton();
            this.buttonNewObject = new System.Windows.Forms.Button();
            this.tabPageLinks = new System.Windows.Forms.TabPage();
            this.listViewLinks = new System.Windows.Forms.ListView();
            this.columnHeaderLinksName = new System.Windows.Forms.ColumnHeader();
            this.panelLinksTop = new System.Windows.Forms.Panel();
            this.buttonNewLink = new System.Windows.Forms.Button();
            this.splitterLeft = new System.Windows.Forms.Splitter();
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.contextMenuObject = new System.Windows.Forms.ContextMenu();
            this.menuItemObjectDelete = new System.Windows.Forms.MenuItem();
            this.splitter = new System.Windows.Forms.Splitter();
            this.editAreaControl = new PinballEditor.EditAreaControl();
            this.contextMenuLink = new System.Windows.Forms.ContextMenu();
            this.menuItemLinkDelete = new System.Windows.Forms.MenuItem();
            this.menuItemObjectClone = new System.Windows.Forms.MenuItem();
            this.menuItemLinkSep1 = new System.Windows.Forms.MenuItem();
            this.menuItemLinkMoveCenter1 = new System.Windows.Forms.MenuItem();
            this.menuItemLinkMoveCenter2 = new System.Windows.Forms.MenuItem();
            this.menuItemObjectSep1 = new System.Windows.Forms.MenuItem();
            this.menuItemObjectFlipX = new System.Windows.Forms.MenuItem();
            this.menuItemObjectFlipY = new System.Windows.Forms.MenuItem();
            this.panelLeftTop = new System.Windows.Forms.Panel();
            this.checkBoxUseAltImgs = new System.Windows.Forms.CheckBox();
            this.menuItemObjectScale = new System.Windows.Forms.MenuItem();
            this.menuItemObjectRotate = new System.Windows.Forms.MenuItem();
            this.checkBoxPreview = new System.Windows.Forms.CheckBox();
            this.checkBoxHideImages = new System.Windows.Forms.CheckBox();
            this.panelLeft.SuspendLayout();
            this.tabControlObjects.SuspendLayout();
            this.tabPageObjects.SuspendLayout();
            this.panelObjectsTop.SuspendLayout();
            this.groupBoxObjectsEditMode.SuspendLayout();
            this.tabPageLinks.SuspendLayout();
            this.panelLinksTop.SuspendLayout();
            this.panelLeftTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelLeft
            // 
            this.panelLeft.Controls.Add(this.tabControlObjects);
            this.panelLeft.Controls.Add(this.splitterLeft);
            this.panelLeft.Controls.Add(this.propertyGrid);
            this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelLeft.Location = new System.Drawing.Point(0, 0);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new System.Drawing.Size(224, 528);
            this.panelLeft.TabIndex = 0;
            // 
            // tabControlObjects
            // 
            this.tabControlObjects.Controls.Add(this.tabPageObjects);
            this.tabControlObjects.Controls.Add(this.tabPageLinks);
            this.tabControlObjects.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlObjects.Location = new System.Drawing.Point(0, 0);
            this.tabControlObjects.Name = "tabControlObjects";
            this.tabControlObjects.SelectedIndex = 0;
            this.tabControlObjects.Size = new System.Drawing.Size(224, 325);
            this.tabControlObjects.TabIndex = 1;
            this.tabControlObjects.SelectedIndexChanged += new System.EventHandler(this.tabControlObjects_SelectedIndexChanged);
            // 
            // tabPageObjects
            // 
            this.tabPageObjects.Controls.Add(this.listViewObjects);
            this.tabPageObjects.Controls.Add(this.panelObjectsTop);
            this.tabPageObjects.Location = new System.Drawing.Point(4, 22);
            this.tabPageObjects.Name = "tabPageObjects";
            this.tabPageObjects.Size = new System.Drawing.Size(216, 299);
            this.tabPageObjects.TabIndex = 0;
            this.tabPageObjects.Text = "Objects";
            // 
            // listViewObjects
            // 
            this.listViewObjects.AllowDrop = true;
            this.listViewObjects.AllowRowReorder = true;
            this.listViewObjects.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderObjectsName});
            this.listViewObjects.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewObjects.FullRowSelect = true;
            this.listViewObjects.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listViewObjects.HideSelection = false;
            this.listViewObjects.LabelEdit = true;
            this.listViewObjects.Location = new System.Drawing.Point(0, 88);
            this.listViewObjects.Name = "listViewObjects";
            this.listViewObjects.Size = new System.Drawing.Size(216, 211);
            this.listViewObjects.TabIndex = 0;
            this.listViewObjects.View = System.Windows.Forms.View.Details;
            this.listViewObjects.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listViewObjects_AfterLabelEdit);
            this.listViewObjects.SelectedIndexChanged += new System.EventHandler(this.listViewObjects_SelectedIndexChanged);
            this.listViewObjects.RowsDragged += new RowDragEvent(this.listViewObjects_RowsDragged);
            this.listViewObjects.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewObjects_MouseUp);
            // 
            // columnHeaderObjectsName
            // 
            this.columnHeaderObjectsName.Text = "Name";
            this.columnHeaderObjectsName.Width = 149;
            // 
            // panelObjectsTop
            // 
            this.panelObjectsTop.Controls.Add(this.buttonFlipNormals);
            this.panelObjectsTop.Controls.Add(this.groupBoxObjectsEditMode);
            this.panelObjectsTop.Controls.Add(this.buttonNewObject);
            this.panelObjectsTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelObjectsTop.Location = new System.Drawing.Point(0, 0);
            this.panelObjectsTop.Name = "panelObjectsTop";
            this.panelObjectsTop.Size = new System.Drawing.Size(216, 88);
            this.panelObjectsTop.TabIndex = 1;
            // 
            // buttonFlipNormals
            // 
            this.buttonFlipNormals.Enabled = false;
            this.buttonFlipNormals.Location = new System.Drawing.Point(112, 32);
            this.buttonFlipNormals.Name = "buttonFlipNormals";
            this.buttonFlipNormals.Size = new System.Drawing.Size(80, 24);
            this.buttonFlipNormals.TabIndex = 3;
            this.buttonFlipNormals.Text = "Flip normals";
            this.buttonFlipNormals.Click += new System.EventHandler(this.buttonFlipNormals_Click);
            // 
            // checkBoxImgOutline
            // 
            this.checkBoxImgOutline.Location = new System.Drawing.Point(8, 8);
            this.checkBoxImgOutline.Name = "checkBoxImgOutline";
            this.checkBoxImgOutline.Size = new System.Drawing.Size(96, 16);
            this.checkBoxImgOutline.TabIndex = 2;
            this.checkBoxImgOutline.Text = "Image bounds";
            this.checkBoxImgOutline.CheckedChanged += new System.EventHandler(this.checkBoxImgOutline_CheckedChanged);
            // 
            // groupBoxObjectsEditMode
            // 
            this.groupBoxObjectsEditMode.Controls.Add(this.radioButtonObjectsEditImage);
            this.groupBoxObjectsEditMode.Controls.Add(this.radioButtonObjectsEditPoints);
            this.groupBoxObjectsEditMode.Controls.Add(this.radioButtonObjectsEditObject);
            this.groupBoxObjectsEditMode.Location = new System.Drawing.Point(8, 8);
            this.groupBoxObjectsEditMode.Name = "groupBoxObjectsEditMode";
            this.groupBoxObjectsEditMode.Size = new System.Drawing.Size(96, 72);
            this.groupBoxObjectsEditMode.TabIndex = 1;
            this.groupBoxObjectsEditMode.TabStop = false;
            this.groupBoxObjectsEditMode.Text = "Edit mode";
            // 
            // radioButtonObjectsEditImage
            // 
            this.radioButtonObjectsEditImage.Enabled = false;
            this.radioButtonObjectsEditImage.Location = new System.Drawing.Point(8, 48);
            this.radioButtonObjectsEditImage.Name = "radioButtonObjectsEditImage";
            this.radioButtonObjectsEditImage.Size = new System.Drawing.Size(80, 16);
            this.radioButtonObjectsEditImage.TabIndex = 2;
            this.radioButtonObjectsEditImage.Text = "Edit image";
            this.radioButtonObjectsEditImage.CheckedChanged += new System.EventHandler(this.radioButtonObjectsEditImage_CheckedChanged);
            // 
            // radioButtonObjectsEditPoints
            // 
            this.radioButtonObjectsEditPoints.Location = new System.Drawing.Point(8, 32);
            this.radioButtonObjectsEditPoints.Name = "radioButtonObjectsEditPoints";
            this.radioButtonObjectsEditPoints.Size = new System.Drawing.Size(80, 16);
            this.radioButtonObjectsEditPoints.TabIndex = 1;
            this.radioButtonObjectsEditPoints.Text = "Edit points";
            this.radioButtonObjectsEditPoints.CheckedChanged += new System.EventHandler(this.radioButtonObjectsEditPoints_CheckedChanged);
            // 
            // radioButtonObjectsEditObject
            // 
            this.radioButtonObjectsEditObject.Checked = true;
            this.radioButtonObjectsEditObject.Location = new System.Drawing.Point(8, 16);
            this.radioButtonObjectsEditObject.Name = "radioButtonObjectsEditObject";
            this.radioButtonObjectsEditObject.Size = new System.Drawing.Size(80, 16);
            this.radioButtonObjectsEditObject.TabIndex = 0;
            this.radioButtonObjectsEditObject.TabStop = true;
            this.radioButtonObjectsEditObject.Text = "Edit object";
            this.radioButtonObjectsEditObject.CheckedChanged += new System.EventHandler(this.radioButtonObjectsEditObject_CheckedChanged);
            // 
            // buttonNewObject
            // 
            this.buttonNewObject.Location = new System.Drawing.Point(112, 8);
            this.buttonNewObject.Name = "buttonNewObject";
            this.buttonNewObject.Size = new System.Drawing.Size(80, 24);
            this.buttonNewObject.TabIndex = 0;
            this.buttonNewObject.Text = "New object";
            this.buttonNewObject.Click += new System.EventHandler(this.buttonNewObject_Click);
            // 
            // tabPageLinks
            // 
            this.tabPageLinks.Controls.Add(this.listViewLinks);
            this.tabPageLinks.Controls.Add(this.panelLinksTop);
            this.tabPageLinks.Location = new System.Drawing.Point(4, 22);
            this.tabPageLinks.Name = "tabPageLinks";
            this.tabPageLinks.Size = new System.Drawing.Size(216, 299);
            this.tabPageLinks.TabIndex = 1;
            this.tabPageLinks.Text = "Links";
            // 
            // listViewLinks
            // 
            this.listViewLinks.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderLinksName});
            this.listViewLinks.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewLinks.FullRowSelect = true;
            this.listViewLinks.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listViewLinks.HideSelection = false;
            this.listViewLinks.LabelEdit = true;
            this.listViewLinks.Location = new System.Drawing.Point(0, 32);
            this.listViewLinks.Name = "listViewLinks";
            this.listViewLinks.Size = new System.Drawing.Size(216, 267);
            this.listViewLinks.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listViewLinks.TabIndex = 0;
            this.listViewLinks.View = System.Windows.Forms.View.Details;
            this.listViewLinks.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewLinks_MouseUp);
            this.listViewLinks.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listViewLinks_AfterLabelEdit);
            this.listViewLinks.SelectedIndexChanged += new System.EventHandler(this.listViewLinks_SelectedIndexChanged);
            // 
            // columnHeaderLinksName
            // 
            this.columnHeaderLinksName.Text = "Name";
            this.columnHeaderLinksName.Width = 148;
            // 
            // panelLinksTop
            // 
            this.panelLinksTop.Controls.Add(this.buttonNewLink);
            this.panelLinksTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelLinksTop.Location = new System.Drawing.Point(0, 0);
            this.panelLinksTop.Name = "panelLinksTop";
            this.panelLinksTop.Size = new System.Drawing.Size(216, 32);
            this.panelLinksTop.TabIndex = 1;
            // 
            // buttonNewLink
            // 
            this.buttonNewLink.Location = new System.Drawing.Point(8, 8);
            this.buttonNewLink.Name = "buttonNewLink";
            this.buttonNewLink.Size = new System.Drawing.Size(72, 24);
            this.buttonNewLink.TabIndex = 0;
            this.buttonNewLink.Text = "New link";
            this.buttonNewLink.Click += new System.EventHandler(this.buttonNewLink_Click);
            // 
            // splitterLeft
            // 
            this.splitterLeft.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitterLeft.Location = new System.Drawing.Point(0, 325);
            this.splitterLeft.Name = "splitterLeft";
            this.splitterLeft.Size = new System.Drawing.Size(224, 3);
            this.splitterLeft.TabIndex = 2;
            this.splitterLeft.TabStop = false;
            // 
            // propertyGrid
            // 
            this.propertyGrid.CommandsVisibleIfAvailable = true;
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.propertyGrid.LargeButtons = false;
            this.propertyGrid.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.propertyGrid.Location = new System.Drawing.Point(0, 328);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
            this.propertyGrid.Size = new System.Drawing.Size(224, 200);
            this.propertyGrid.TabIndex = 3;
            this.propertyGrid.Text = "PropertyGrid";
            this.propertyGrid.ViewBackColor = System.Drawing.SystemColors.Window;
            this.propertyGrid.ViewForeColor = System.Drawing.SystemColors.WindowText;
            this.propertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid_PropertyValueChanged);
            // 
            // contextMenuObject
            // 
            this.contextMenuObject.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemObjectScale,
            this.menuItemObjectRotate,
            this.menuItemObjectFlipX,
            this.menuItemObjectFlipY,
            this.menuItemObjectSep1,
            this.menuItemObjectClone,
            this.menuItemObjectDelete});
            // 
            // menuItemObjectDelete
            // 
            this.menuItemObjectDelete.Index = 6;
            this.menuItemObjectDelete.Text = "&Delete";
            this.menuItemObjectDelete.Click += new System.EventHandler(this.menuItemObjectDelete_Click);
            // 
            // splitter
            // 
            this.splitter.Location = new System.Drawing.Point(224, 0);
            this.splitter.Name = "splitter";
            this.splitter.Size = new System.Drawing.Size(3, 528);
            this.splitter.TabIndex = 1;
            this.splitter.TabStop = false;
            // 
            // editAreaControl
            // 
            this.editAreaControl.AutoScroll = true;
            this.editAreaControl.CurScene = null;
            this.editAreaControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.editAreaControl.EditMode = PinballEditor.EditAreaEditMode.Objects;
            this.editAreaControl.Location = new System.Drawing.Point(227, 32);
            this.editAreaControl.Name = "editAreaControl";
            this.editAreaControl.ShowImageBounds = false;
            this.editAreaControl.Size = new System.Drawing.Size(621, 496);
            this.editAreaControl.TabIndex = 2;
            this.editAreaControl.TabStop = false;
            this.editAreaControl.ObjectsMovedEvent += new PinballEditor.SceneObjectsMovedEvent(this.editAreaControl_ObjectsMovedEvent);
            this.editAreaControl.ObjectsSelectedEvent += new PinballEditor.SceneObjectsSelectedEvent(this.editAreaControl_ObjectsSelectedEvent);
            this.editAreaControl.MouseEnter += new System.EventHandler(this.editAreaControl_MouseEnter);
            // 
            // contextMenuLink
            // 
            this.contextMenuLink.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemLinkMoveCenter1,
            this.menuItemLinkMoveCenter2,
            this.menuItemLinkSep1,
            this.menuItemLinkDelete});
            // 
            // menuItemLinkDelete
            // 
            this.menuItemLinkDelete.Index = 3;
            this.menuItemLinkDelete.Text = "&Delete";
            this.menuItemLinkDelete.Click += new System.EventHandler(this.menuItemLinkDelete_Click);
            // 
            // menuItemObjectClone
            // 
            this.menuItemObjectClone.Index = 5;
            this.menuItemObjectClone.Text = "&Clone";
            this.menuItemObjectClone.Click += new System.EventHandler(this.menuItemObjectClone_Click);
            // 
            // menuItemLinkSep1
            // 
            this.menuItemLinkSep1.Index = 2;
            this.menuItemLinkSep1.Text = "-";
            // 
            // menuItemLinkMoveCenter1
            // 
            this.menuItemLinkMoveCenter1.Index = 0;
            this.menuItemLinkMoveCenter1.Text = "Move to center of object &1";
            this.menuItemLinkMoveCenter1.Click += new System.EventHandler(this.menuItemLinkMoveCenter1_Click);
            // 
            // menuItemLinkMoveCenter2
            // 
            this.menuItemLinkMoveCenter2.Index = 1;
            this.menuItemLinkMoveCenter2.Text = "Move to center of object &2";
            this.menuItemLinkMoveCenter2.Click += new System.EventHandler(this.menuItemLinkMoveCenter2_Click);
            // 
            // menuItemObjectSep1
            // 
            this.menuItemObjectSep1.Index = 4;
            this.menuItemObjectSep1.Text = "-";
            // 
            // menuItemObjectFlipX
            // 
            this.menuItemObjectFlipX.Index = 2;
            this.menuItemObjectFlipX.Text = "Flip X";
            this.menuItemObjectFlipX.Click += new System.EventHandler(this.menuItemObjectFlipX_Click);
            // 
            // menuItemObjectFlipY
            // 
            this.menuItemObjectFlipY.Index = 3;
            this.menuItemObjectFlipY.Text = "Flip Y";
            this.menuItemObjectFlipY.Click += new System.EventHandler(this.menuItemObjectFlipY_Click);
            // 
            // panelLeftTop
            // 
            this.panelLeftTop.Controls.Add(this.checkBoxHideImages);
            this.panelLeftTop.Controls.Add(this.checkBoxPreview);
            this.panelLeftTop.Controls.Add(this.checkBoxUseAltImgs);
            this.panelLeftTop.Controls.Add(this.checkBoxImgOutline);
            this.panelLeftTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelLeftTop.Location = new System.Drawing.Point(227, 0);
            this.panelLeftTop.Name = "panelLeftTop";
            this.panelLeftTop.Size = new System.Drawing.Size(621, 32);
            this.panelLeftTop.TabIndex = 3;
            // 
            // checkBoxUseAltImgs
            // 
            this.checkBoxUseAltImgs.Location = new System.Drawing.Point(112, 8);
            this.checkBoxUseAltImgs.Name = "checkBoxUseAltImgs";
            this.checkBoxUseAltImgs.Size = new System.Drawing.Size(136, 16);
            this.checkBoxUseAltImgs.TabIndex = 3;
            this.checkBoxUseAltImgs.Text = "Use alternate images";
            this.checkBoxUseAltImgs.CheckedChanged += new System.EventHandler(this.checkBoxUseAltImgs_CheckedChanged);
            // 
            // menuItemObjectScale
            // 
            this.menuItemObjectScale.Index = 0;
            this.menuItemObjectScale.Text = "&Scale";
            this.menuItemObjectScale.Click += new System.EventHandler(this.menuItemObjectScale_Click);
            // 
            // menuItemObjectRotate
            // 
            this.menuItemObjectRotate.Index = 1;
            this.menuItemObjectRotate.Text = "&Rotate CW";
            this.menuItemObjectRotate.Click += new System.EventHandler(this.menuItemObjectRotate_Click);
            // 
            // checkBoxPreview
            // 
            this.checkBoxPreview.Location = new System.Drawing.Point(248, 8);
            this.checkBoxPreview.Name = "checkBoxPreview";
            this.checkBoxPreview.Size = new System.Drawing.Size(96, 16);
            this.checkBoxPreview.TabIndex = 4;
            this.checkBoxPreview.Text = "Preview map";
            this.checkBoxPreview.CheckedChanged += new System.EventHandler(this.checkBoxPreview_CheckedChanged);
            // 
            // checkBoxHideImages
            // 
            this.checkBoxHideImages.Location = new System.Drawing.Point(344, 8);
            this.checkBoxHideImages.Name = "checkBoxHideImages";
            this.checkBoxHideImages.Size = new System.Drawing.Size(104, 16);
            this.checkBoxHideImages.TabIndex = 5;
            this.checkBoxHideImages.Text = "Hide images";
            this.checkBoxHideImages.CheckedChanged += new System.EventHandler(this.checkBoxHideImages_CheckedChanged);
            // 
            // SceneEditor
            // 
            this.Controls.Add(this.editAreaControl);
            this.Controls.Add(this.panelLeftTop);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.panelLeft);
            this.Name = "SceneEditor";
            this.Size = new System.Drawing.Size(848, 528);
            this.panelLeft.ResumeLayout(false);
            this.tabControlObjects.ResumeLayout(false);
            this.tabPageObjects.ResumeLayout(false);
            this.panelObjectsTop.ResumeLayout(false);
            this.groupBoxObjectsEditMode.ResumeLayout(false);
            this.tabPageLinks.ResumeLayout(false);
            this.panelLinksTop.ResumeLayout(false);
            this.panelLeftTop.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private void buttonNewObject_Click(object sender, System.EventArgs e)
        {
            // AutoScrollPosition is negative once scrolled, so subtracting it adds the scroll
            // offset. For example, a 600x400 client scrolled by (100,50) gives (-100,-50) and a
            // point of (400,250), the middle of the visible part of the scene.
            PointF p = new PointF(
             editAreaControl.ClientSize.Width/2f - editAreaControl.AutoScrollPosition.X,
             editAreaControl.ClientSize.Height/2f - editAreaControl.AutoScrollPosition.Y );

            SceneObject obj = m_scene.NewObject(p);
            ListViewItem item = new ListViewItem(obj.ToString());
            item.Tag = obj;
            listViewObjects.Items.Add(item);
            // Deselecting the others first leaves only the new item selected; its selection change
            // raises SelectedIndexChanged, which shows the object in the property grid and the
            // edit area.
            foreach ( ListViewItem lvi in listViewObjects.Items )
            {
                lvi.Selected = false;
            }
            item.Selected = true;
            listViewObjects.Update();
            editAreaControl.Invalidate();
        }

        /// <summary>
        /// After a drag reorder, copies the list's new order back into m_scene.objects slot by
        /// slot. The list and the scene must hold the same objects in equal number; the assert
        /// checks the count in debug builds.
        /// </summary>
        private void listViewObjects_RowsDragged(object sender, System.EventArgs e)
        {
            m_scene.Changed = true;
            int i = 0;
            foreach ( ListViewItem item in listViewObjects.Items )
                m_scene.objects[i++] = item.Tag;
            Debug.Assert(i == m_scene.objects.Count);
            editAreaControl.Invalidate();
        }

        /// <summary>
        /// Rejects the edit, and CancelEdit restores the old text, when the label is null, empty,
        /// unchanged, or already used by another object. Otherwise the rename goes through
        /// m_scene.RenameObject rather than setting the name directly.
        /// </summary>
        private void listViewObjects_AfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
        {
            ListViewItem item = listViewObjects.Items[e.Item];
            SceneObject obj = (SceneObject) item.Tag;
            if ( e.Label == null ||
                 e.Label == ""      ||
                 e.Label == obj.name ||
                 m_scene.GetObject(e.Label) != null )
            {
                e.CancelEdit = true;
            }
            else
            {
                m_scene.RenameObject(obj, e.Label);
                obj.Changed = true;
            }
        }

        /// <summary>
        /// Collects the Tags of the selected items into an array and gives the same array to the
        /// property grid and the edit area. An empty selection gives an empty array, which clears
        /// both and disables Flip normals.
        /// </summary>
        private void listViewObjects_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            object[] new_objs = new object[listViewObjects.SelectedItems.Count];
            int i=0;
            foreach ( ListViewItem item in listViewObjects.SelectedItems )
                new_objs[i++] = item.Tag;

            buttonFlipNormals.Enabled = new_objs.Length > 0;
            propertyGrid.SelectedObjects = new_objs;
            editAreaControl.SelectedObjects = new_objs;
        }

        /// <summary>
        /// Sets Objects mode without looking at Checked, so it also runs when this button is being
        /// unchecked; tabControlObjects_SelectedIndexChanged sets the mode again from the Checked
        /// states.
        /// </summary>
        private void radioButtonObjectsEditObject_CheckedChanged(object sender, System.EventArgs e) =>
            editAreaControl.EditMode = EditAreaEditMode.Objects;

        /// <summary>
        /// Like the Objects handler, this sets Points mode without testing Checked.
        /// </summary>
        private void radioButtonObjectsEditPoints_CheckedChanged(object sender, System.EventArgs e) =>
            editAreaControl.EditMode = EditAreaEditMode.Points;

        private void radioButtonObjectsEditImage_CheckedChanged(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Any value changed in the grid flags the whole scene as changed and redraws, whichever
        /// object was edited.
        /// </summary>
        private void propertyGrid_PropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
        {
            m_scene.Changed = true;
            editAreaControl.Invalidate();
        }

        /// <summary>
        /// Selects, in both lists, each item whose Tag is among the objects picked in the edit area
        /// and deselects all others. Setting Selected raises each list's SelectedIndexChanged,
        /// which updates the property grid to match.
        /// </summary>
        private void editAreaControl_ObjectsSelectedEvent(ICollection new_objs)
        {
            ArrayList objs = new ArrayList(new_objs);
            foreach ( ListViewItem item in listViewObjects.Items )
                item.Selected = objs.Contains(item.Tag);
            foreach ( ListViewItem item in listViewLinks.Items )
                item.Selected = objs.Contains(item.Tag);
        }

        private void editAreaControl_ObjectsMovedEvent(ICollection new_objs)
        {
            // Assigning the grid's own selection back to it makes it read the values again, so
            // positions changed by dragging in the edit area show up.
            propertyGrid.SelectedObjects = propertyGrid.SelectedObjects;
        }
        /// <summary>
        /// Toggles drawing of image bounds in the edit area.
        /// </summary>
        private void checkBoxImgOutline_CheckedChanged(object sender, System.EventArgs e)=>
            editAreaControl.ShowImageBounds = checkBoxImgOutline.Checked;

        /// <summary>
        /// Opens the object menu only for a right-click on an item that is already selected, so the
        /// menu acts on the current selection. Clicks on empty space or on unselected items do
        /// nothing.
        /// </summary>
        private void listViewObjects_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if ( e.Button != MouseButtons.Right )
                return;
            ListViewItem item = listViewObjects.GetItemAt(e.X, e.Y);
            if ( item == null )
                return;
            if ( item.Selected )
                contextMenuObject.Show(listViewObjects, new Point(e.X, e.Y));
        }

        /// <summary>
        /// Asks before deleting. Button2, "No", is the default, so pressing Enter keeps the
        /// objects; the message counts them, e.g. 3 gives "3 objects".
        /// </summary>
        private void menuItemObjectDelete_Click(object sender, System.EventArgs e)
        {
            int count = listViewObjects.SelectedItems.Count;
            if ( count <= 0 )
                return;
            string msg = count==1 ? "1 object" : count + " objects";
            DialogResult result = MessageBox.Show(this,
            "Really remove " + msg + "?", "Confirm remove",
            MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
            MessageBoxDefaultButton.Button2);
            if ( result == DialogResult.No )
                return;

            ListViewItem item;
            SceneObject obj;
            // Always takes SelectedItems[0], because each item.Remove() shrinks SelectedItems;
            // enumerating that collection with foreach while removing would modify it during
            // iteration.
            while ( listViewObjects.SelectedItems.Count > 0 )
            {
                item = listViewObjects.SelectedItems[0];
                obj = (SceneObject) item.Tag;
                m_scene.RemoveObject(obj);
                item.Remove();
            }
            m_scene.Changed = true;
            editAreaControl.Invalidate();
        }

        /// <summary>
        /// Switching tabs clears the selection in both lists, then sets the edit mode for the new
        /// tab. Tab 0 uses whichever object radio button is checked; tab 1 always uses Links mode.
        /// </summary>
        private void tabControlObjects_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            int i = tabControlObjects.SelectedIndex;
            foreach ( ListViewItem item in listViewObjects.SelectedItems )
                item.Selected = false;
            foreach ( ListViewItem item in listViewLinks.SelectedItems )
                item.Selected = false;

            if ( i == 0 )
            {
                if ( radioButtonObjectsEditObject.Checked )
                    editAreaControl.EditMode = EditAreaEditMode.Objects;
                if ( radioButtonObjectsEditPoints.Checked )
                    editAreaControl.EditMode = EditAreaEditMode.Points;

            }
            if ( i == 1 )
                editAreaControl.EditMode = EditAreaEditMode.Links;
        }

        /// <summary>
        /// The link is created first and then placed at the centre of the visible area, worked out
        /// as in buttonNewObject_Click. Because the list is sorted, the new item appears in
        /// alphabetical order rather than at the end.
        /// </summary>
        private void buttonNewLink_Click(object sender, System.EventArgs e)
        {
            SceneLink lnk = m_scene.NewLink();
            lnk.Position = new PointF(
             editAreaControl.ClientSize.Width/2f - editAreaControl.AutoScrollPosition.X,
             editAreaControl.ClientSize.Height/2f - editAreaControl.AutoScrollPosition.Y );
            ListViewItem item = new ListViewItem(lnk.ToString());
            item.Tag = lnk;
            listViewLinks.Items.Add(item);

            foreach ( ListViewItem lvi in listViewLinks.Items )
            {
                lvi.Selected = false;
            }
            item.Selected = true;
            listViewLinks.Update();
            editAreaControl.Invalidate();
        }

        /// <summary>
        /// Clears every highlight in the scene first, then sets is_selected on each selected link,
        /// so only links selected in this list stay highlighted.
        /// </summary>
        private void listViewLinks_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            object[] new_objs = new object[listViewLinks.SelectedItems.Count];

            // Clear hilights
            m_scene.ClearSelections();

            int i=0;
            SceneLink link;
            foreach ( ListViewItem item in listViewLinks.SelectedItems )
            {
                new_objs[i++] = item.Tag;
                link = (SceneLink) item.Tag;
                link.is_selected = true;
            }
            propertyGrid.SelectedObjects = new_objs;
            editAreaControl.SelectedObjects = new_objs;
        }

        /// <summary>
        /// Uses the same rejection rules as object renames but checks duplicates against links with
        /// GetLink, and assigns the name straight to the link.
        /// </summary>
        private void listViewLinks_AfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
        {
            ListViewItem item = listViewLinks.Items[e.Item];
            SceneLink lnk = (SceneLink) item.Tag;
            if ( e.Label == null ||
             e.Label == ""      ||
             e.Label == lnk.name ||
             m_scene.GetLink(e.Label) != null )
            {
                e.CancelEdit = true;
            }
            else
            {
                lnk.name = e.Label;
                lnk.Changed = true;
            }
        }

        /// <summary>
        /// Uses the same confirm-then-remove loop as object deletion, but removes each link
        /// directly from m_scene.links.
        /// </summary>
        private void menuItemLinkDelete_Click(object sender, System.EventArgs e)
        {
            int count = listViewLinks.SelectedItems.Count;
            if ( count <= 0 )
                return;
            string msg = count==1 ? "1 link" : count + " links";
            DialogResult result = MessageBox.Show(this,
            "Really remove " + msg + "?", "Confirm remove",
            MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
            MessageBoxDefaultButton.Button2);
            if ( result == DialogResult.No )
                return;

            ListViewItem item;
            SceneLink link;
            // Always removes SelectedItems[0], because removing an item shrinks the selection.
            while ( listViewLinks.SelectedItems.Count > 0 )
            {
                item = listViewLinks.SelectedItems[0];
                link = (SceneLink) item.Tag;
                m_scene.links.Remove(link);
                item.Remove();
            }
            m_scene.Changed = true;
            editAreaControl.Invalidate();
        }

        /// <summary>
        /// The link menu opens only on a right-click over an item that is already selected.
        /// </summary>
        private void listViewLinks_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if ( e.Button != MouseButtons.Right )
                return;
            ListViewItem item = listViewLinks.GetItemAt(e.X, e.Y);
            if ( item == null )
                return;
            if ( item.Selected )
                contextMenuLink.Show(listViewLinks, new Point(e.X, e.Y));
        }

        /// <summary>
        /// Gives the edit area keyboard focus when the mouse enters it, so key input reaches it
        /// without a click first.
        /// </summary>
        private void editAreaControl_MouseEnter(object sender, System.EventArgs e)
        {
            editAreaControl.Focus();
        }

        /// <summary>
        /// Calls ReversePoints on each selected object.
        /// </summary>
        private void buttonFlipNormals_Click(object sender, System.EventArgs e)
        {
            SceneObject obj;
            foreach ( ListViewItem item in listViewObjects.SelectedItems )
            {
                obj = (SceneObject) item.Tag;
                obj.ReversePoints();
            }
            editAreaControl.Invalidate();
        }

        /// <summary>
        /// Clones each selected object. The selected Tags are collected and their items deselected
        /// first, so the selection ends up on the clones alone.
        /// </summary>
        private void menuItemObjectClone_Click(object sender, System.EventArgs e)
        {
            int count = listViewObjects.SelectedItems.Count;
            if ( count <= 0 )
                return;
            ArrayList objs = new ArrayList();

            // Deselect the items
            foreach ( ListViewItem item in listViewObjects.SelectedItems )
            {
                objs.Add(item.Tag);
                item.Selected = false;
            }
            SceneObject new_obj;
            string base_name;
            int suffix;
            ListViewItem new_item;
            // Add clones to the scene and the list view
            foreach ( SceneObject obj in objs )
            {
                new_obj = new SceneObject(obj);
                base_name = new_obj.name + "Clone";
                suffix = 0;
                // Picks the smallest suffix from 1 up that gives an unused name. For example,
                // "Bumper" becomes "BumperClone1", or "BumperClone2" if "BumperClone1" already
                // exists.
                do
                {
                    ++suffix;
                    new_obj.name = base_name + suffix.ToString();
                } while ( m_scene.GetObject(new_obj.name) != null );
                // Appending to both m_scene.objects and the end of the list keeps the two in the
                // same order, as listViewObjects_RowsDragged needs.
                m_scene.objects.Add(new_obj);
                m_scene.Changed = true;
                new_item = new ListViewItem(new_obj.ToString());
                new_item.Tag = new_obj;
                new_item.Selected = true;
                listViewObjects.Items.Add(new_item);
            }
            listViewObjects.Update();
        }

        /// <summary>
        /// Moves each selected link to the centre of its first object, then makes the grid re-read
        /// the new positions.
        /// </summary>
        private void menuItemLinkMoveCenter1_Click(object sender, System.EventArgs e)
        {
            SceneLink link;
            foreach ( ListViewItem item in listViewLinks.SelectedItems )
            {
                link = (SceneLink) item.Tag;
                MoveLinkToObjectCenter(link, link.LinkObject1);
            }
            editAreaControl.Invalidate();
            propertyGrid.SelectedObjects = propertyGrid.SelectedObjects;
        }

        /// <summary>
        /// Same as menuItemLinkMoveCenter1_Click, but uses each link's second object.
        /// </summary>
        private void menuItemLinkMoveCenter2_Click(object sender, System.EventArgs e)
        {
            SceneLink link;
            foreach ( ListViewItem item in listViewLinks.SelectedItems )
            {
                link = (SceneLink) item.Tag;
                MoveLinkToObjectCenter(link, link.LinkObject2);
            }
            editAreaControl.Invalidate();
            propertyGrid.SelectedObjects = propertyGrid.SelectedObjects;
        }

        /// <summary>
        /// Leaves the link unchanged when obj_name is null or empty, or names no object in the
        /// scene; otherwise it copies the object's Center into Position and flags the link changed.
        /// </summary>
        private void MoveLinkToObjectCenter(SceneLink link, string obj_name)
        {
            if ( obj_name == null || obj_name == "" )
                return;
            SceneObject obj = m_scene.GetObject(obj_name);
            if ( obj == null )
                return;
            link.Position = obj.Center;
            link.Changed = true;
        }

        private void menuItemObjectFlipX_Click(object sender, System.EventArgs e)
        {
            // A scale of (-1,1) mirrors X only; the loop below repeats what
            // TransformSelectedObjects does.
            System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix();
            m.Scale(-1,1, System.Drawing.Drawing2D.MatrixOrder.Append);
            SceneObject obj;
            foreach ( ListViewItem item in listViewObjects.SelectedItems )
            {
                obj = (SceneObject) item.Tag;
                obj.TransformAroundCenter(m);
            }
            editAreaControl.Invalidate();
        }

        private void menuItemObjectFlipY_Click(object sender, System.EventArgs e)
        {
            System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix();
            // A scale of (1,-1) mirrors Y only.
            m.Scale(1,-1, System.Drawing.Drawing2D.MatrixOrder.Append);
            TransformSelectedObjects(m);
        }

        private void checkBoxUseAltImgs_CheckedChanged(object sender, System.EventArgs e)
        {
            // Switches the edit area between normal and alternate images.
            editAreaControl.UseAltImages = checkBoxUseAltImgs.Checked;
        }

        private void menuItemObjectScale_Click(object sender, System.EventArgs e)
        {
            // A cancelled dialog leaves the objects untouched. Otherwise the same factor scales
            // both axes, e.g. 2 doubles width and height.
            AskNumberDialog dlg = new AskNumberDialog("Scale objects",
            "Give the object scale factor:",
            1, 0.001f, 100);
            dlg.ShowDialog(this);
            if ( dlg.Cancelled )
                return;
            System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix();
            m.Scale(dlg.Value, dlg.Value, System.Drawing.Drawing2D.MatrixOrder.Append);
            TransformSelectedObjects(m);
        }

        private void menuItemObjectRotate_Click(object sender, System.EventArgs e)
        {
            // A cancelled dialog changes nothing. Matrix.Rotate turns positive angles clockwise in
            // the y-down GDI+ coordinate space, which matches the "CW" prompt.
            AskNumberDialog dlg = new AskNumberDialog("Rotate objects",
            "Give the clockwise rotation angle (degrees):",
            0, -360, 360);
            dlg.ShowDialog(this);
            if ( dlg.Cancelled )
                return;
            System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix();
            m.Rotate(dlg.Value, System.Drawing.Drawing2D.MatrixOrder.Append);
            TransformSelectedObjects(m);
        }

        /// <summary>
        /// Passes the same matrix to TransformAroundCenter for each selected object, then redraws
        /// once after all are done.
        /// </summary>
        private void TransformSelectedObjects(System.Drawing.Drawing2D.Matrix m)
        {
            SceneObject obj;
            foreach ( ListViewItem item in listViewObjects.SelectedItems )
            {
                obj = (SceneObject) item.Tag;
                obj.TransformAroundCenter(m);
            }
            editAreaControl.Invalidate();
        }

        private void checkBoxPreview_CheckedChanged(object sender, System.EventArgs e)
        {
            // Preview mode hides the edit lines in the edit area.
            editAreaControl.HideEditLines = checkBoxPreview.Checked;
        }

        private void checkBoxHideImages_CheckedChanged(object sender, System.EventArgs e)
        {
            // Hides object images in the edit area.
            editAreaControl.HideImages = checkBoxHideImages.Checked;
        }

        /// <summary>
        /// Its items must stay one-to-one and in the same order as m_scene.objects.
        /// </summary>
        private ReorderableListView listViewObjects;
        private System.Windows.Forms.ColumnHeader columnHeaderObjectsName;
        private System.Windows.Forms.TabControl tabControlObjects;
        private System.Windows.Forms.TabPage tabPageObjects;
        private System.Windows.Forms.TabPage tabPageLinks;
        private System.Windows.Forms.ListView listViewLinks;
        private System.Windows.Forms.ColumnHeader columnHeaderLinksName;
        private System.Windows.Forms.Splitter splitterLeft;
        private System.Windows.Forms.PropertyGrid propertyGrid;
        private EditAreaControl editAreaControl;
        private System.Windows.Forms.Panel panelObjectsTop;
        private System.Windows.Forms.Panel panelLinksTop;
        private System.Windows.Forms.Button buttonNewObject;
        private System.Windows.Forms.GroupBox groupBoxObjectsEditMode;
        private System.Windows.Forms.RadioButton radioButtonObjectsEditPoints;
        private System.Windows.Forms.RadioButton radioButtonObjectsEditImage;
        private System.Windows.Forms.RadioButton radioButtonObjectsEditObject;
        private System.Windows.Forms.CheckBox checkBoxImgOutline;
        private System.Windows.Forms.ContextMenu contextMenuObject;
        private System.Windows.Forms.MenuItem menuItemObjectDelete;
        private System.Windows.Forms.Button buttonNewLink;
        private System.Windows.Forms.ContextMenu contextMenuLink;
        private System.Windows.Forms.MenuItem menuItemLinkDelete;
        private System.Windows.Forms.Button buttonFlipNormals;
        private System.Windows.Forms.MenuItem menuItemObjectClone;
        private System.Windows.Forms.MenuItem menuItemLinkSep1;
        private System.Windows.Forms.MenuItem menuItemLinkMoveCenter1;
        private System.Windows.Forms.MenuItem menuItemLinkMoveCenter2;
        private System.Windows.Forms.MenuItem menuItemObjectSep1;
        private System.Windows.Forms.MenuItem menuItemObjectFlipX;
        private System.Windows.Forms.MenuItem menuItemObjectFlipY;
        private System.Windows.Forms.Panel panelLeftTop;
        private System.Windows.Forms.CheckBox checkBoxUseAltImgs;
        private System.Windows.Forms.MenuItem menuItemObjectScale;
        private System.Windows.Forms.MenuItem menuItemObjectRotate;
        private System.Windows.Forms.CheckBox checkBoxPreview;
        private System.Windows.Forms.CheckBox checkBoxHideImages;
        /// <summary>
        /// The scene being edited; the list items' Tags refer to its objects and links.
        /// </summary>
        private Scene m_scene;

        private System.Windows.Forms.Panel panelLeft;
        private System.Windows.Forms.Splitter splitter;
        }
    }
