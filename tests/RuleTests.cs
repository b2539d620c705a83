/*
 * Tests the editor's project model: how new scenes, objects and links are named, how links follow
 * removed or renamed objects, outline point edits, picking, loading and saving, attribute parsing,
 * raw fonts and bounding boxes. Each test builds its own Project, so tests share no model state.
 * The tests that read or write files work inside a TempProject, which makes a fresh folder the
 * working directory. Load, Save, BWFont and the image path are all given relative paths that
 * resolve there.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace PinballEditor.Tests
{
	/// <summary>
	/// The rules that the jobs rest on.
	/// </summary>
	public class RuleTests
	{
		private static SceneObject Square(Scene scene)
		{
			// Corners (75,125), (125,125), (125,75), (75,75).
			return scene.NewObject(new PointF(100, 100));
		}

		/// <summary>
		/// The points are read as untyped items, so each one is cast here.
		/// </summary>
		private static SceneObjectPoint Point(SceneObject obj, int i)
		{
			return (SceneObjectPoint) obj.points[i];
		}

		[Fact]
		public void NewNamesTakeTheLowestFreeNumber()
		{
			Project project = new Project();
			Scene scene = project.NewScene();
			project.NewScene();
			project.NewScene();
			// Scenes are named Scene1 to Scene3. Removing index 1 frees Scene2, and the next new
			// scene takes that gap.
			project.scenes.RemoveAt(1);
			Assert.Equal("Scene2", project.NewScene().name);

			for (int i = 0; i < 3; i++)
				scene.NewObject(PointF.Empty);
			// Of Object1 to Object3, Object2 is removed. The next object refills Object2, and the
			// one after skips the names in use and becomes Object4.
			scene.RemoveObject(scene.GetObject("Object2"));
			Assert.Equal("Object2", scene.NewObject(PointF.Empty).name);
			Assert.Equal("Object4", scene.NewObject(PointF.Empty).name);

			scene.NewLink();
			scene.NewLink();
			// Of Link1 and Link2, Link1 is removed. The next two new links are Link1, then Link3.
			scene.links.RemoveAt(0);
			Assert.Equal("Link1", scene.NewLink().name);
			Assert.Equal("Link3", scene.NewLink().name);
		}

		[Fact]
		public void RemovingOrRenamingAnObjectKeepsLinksRight()
		{
			Scene scene = new Project().NewScene();
			SceneObject a = scene.NewObject(PointF.Empty);
			SceneObject b = scene.NewObject(PointF.Empty);
			SceneLink link = scene.NewLink();
			link.LinkObject1 = a.name;
			link.LinkObject2 = b.name;
			SceneLink other = scene.NewLink();
			other.LinkObject1 = b.name;
			// An empty name marks a link end that is attached to no object.
			other.LinkObject2 = "";

			// Removing an object blanks every link end that named it but keeps the link itself.
			scene.RemoveObject(a);
			Assert.Equal("", link.LinkObject1);
			Assert.Equal(new[] { b }, scene.objects.Cast<SceneObject>());

			// Renaming rewrites each link end that held the old name and leaves blank ends blank.
			scene.RenameObject(b, "Flipper");
			Assert.Equal("Flipper", link.LinkObject2);
			Assert.Equal("Flipper", other.LinkObject1);
			Assert.Equal("", link.LinkObject1);
			Assert.Equal("", other.LinkObject2);
		}

		/// <summary>
		/// This is the shoelace formula, and its sign gives the winding. For the Square corners in
		/// their listed order it is -2500.
		/// </summary>
		private static float SignedArea(SceneObject obj)
		{
			float area = 0;
			for (int i = 0; i < obj.points.Count; i++)
			{
				PointF p = Point(obj, i).pos, q = Point(obj, (i + 1) % obj.points.Count).pos;
				area += p.X * q.Y - q.X * p.Y;
			}
			return area / 2;
		}

		[Fact]
		public void PointEditsFollowTheOutlineRules()
		{
			Scene scene = new Project().NewScene();
			SceneObject obj = Square(scene);

			// Insert only within 10 units of an edge, between its ends, and selects the new point.
			Assert.False(obj.InsertNewPoint(new PointF(140, 100)));
			// The point (125,140) lies on the right edge's line but past its end at y=125.
			Assert.False(obj.InsertNewPoint(new PointF(125, 140)));
			// The point (132,100) is 7 units out, so it projects to (125,100) and goes in at index
			// 2, between corners 1 and 2.
			Assert.True(obj.InsertNewPoint(new PointF(132, 100)));
			Assert.Equal(new PointF(125, 100), Point(obj, 2).pos);
			Assert.Equal(1, obj.SelectedCount);
			// After the first insert the bottom edge runs from index 3 to 4. The point (100,70)
			// projects to (100,75) and lands at index 4.
			Assert.True(obj.InsertNewPoint(new PointF(100, 70)));
			Assert.Equal(new PointF(100, 75), Point(obj, 4).pos);

			// Delete never leaves fewer than three points.
			Assert.Equal(6, obj.SelectPoints(new RectangleF(0, 0, 200, 200)));
			obj.RemoveSelectedPoints();
			Assert.Equal(3, obj.points.Count);
			Assert.Equal(0, obj.SelectedCount);

			// A mirror keeps the winding, so the normals keep facing the same way.
			float area = SignedArea(obj);
			Matrix flip = new Matrix();
			flip.Scale(-1, 1);
			obj.TransformAroundCenter(flip);
			Assert.Equal(Math.Sign(area), Math.Sign(SignedArea(obj)));
			obj.ReversePoints();
			Assert.Equal(-Math.Sign(area), Math.Sign(SignedArea(obj)));

			// Props take no point edits.
			SceneObject prop = Square(scene);
			Point(prop, 0).is_selected = true;
			// Setting the type to Prop drops the point that was already selected.
			prop.Type = SceneObjectType.Prop;
			Assert.Equal(0, prop.SelectedCount);
			Assert.Equal(0, prop.SelectPoints(new RectangleF(0, 0, 200, 200)));
			Assert.False(prop.PickClosestPoint(new PointF(75, 125), 10, PickMode.Select));
			Assert.False(prop.InsertNewPoint(new PointF(125, 100)));
			// Even an explicitly selected point is kept, so the count stays 4.
			Point(prop, 0).is_selected = true;
			prop.RemoveSelectedPoints();
			Assert.Equal(4, prop.points.Count);
		}

		[Fact]
		public void PickingFindsTheClosestWithinReachInEachMode()
		{
			Scene scene = new Project().NewScene();
			SceneObject near = scene.NewObject(new PointF(0, 0));
			SceneObject far = scene.NewObject(new PointF(20, 0));
			// Measured to the given positions, the probe at 8 is 8 and 12 units away, so only near
			// is within 10. The probe at 15 is 5 units from far, and the probe at 50 is 30 units
			// from the nearer object.
			Assert.Same(near, scene.GetClosestObject(new PointF(8, 0), 10));
			Assert.Same(far, scene.GetClosestObject(new PointF(15, 0), 10));
			Assert.Null(scene.GetClosestObject(new PointF(50, 0), 10));

			SceneObject obj = Square(scene);
			// Find reports a hit but selects nothing.
			Assert.True(obj.PickClosestPoint(new PointF(76, 124), 10, PickMode.Find));
			Assert.Equal(0, obj.SelectedCount);
			Assert.True(obj.PickClosestPoint(new PointF(76, 124), 10, PickMode.Select));
			// Select replaces the selection, so corner 0 is deselected when corner 2 is picked.
			Assert.True(obj.PickClosestPoint(new PointF(124, 76), 10, PickMode.Select));
			Assert.True(Point(obj, 2).is_selected);
			Assert.Equal(1, obj.SelectedCount);
			// FindFromSelected only looks at selected points, and corner 0 is not one.
			Assert.False(obj.PickClosestPoint(new PointF(76, 124), 10, PickMode.FindFromSelected));
			Assert.True(obj.PickClosestPoint(new PointF(124, 76), 10, PickMode.FindFromSelected));
			// A Select that hits nothing clears the selection.
			Assert.False(obj.PickClosestPoint(new PointF(100, 100), 10, PickMode.Select));
			Assert.Equal(0, obj.SelectedCount);

			SceneLink a = scene.NewLink();
			SceneLink b = scene.NewLink();
			// Link a keeps its default position, which the probe at (1,0) reaches.
			b.Position = new PointF(30, 0);
			Assert.True(scene.PickClosestLink(new PointF(1, 0), 10, PickMode.Find));
			Assert.False(a.is_selected);
			Assert.True(scene.PickClosestLink(new PointF(29, 0), 10, PickMode.Select));
			Assert.True(b.is_selected && !a.is_selected);
			Assert.False(scene.PickClosestLink(new PointF(1, 0), 10, PickMode.FindFromSelected));
			Assert.True(scene.PickClosestLink(new PointF(29, 0), 10, PickMode.FindFromSelected));
			Assert.False(scene.PickClosestLink(new PointF(100, 0), 10, PickMode.Select));
			Assert.False(b.is_selected);
		}

		[Fact]
		public void LoadSurvivesABrokenFileAndSkipsUnknownGroups()
		{
			using (TempProject tp = new TempProject())
			{
				Project project = new Project();
				// Loading with no Project.xml present leaves the project unchanged.
				project.Load();
				Assert.False(project.Changed);

				tp.Write("Project.xml", "<project><scenes><scene name='A'>");
				// A truncated file still resets the scenes and clears the change marker.
				project.NewScene();
				project.Load();
				Assert.Empty(project.scenes);
				Assert.False(project.Changed);

				// The ids -1 and 32 are outside 0 to 31 and are skipped. Only id 3 is applied.
				tp.Write("Project.xml", "<project><collision_groups>" +
					"<collision_group id='-1' name='low' mask='1'/><collision_group id='32' name='high' mask='1'/>" +
					"<collision_group id='3' name='Ball' mask='12'/></collision_groups></project>");
				project.Load();
				// Every other group keeps its default name and an all-ones mask.
				Assert.Equal(new[] { "Ball" }, project.col_groups.Select(g => g.name).Where(n => !n.StartsWith("Collision group #")));
				Assert.Equal(12u, project.col_groups[3].collides_with);
				Assert.Equal(1, project.col_groups.Count(g => g.collides_with != uint.MaxValue));
			}
		}

		[Fact]
		public void SaveFailureKeepsTheChangeMarker()
		{
			using (TempProject tp = new TempProject())
			{
				// A directory named Project.xml makes the write fail, so Save returns false and
				// Changed stays as NewScene set it.
				Directory.CreateDirectory("Project.xml");
				Project project = new Project();
				project.NewScene();
				Assert.False(project.Save());
				Assert.True(project.Changed);
			}
		}

		[Fact]
		public void NumbersParseWithACommaAndFallBackWhenMissing()
		{
			XmlElement node = new XmlDocument().CreateElement("n");
			// The value "1,5" reads as 1.5, so a comma is taken as the decimal separator.
			node.SetAttribute("comma", "1,5");
			node.SetAttribute("dot", "-2.25");
			node.SetAttribute("bad", "x");
			node.SetAttribute("type", "movablewall");
			Assert.Equal(1.5f, Util.GetFloatAttr(node, "comma"));
			Assert.Equal(-2.25f, Util.GetFloatAttr(node, "dot"));
			Assert.Equal(7f, Util.GetFloatAttr(node, "missing", 7f));
			// Unparsable integers give 0.
			Assert.Equal(0, Util.GetIntAttr(node, "bad"));
			// The enum is matched regardless of case. Unparsable values fall back to the given
			// default.
			Assert.Equal(SceneObjectType.MovableWall, Util.GetEnumAttr(node, "type", typeof(SceneObjectType), SceneObjectType.Wall));
			Assert.Equal(SceneObjectType.Wall, Util.GetEnumAttr(node, "bad", typeof(SceneObjectType), SceneObjectType.Wall));
		}

		[Fact]
		public void RawFontsReadGlyphsAndRefuseBadFiles()
		{
			using (TempProject tp = new TempProject())
			{
				// Line one is the space size and line two the character spacing, then RAW and a
				// blank line. Each ":c" line starts a glyph made of X rows. The rows " X" and "X"
				// pad to 2x2, giving row-major false,true,true,false. The second ":a" replaces the
				// first, so two glyphs remain.
				tp.Write("f.txt", "4\n2\nRAW\n\n:a\nX\n:b\n X\nX\n:a\nXX\n");
				BWFont font = new BWFont("f.txt");
				Assert.Equal(4, font.space_size);
				Assert.Equal(2, font.char_space);
				Assert.Equal(2, font.chars.Count);
				BWChar b = (BWChar) font.chars['b'];
				Assert.Equal(new[] { 2, 2 }, new[] { b.w, b.h });
				Assert.Equal(new[] { false, true, true, false }, b.data);
				BWChar a = (BWChar) font.chars['a'];
				Assert.Equal(new[] { true, true }, a.data);

				// The three bad files are: a format other than RAW, a non-numeric first line, and
				// text where the valid sample has its blank line.
				foreach (string bad in new[] { "4\n2\nBMP\n", "x\n2\nRAW\n", "4\n2\nRAW\nab\nX\n" })
				{
					tp.Write("f.txt", bad);
					Assert.ThrowsAny<Exception>(() => new BWFont("f.txt"));
				}
			}
		}

		[Fact]
		public void BoundingBoxesHoldPointsImagesAndLinks()
		{
			using (TempProject tp = new TempProject())
			{
				Scene scene = new Project().NewScene();
				Assert.Equal(RectangleF.Empty, scene.BoundingBox);

				SceneObject obj = Square(scene);
				Assert.Equal(new RectangleF(75, 75, 50, 50), obj.BoundingBox);

				// The image is drawn scaled and centred on Center plus its offset.
				obj.ImagePosX = 100;
				obj.ImageScale = 3;
				obj.ImageName = tp.Image("a.png", 40, 20, Color.Red);
				Assert.Equal(RectangleF.FromLTRB(75, 70, 260, 130), obj.BoundingBox);

				// Moving by 10 shifts the box to y 80 to 140, and the link at (10,300) extends it.
				// The test calls Update before reading the scene box.
				obj.Move(0, 10);
				SceneLink link = scene.NewLink();
				link.Position = new PointF(10, 300);
				scene.Update();
				Assert.Equal(RectangleF.FromLTRB(10, 80, 260, 300), scene.BoundingBox);
			}
		}
	}
}
