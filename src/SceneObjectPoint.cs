/*
 * A single point of a scene object with a selection flag. Every constructor chains to the x,y
 * constructor, and the parameterless one starts at the origin.
 */
using System.Drawing;

namespace PinballEditor
{
	public partial class SceneObjectPoint
	{
		public PointF	pos;
		public bool		is_selected;

		public SceneObjectPoint() : this(0f, 0f)
		{
		}

		public SceneObjectPoint(PointF pt) : this(pt.X, pt.Y)
		{
		}

		public SceneObjectPoint(float x, float y)
		{
			pos = new PointF(x, y);
		}
	}
}
