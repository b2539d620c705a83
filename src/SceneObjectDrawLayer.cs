/*
 * Two draw layers for scene objects; Normal is zero and the default.
 */
namespace PinballEditor
{
	public enum	SceneObjectDrawLayer
	{
		Normal	= 0,
		Top
	}
}
