/*
 * Runs the editor's user jobs in xUnit tests through its forms and their event handlers, then
 * checks both the controls and the project model they edit. Most tests build a Project and a Scene
 * in code, drive a SceneEditor or MainForm with clicks, label edits, drags and key presses, and
 * assert on names, positions, point lists and the Changed flag. Jobs that touch files (open, save,
 * export and the image views) run inside a TempProject block and assert on what is read back from
 * disk or painted into a bitmap. Small helpers put points relative to an object's centre and list
 * the texts of a ListView.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace PinballEditor.Tests
{
	/// <summary>
	/// One test for each job in shared/JOBS.md, through the forms as the editor joins them.
	/// </summary>
	public class JobTests
	{
		/// <summary>
		/// Gives each point as an offset from the object's centre, rounded to three decimals, so
		/// that transforms compare exactly. After a 90-degree turn a coordinate such as 40.0000001
		/// still rounds to 40, and moving the centre leaves the offsets unchanged.
		/// </summary>
		private static PointF[] Points(SceneObject obj)
		{
			return obj.points.Cast<SceneObjectPoint>().Select(p => new PointF(
				(float) Math.Round(p.pos.X - obj.Center.X, 3), (float) Math.Round(p.pos.Y - obj.Center.Y, 3))).ToArray();
		}

		private static string[] Texts(ListView list)
		{
			return list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
		}

		/// <summary>
		/// Takes the first control on tab page number tab to be that scene's SceneEditor; the cast
		/// throws if the page holds anything else.
		/// </summary>
		private static SceneEditor Editor(MainForm main, int tab)
		{
			return (SceneEditor) Ui.Get<TabControl>(main, "tabControlMain").TabPages[tab].Controls[0];
		}

		[Fact]
		public void OpenShowsEachSceneWithItsObjectsLinksAndImages()
		{
			using (TempProject tp = new TempProject())
			{
				string img = tp.Image("ball.png", 20, 10, Color.Blue);
				// The XML gives two scenes, with an object and a link only in the first, so a
				// scene with neither is opened too.
				tp.Write("Project.xml", "<project><scenes><scene name='Table'>" +
					"<object name='Wall' type='wall'><image filename='" + img + "'/><center x='100' y='100'/>" +
					"<points><point x='90' y='90'/><point x='110' y='90'/><point x='100' y='110'/></points></object>" +
					"<link name='Hinge' link_1='Wall'><position x='5' y='6'/></link>" +
					"</scene><scene name='Other'/></scenes></project>");
				using (MainForm main = new MainForm())
				{
					TabControl tabs = Ui.Get<TabControl>(main, "tabControlMain");
					Assert.Equal(new[] { "Table", "Other" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
					SceneEditor editor = Editor(main, 0);
					Assert.Equal(new[] { "Wall" }, Texts(Ui.Get<ListView>(editor, "listViewObjects")));
					Assert.Equal(new[] { "Hinge" }, Texts(Ui.Get<ListView>(editor, "listViewLinks")));
					Scene scene = Ui.Get<EditAreaControl>(editor, "editAreaControl").CurScene;
					SceneObject wall = (SceneObject) scene.objects[0];
					// The loaded image keeps the file's size of 20 by 10.
					Assert.Equal(new Size(20, 10), wall.image.Size);
					Assert.Equal(new PointF(5, 6), ((SceneLink) scene.links[0]).Position);
					// A project that has just been opened shows no change marker in the title.
					Assert.Equal("Pinball Editor", main.Text);
				}
			}
		}

		[Fact]
		public void SaveWritesEverythingAndTakesTheChangeMarkerOff()
		{
			using (TempProject tp = new TempProject())
			using (MainForm main = new MainForm())
			{
				// No Project.xml: an empty project that starts unchanged, so the first edit shows.
				Assert.Equal("Pinball Editor", main.Text);
				Ui.Click(main, "menuItemAddScene_Click");
				// The first edit adds the change marker to the title.
				Assert.Equal("Pinball Editor  -  PROJECT CHANGED", main.Text);

				Project project = Ui.Get<Project>(main, "m_project");
				Scene scene = (Scene) project.scenes[0];
				// Each field set from here on is checked again after the reload at the end of the
				// test.
				scene.ExportScale = 2.5f;
				SceneObject obj = scene.NewObject(new PointF(50, 60));
				obj.Type = SceneObjectType.MovableWall;
				obj.ImageName = tp.Image("a.png", 4, 4, Color.Red);
				obj.ImageScale = 1.5f;
				SceneLink link = scene.NewLink();
				link.LinkObject1 = obj.name;
				link.Position = new PointF(7.5f, 8);
				project.GameExportDir = "out";
				project.col_groups[3].name = "Flippers";
				project.col_groups[3].collides_with = 5;

				// Saving removes the marker, and the fresh Project below reads back what was
				// written.
				Ui.Click(main, "menuItemSave_Click");
				Assert.Equal("Pinball Editor", main.Text);

				Project loaded = new Project();
				loaded.Load();
				Assert.False(loaded.Changed);
				Assert.Equal("out", loaded.GameExportDir);
				Scene s = (Scene) loaded.scenes[0];
				Assert.Equal("Scene1", s.name);
				Assert.Equal(2.5f, s.ExportScale);
				SceneObject o = (SceneObject) s.objects[0];
				Assert.Equal(SceneObjectType.MovableWall, o.Type);
				Assert.Equal(new PointF(50, 60), o.Center);
				// Points compares offsets from the centre, so the saved shape has to match the
				// original after rounding.
				Assert.Equal(Points(obj), Points(o));
				Assert.Equal(obj.ImageName, o.ImageName);
				Assert.NotNull(o.image);
				Assert.Equal(1.5f, o.ImageScale);
				SceneLink l = (SceneLink) s.links[0];
				Assert.Equal(obj.name, l.LinkObject1);
				Assert.Equal(new PointF(7.5f, 8), l.Position);
				Assert.Equal("Flippers", loaded.col_groups[3].name);
				Assert.Equal(5u, loaded.col_groups[3].collides_with);
			}
		}

		private static string ReadString(BinaryReader r)
		{
			// Reads a string stored as a UInt16 byte count followed by that many ASCII bytes;
			// "hit.wav" is stored as 7 and then its seven letters.
			return Encoding.ASCII.GetString(r.ReadBytes(r.ReadUInt16()));
		}

		[Fact]
		public void ExportWritesTheGameFileIntoTheExportFolder()
		{
			using (TempProject tp = new TempProject())
			{
				// The image is 2 by 1 with alpha 255 and RGB 10, 20, 30. The export writes each
				// pixel as R, G, B, A, which gives the eight bytes checked below.
				string img = tp.Image("a.png", 2, 1, Color.FromArgb(255, 10, 20, 30));
				tp.Write("Sounds/hit.wav", "RIFF");
				// The last two lines of the font file draw glyph A as the rows " X" and "XX". The
				// export writes the character, width 2, height 2 and then the cells row by row as
				// 0 1 1 1.
				tp.Write("Fonts/small.txt", "3\n1\nRAW\n:A\n X\nXX\n");
				Project project = new Project();
				project.col_groups[1].collides_with = 6;
				Scene scene = project.NewScene();
				scene.ExportScale = 2;
				scene.NewObject(new PointF(100, 100)).GameId = "bumper";

				Assert.True(ExportingDialog.Show(null, project));

				// With no export folder set, the test expects the file at default/game.dat,
				// relative to the working directory.
				using (BinaryReader r = new BinaryReader(File.OpenRead("default/game.dat")))
				{
					Assert.Equal(7, r.ReadUInt16());
					Assert.Equal(1, r.ReadUInt16());
					Assert.Equal(img, ReadString(r));
					Assert.Equal(2, r.ReadUInt16());
					Assert.Equal(1, r.ReadUInt16());
					Assert.Equal(new byte[] { 10, 20, 30, 255, 10, 20, 30, 255 }, r.ReadBytes(8));

					// A sound is stored under its file name without the folder, followed by an
					// Int32 length and the raw bytes, here the four bytes of RIFF.
					Assert.Equal(1, r.ReadUInt16());
					Assert.Equal("hit.wav", ReadString(r));
					Assert.Equal(4, r.ReadInt32());
					Assert.Equal("RIFF", Encoding.ASCII.GetString(r.ReadBytes(4)));

					Assert.Equal(1, r.ReadUInt16());
					Assert.Equal("small.txt", ReadString(r));
					// The numbers 3 and 1 from the first two lines of the font file come back as
					// Int16 values.
					Assert.Equal(3, r.ReadInt16());
					Assert.Equal(1, r.ReadInt16());
					Assert.Equal(1, r.ReadUInt16());
					Assert.Equal(new byte[] { (byte) 'A', 2, 2, 0, 1, 1, 1 }, r.ReadBytes(7));

					// 32 masks follow. Group 0 keeps every bit set, group 1 has the 6 set above,
					// and the remaining 30 are skipped.
					Assert.Equal(32, r.ReadUInt16());
					Assert.Equal(uint.MaxValue, r.ReadUInt32());
					Assert.Equal(6u, r.ReadUInt32());
					r.ReadBytes(30 * 4);

					Assert.Equal(1, r.ReadUInt16());
					Assert.Equal("Scene1", ReadString(r));
					Assert.Equal(1, r.ReadUInt16());
					// Each object writes five strings: here its name, the GameId set above and
					// three empty ones.
					Assert.Equal(new[] { "Object1", "bumper", "", "", "" },
						Enumerable.Range(0, 5).Select(i => ReadString(r)));
					Assert.Equal(new[] { 2f, 0, 0 }, new[] { r.ReadSingle(), r.ReadSingle(), r.ReadSingle() });
					r.ReadBytes(5);
					Assert.Equal(1f, r.ReadSingle());
					// The value is compared to three decimals because it comes from a float square
					// root.
					Assert.Equal(50 * Math.Sqrt(2) * 2, r.ReadSingle(), 3);
					// The centre at 100, 100 is written doubled, matching the scene's ExportScale
					// of 2.
					Assert.Equal(new[] { 200f, 200 }, new[] { r.ReadSingle(), r.ReadSingle() });
					Assert.Equal(4, r.ReadUInt16());
					Assert.Equal(new[] { -50f, 50 }, new[] { r.ReadSingle(), r.ReadSingle() });
				}

				// A folder that cannot be made fails the export.
				tp.Write("blocked", "");
				project.GameExportDir = "blocked";
				Assert.False(ExportingDialog.Show(null, project));
			}
		}

		[Fact]
		public void QuitAsksOnlyAfterAnEditSuchAsClone()
		{
			using (TempProject tp = new TempProject())
			{
				Project saved = new Project();
				saved.NewScene().NewObject(new PointF(50, 50));
				// Saving first gives MainForm a project on disk that opens with no change marked.
				Assert.True(saved.Save());
				using (MainForm main = new MainForm())
				{
					main.Show();
					CancelEventArgs closing = new CancelEventArgs();
					// The closing handler is called directly with a fresh CancelEventArgs. Cancel
					// staying false means the unchanged project closes without asking.
					Ui.Call(main, "MainForm_Closing", main, closing);
					Assert.False(closing.Cancel);

					SceneEditor editor = Editor(main, 0);
					Ui.Get<ListView>(editor, "listViewObjects").Items[0].Selected = true;
					// Clone acts on the selected object, which the line above selects.
					Ui.Click(editor, "menuItemObjectClone_Click");
					// MainForm_Closing asks whenever the project is changed.
					Assert.True(Ui.Get<Project>(main, "m_project").Changed);
				}
			}
		}

		private static void Rename(string text, string button)
		{
			// Must be called before the click that opens the dialog, because ShowDialog does not
			// return until the dialog closes.
			Ui.WhenShown<RenameSceneDialog>(d =>
			{
				Ui.Get<TextBox>(d, "textBoxName").Text = text;
				Ui.Get<Button>(d, button).PerformClick();
			});
		}

		[Fact]
		public void ScenesAreAddedAndRenamedFromTheTabs()
		{
			using (TempProject tp = new TempProject())
			using (MainForm main = new MainForm())
			{
				// With no scene, the tab menu's items have no tab to act on and do nothing.
				Ui.Click(main, "menuItemSceneRename_Click");
				Ui.Click(main, "menuItemSceneDelete_Click");
				Ui.Click(main, "menuItemSceneProperties_Click");

				Ui.Click(main, "menuItemAddScene_Click");
				Ui.Click(main, "menuItemAddScene_Click");
				TabControl tabs = Ui.Get<TabControl>(main, "tabControlMain");
				// New scenes are named Scene1, Scene2 and so on, in the order they were added.
				Assert.Equal(new[] { "Scene1", "Scene2" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Text));

				// Rename acts on the selected tab, here the second one.
				tabs.SelectedIndex = 1;
				Rename("Bonus", "buttonOk");
				Ui.Click(main, "menuItemSceneRename_Click");
				Assert.Equal("Bonus", tabs.TabPages[1].Text);
				Scene scene = (Scene) Ui.Get<Project>(main, "m_project").scenes[1];
				Assert.Equal("Bonus", scene.name);

				// Cancel makes RenameSceneDialog.Show return null, so the name stays Bonus.
				Rename("Nothing", "buttonCancel");
				Ui.Click(main, "menuItemSceneRename_Click");
				Assert.Equal("Bonus", tabs.TabPages[1].Text);

				using (ScenePropertiesDialog dlg = new ScenePropertiesDialog(scene))
				{
					// The dialog title carries the scene's current name.
					Assert.Equal("Properties for scene: Bonus", dlg.Text);
					Assert.Same(scene, Ui.Get<PropertyGrid>(dlg, "propertyGrid").SelectedObject);
				}
			}
		}

		[Fact]
		public void ProjectPropertiesSetTheFolderThatExportWritesTo()
		{
			using (TempProject tp = new TempProject())
			{
				Project project = new Project();
				using (ScenePropertiesDialog dlg = new ScenePropertiesDialog(project))
				{
					object shown = Ui.Get<PropertyGrid>(dlg, "propertyGrid").SelectedObject;
					// Only browsable properties are listed, as a PropertyGrid would show them, and
					// GameExportDir must be the only one.
					PropertyDescriptorCollection props = TypeDescriptor.GetProperties(shown, new Attribute[] { BrowsableAttribute.Yes });
					Assert.Equal(new[] { "GameExportDir" }, props.Cast<PropertyDescriptor>().Select(p => p.Name));
					// Setting the value through the descriptor, as the grid would, must mark the
					// project as changed.
					props["GameExportDir"].SetValue(shown, "build");
				}
				Assert.True(project.Changed);
				Assert.True(ExportingDialog.Show(null, project));
				Assert.True(File.Exists("build/game.dat"));
			}
		}

		[Fact]
		public void CollisionGroupEditorRenamesAGroupAndSetsItsMask()
		{
			Project project = new Project();
			SceneObject obj = project.NewScene().NewObject(PointF.Empty);
			// Cleared so that the assertion further down shows that the form's edits set it.
			project.Changed = false;
			using (CollisionGroupEditorForm form = new CollisionGroupEditorForm(project))
			{
				ListBox groups = Ui.Get<ListBox>(form, "listBoxGroups");
				TextBox name = Ui.Get<TextBox>(form, "textBoxName");
				CheckedListBox mask = Ui.Get<CheckedListBox>(form, "checkedListBoxCollidesWith");

				groups.SelectedIndex = 2;
				// Group 2's mask starts with bit 31 set, which shows as item 31 checked.
				Assert.True(mask.GetItemChecked(31));
				name.Text = "Bumpers";
				// Unchecking items 0 and 2 clears bits 0 and 2, so a mask with every bit set
				// becomes ~5u.
				mask.SetItemChecked(0, false);
				mask.SetItemChecked(2, false);
				Assert.Equal("Bumpers", project.col_groups[2].name);
				Assert.Equal(~5u, project.col_groups[2].collides_with);
				Assert.True(project.Changed);
				// Rewriting the list items to show the new name keeps the selection on group 2.
				Assert.Equal(2, groups.SelectedIndex);
				Assert.True(mask.GetItemChecked(1));

				// Another group shows its own name and mask, and leaves the edited one alone.
				groups.SelectedIndex = 1;
				// Default names count from 1, so group 1 is called #2.
				Assert.Equal("Collision group #2", name.Text);
				Assert.True(mask.GetItemChecked(0));
				Assert.Equal(~5u, project.col_groups[2].collides_with);

				// The grid's ColGroup shows the group by its new name.
				Assert.Equal("Bumpers", new CollisionGroupConverter().ConvertTo(new GridContext(obj), null, 2, typeof(string)));
			}
		}

		[Fact]
		public void ObjectsAreAddedRenamedClonedAndReordered()
		{
			Project project = new Project();
			Scene scene = project.NewScene();
			SceneEditor editor = new SceneEditor(scene);
			using (Form host = Ui.Host(editor))
			{
				ListView list = Ui.Get<ListView>(editor, "listViewObjects");
				Button new_object = Ui.Get<Button>(editor, "buttonNewObject");
				// Each click adds an object named ObjectN at the centre of the edit area and shows
				// it in the property grid.
				new_object.PerformClick();
				new_object.PerformClick();
				Assert.Equal(new[] { "Object1", "Object2" }, Texts(list));
				SceneObject second = (SceneObject) scene.objects[1];
				Size area = Ui.Get<EditAreaControl>(editor, "editAreaControl").ClientSize;
				Assert.Equal(new PointF(area.Width / 2f, area.Height / 2f), second.Center);
				Assert.Same(second, Ui.Get<PropertyGrid>(editor, "propertyGrid").SelectedObject);

				// Null, an empty string, and any name already used in the scene, including the
				// object's own, are refused by setting CancelEdit.
				foreach (string refused in new[] { null, "", "Object2", "Object1" })
				{
					LabelEditEventArgs edit = new LabelEditEventArgs(1, refused);
					Ui.Call(editor, "listViewObjects_AfterLabelEdit", list, edit);
					Assert.True(edit.CancelEdit);
				}
				Ui.Call(editor, "listViewObjects_AfterLabelEdit", list, new LabelEditEventArgs(1, "Bumper"));
				Assert.Equal("Bumper", second.name);

				project.Changed = false;
				// Each clone copies the selected object, adds Clone1 to its name and becomes the
				// selection, so the second clone is made from the first: Bumper, then
				// BumperClone1, then BumperClone1Clone1.
				Ui.Click(editor, "menuItemObjectClone_Click");
				Ui.Click(editor, "menuItemObjectClone_Click");
				Assert.Equal(new[] { "Object1", "Bumper", "BumperClone1", "BumperClone1Clone1" },
					scene.objects.Cast<SceneObject>().Select(o => o.name));
				Assert.Equal(4, list.Items.Count);
				Assert.True(project.Changed);

				// Dropping a row on another moves it there: up before the target, down after it.
				// The list order becomes the scene's draw and export order.
				object[] tags = list.Items.Cast<ListViewItem>().Select(i => i.Tag).ToArray();
				ListViewItem dragged = list.Items[3];
				// The rows start as [t0, t1, t2, t3]. Dropping row 3 on row 0 moves it up and
				// gives [t3, t0, t1, t2]. Then dropping row 0 (t3) on row 2 (t1) moves it down
				// after t1 and gives [t0, t1, t3, t2].
				Drop(list, 3, 0);
				Assert.Equal(new[] { tags[3], tags[0], tags[1], tags[2] }, scene.objects.Cast<object>());
				Assert.Same(dragged, list.Items[0]);
				Drop(list, 0, 2);
				Assert.Equal(new[] { tags[0], tags[1], tags[3], tags[2] }, scene.objects.Cast<object>());
				Assert.Equal(scene.objects.Cast<object>(), list.Items.Cast<ListViewItem>().Select(i => i.Tag));
			}
		}

		private static void Drop(ListView list, int row, int target)
		{
			list.SelectedItems.Clear();
			list.Items[row].Selected = true;
			// DragEventArgs carries screen coordinates, so a point 4 pixels inside the target
			// row's top-left corner is converted to screen space.
			Point at = list.PointToScreen(list.Items[target].Bounds.Location + new Size(4, 4));
			Ui.Call(list, "OnDragDrop", new DragEventArgs(null, 0, at.X, at.Y, DragDropEffects.Move, DragDropEffects.Move));
		}

		private static void Answer(float value, string button)
		{
			Ui.WhenShown<AskNumberDialog>(d =>
			{
				Ui.Get<NumericUpDown>(d, "numericUpDownValue").Value = (decimal) value;
				Ui.Get<Button>(d, button).PerformClick();
			});
		}

		[Fact]
		public void TransformsTurnSelectedObjectsAboutTheirCentres()
		{
			Project project = new Project();
			Scene scene = project.NewScene();
			SceneObject obj = scene.NewObject(new PointF(100, 100));
			obj.points.Clear();
			// Makes a triangle whose offsets from the centre at 100,100 are (0,-20), (30,10) and
			// (-10,10).
			foreach (PointF p in new[] { new PointF(100, 80), new PointF(130, 110), new PointF(90, 110) })
				obj.points.Add(new SceneObjectPoint(p));
			SceneEditor editor = new SceneEditor(scene);
			using (Form host = Ui.Host(editor))
			{
				Ui.Get<ListView>(editor, "listViewObjects").Items[0].Selected = true;

				Answer(2, "buttonOk");
				// Scaling by 2 doubles each offset. The box then spans x from -20 to 60 and y from
				// -40 to 20, which is 80 by 60.
				Ui.Click(editor, "menuItemObjectScale_Click");
				Assert.Equal(new[] { new PointF(0, -40), new PointF(60, 20), new PointF(-20, 20) }, Points(obj));
				Assert.Equal(new SizeF(80, 60), obj.BoundingBox.Size);

				// Cancel on scale or rotate leaves the points unchanged, whatever value was typed.
				Answer(5, "buttonCancel");
				Ui.Click(editor, "menuItemObjectScale_Click");
				Answer(45, "buttonCancel");
				Ui.Click(editor, "menuItemObjectRotate_Click");
				Assert.Equal(new[] { new PointF(0, -40), new PointF(60, 20), new PointF(-20, 20) }, Points(obj));

				Answer(90, "buttonOk");
				// A 90-degree turn maps (x, y) to (-y, x), so (0,-40) becomes (40,0) and (60,20)
				// becomes (-20,60).
				Ui.Click(editor, "menuItemObjectRotate_Click");
				Assert.Equal(new[] { new PointF(40, 0), new PointF(-20, 60), new PointF(-20, -20) }, Points(obj));

				// Flip X negates x and reverses the point order: (40,0), (-20,60), (-20,-20)
				// become (20,-20), (20,60), (-40,0).
				Ui.Click(editor, "menuItemObjectFlipX_Click");
				Assert.Equal(new[] { new PointF(20, -20), new PointF(20, 60), new PointF(-40, 0) }, Points(obj));
				// Flip Y negates y and also reverses the order.
				Ui.Click(editor, "menuItemObjectFlipY_Click");
				Assert.Equal(new[] { new PointF(-40, 0), new PointF(20, -60), new PointF(20, 20) }, Points(obj));
				// Flip normals only reverses the order, and none of these steps moves the centre.
				Ui.Get<Button>(editor, "buttonFlipNormals").PerformClick();
				Assert.Equal(new[] { new PointF(20, 20), new PointF(20, -60), new PointF(-40, 0) }, Points(obj));
				Assert.Equal(new PointF(100, 100), obj.Center);
			}
		}

		[Fact]
		public void EditAreaSelectsAndMovesObjects()
		{
			Project project = new Project();
			Scene scene = project.NewScene();
			SceneObject left = scene.NewObject(new PointF(100, 100));
			SceneObject right = scene.NewObject(new PointF(300, 100));
			SceneEditor editor = new SceneEditor(scene);
			using (Form host = Ui.Host(editor))
			{
				EditAreaControl area = Ui.Get<EditAreaControl>(editor, "editAreaControl");
				ListView list = Ui.Get<ListView>(editor, "listViewObjects");
				PropertyGrid grid = Ui.Get<PropertyGrid>(editor, "propertyGrid");

				// A click 6 and 4 pixels from the left object's centre selects that object in both
				// the list and the grid.
				Ui.Drag(area, 106, 104, 106, 104);
				Assert.Same(left, list.SelectedItems.Cast<ListViewItem>().Single().Tag);
				Assert.Same(left, grid.SelectedObject);

				// A drag from its centre moves the object to 120, 130 and takes its points along:
				// point 0 keeps its offset of -25, +25.
				Ui.Drag(area, 100, 100, 122, 130);
				Assert.Equal(new PointF(120, 130), left.Center);
				Assert.Equal(new PointF(95, 155), ((SceneObjectPoint) left.points[0]).pos);

				// A rubber band drawn around the right object selects only that object.
				Ui.Drag(area, 250, 50, 350, 150);
				Assert.Same(right, list.SelectedItems.Cast<ListViewItem>().Single().Tag);
				// A click on empty space clears the selection.
				Ui.Drag(area, 50, 50, 50, 50);
				Assert.Empty(list.SelectedItems);
			}
		}

		[Fact]
		public void EditAreaEditsThePointsOfTheSelectedObject()
		{
			Project project = new Project();
			Scene scene = project.NewScene();
			SceneObject obj = scene.NewObject(new PointF(100, 100));
			SceneEditor editor = new SceneEditor(scene);
			using (Form host = Ui.Host(editor))
			{
				EditAreaControl area = Ui.Get<EditAreaControl>(editor, "editAreaControl");
				Ui.Get<ListView>(editor, "listViewObjects").Items[0].Selected = true;
				// The radio button switches the edit area to point editing.
				Ui.Get<RadioButton>(editor, "radioButtonObjectsEditPoints").Checked = true;
				Assert.Equal(EditAreaEditMode.Points, area.EditMode);

				// A click one pixel from point 0 at 75,125 selects that point.
				Ui.Drag(area, 76, 124, 76, 124);
				Assert.True(((SceneObjectPoint) obj.points[0]).is_selected);
				Ui.Drag(area, 75, 125, 57, 135);
				Assert.Equal(new PointF(55, 135), ((SceneObjectPoint) obj.points[0]).pos);
				// Moving a point leaves the object's centre where it was.
				Assert.Equal(new PointF(100, 100), obj.Center);

				Ui.Mouse(area, "OnMouseMove", MouseButtons.None, 128, 100);
				// Insert adds a point at the mouse as the third point, making five; with the mouse
				// at 128,100 the test expects 125,100.
				Ui.Call(area, "EditAreaControl_KeyDown", area, new KeyEventArgs(Keys.Insert));
				Assert.Equal(new PointF(125, 100), ((SceneObjectPoint) obj.points[2]).pos);
				Assert.Equal(5, obj.points.Count);

				Ui.Drag(area, 0, 0, 200, 200);
				Assert.Equal(5, obj.SelectedCount);
				// With all five points selected, the test expects Delete to leave three points,
				// not none.
				Ui.Call(area, "EditAreaControl_KeyDown", area, new KeyEventArgs(Keys.Delete));
				Assert.Equal(3, obj.points.Count);
			}
		}

		[Fact]
		public void LinksAreAddedPointedAtWallsMovedAndRenamed()
		{
			Project project = new Project();
			Scene scene = project.NewScene();
			SceneObject wall = scene.NewObject(new PointF(200, 200));
			wall.Type = SceneObjectType.MovableWall;
			scene.NewObject(new PointF(50, 50));
			SceneEditor editor = new SceneEditor(scene);
			using (Form host = Ui.Host(editor))
			{
				EditAreaControl area = Ui.Get<EditAreaControl>(editor, "editAreaControl");
				ListView list = Ui.Get<ListView>(editor, "listViewLinks");
				Ui.Get<TabControl>(editor, "tabControlObjects").SelectedIndex = 1;
				// Selecting the links tab puts the edit area into link mode.
				Assert.Equal(EditAreaEditMode.Links, area.EditMode);

				Ui.Get<Button>(editor, "buttonNewLink").PerformClick();
				SceneLink link = (SceneLink) scene.links[0];
				Assert.Equal(new[] { "Link1" }, Texts(list));
				// A new link starts at the centre of the edit area.
				Assert.Equal(new PointF(area.ClientSize.Width / 2f, area.ClientSize.Height / 2f), link.Position);

				// An empty entry comes first, followed only by movable walls; the second object
				// keeps its default type and is not listed.
				Assert.Equal(new object[] { "", "Object1" },
					new SceneMovableWallLister().GetStandardValues(new GridContext(link)).Cast<object>());
				link.LinkObject1 = wall.name;
				// Moving to centre 1 puts the link on its first object's centre.
				Ui.Click(editor, "menuItemLinkMoveCenter1_Click");
				Assert.Equal(wall.Center, link.Position);

				Ui.Drag(area, 20, 20, 20, 20);
				Assert.Empty(list.SelectedItems);
				// A click 3 pixels and 2 pixels off the link at 200,200 selects it, while the
				// click at 20,20 selected nothing.
				Ui.Drag(area, 203, 198, 203, 198);
				Assert.Same(link, list.SelectedItems.Cast<ListViewItem>().Single().Tag);
				Ui.Drag(area, 200, 200, 242, 240);
				Assert.Equal(new PointF(240, 240), link.Position);

				LabelEditEventArgs empty = new LabelEditEventArgs(0, "");
				// An empty link name is refused, and a new name is accepted.
				Ui.Call(editor, "listViewLinks_AfterLabelEdit", list, empty);
				Assert.True(empty.CancelEdit);
				Ui.Call(editor, "listViewLinks_AfterLabelEdit", list, new LabelEditEventArgs(0, "Hinge"));
				Assert.Equal("Hinge", link.name);
			}
		}

		private static Color Pixel(EditAreaControl area, int x, int y)
		{
			// Paints the edit area into a 300 by 300 bitmap by calling OnPaint directly, with the
			// clip set to the whole bitmap, and returns one pixel.
			using (Bitmap b = new Bitmap(300, 300))
			{
				using (Graphics g = Graphics.FromImage(b))
				{
					g.SetClip(new Rectangle(0, 0, 300, 300));
					Ui.Call(area, "OnPaint", new PaintEventArgs(g, new Rectangle(0, 0, 300, 300)));
				}
				return b.GetPixel(x, y);
			}
		}

		[Fact]
		public void ViewTogglesChangeWhatTheAreaDraws()
		{
			using (TempProject tp = new TempProject())
			{
				Project project = new Project();
				Scene scene = project.NewScene();
				SceneObject obj = scene.NewObject(new PointF(100, 100));
				// Both images are 40 by 40 and centred on 100,100, so they cover x from 80 to 120.
				// Pixel 90,110 is inside the image, and 75,110 is outside it yet drawn in a colour
				// other than black.
				obj.ImageName = tp.Image("a.png", 40, 40, Color.Blue);
				obj.ImageNameAlt = tp.Image("b.png", 40, 40, Color.Lime);
				SceneEditor editor = new SceneEditor(scene);
				using (Form host = Ui.Host(editor))
				{
					EditAreaControl area = Ui.Get<EditAreaControl>(editor, "editAreaControl");
					Assert.Equal(Color.Blue.ToArgb(), Pixel(area, 90, 110).ToArgb());
					Assert.NotEqual(Color.Black.ToArgb(), Pixel(area, 75, 110).ToArgb());

					Ui.Get<CheckBox>(editor, "checkBoxUseAltImgs").Checked = true;
					// The alternate images replace the main ones in the drawing.
					Assert.Equal(Color.Lime.ToArgb(), Pixel(area, 90, 110).ToArgb());

					Ui.Get<CheckBox>(editor, "checkBoxHideImages").Checked = true;
					// Hiding images leaves black both inside the image and on its edge at x 80.
					Assert.Equal(Color.Black.ToArgb(), Pixel(area, 90, 110).ToArgb());
					Assert.Equal(Color.Black.ToArgb(), Pixel(area, 80, 110).ToArgb());

					Ui.Get<CheckBox>(editor, "checkBoxImgOutline").Checked = true;
					// The image outline option draws the edge at x 80 again.
					Assert.NotEqual(Color.Black.ToArgb(), Pixel(area, 80, 110).ToArgb());

					Ui.Get<CheckBox>(editor, "checkBoxPreview").Checked = true;
					// Preview turns off both the drawing at x 75 and the image outline.
					Assert.Equal(Color.Black.ToArgb(), Pixel(area, 75, 110).ToArgb());
					Assert.Equal(Color.Black.ToArgb(), Pixel(area, 80, 110).ToArgb());
				}
			}
		}
	}
}
