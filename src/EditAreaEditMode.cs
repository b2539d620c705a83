/*
 * Three edit-area modes with Objects as zero, the default value.
 */
namespace PinballEditor
{
	public enum	EditAreaEditMode
	{
		Objects	= 0,
		Points,
		Links
	}
}
