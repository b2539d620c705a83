/*
 * Three pick modes, with Find as zero, the enum's default value.
 */
namespace PinballEditor
{
	public enum	PickMode
	{
		Find	= 0,
		FindFromSelected,
		Select
	}
}
