/*
 * Five kinds of scene object; SceneMovableWallLister filters them on MovableWall.
 */
namespace PinballEditor
{
	public enum	SceneObjectType
	{
		Wall			= 0,
		MovableWall,
		Trigger,
		Special,
		Prop
	}
}
