/*
 * Two draw modes for scene objects, Normal (zero, the default) or Additive.
 */
namespace PinballEditor
{
	public enum	SceneObjectDrawMode
	{
		Normal		= 0,
		Additive
	}
}
