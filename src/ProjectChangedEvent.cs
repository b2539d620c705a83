/*
 * Callback signature carrying one flag that tells whether the project is changed.
 */
namespace PinballEditor
{
	public delegate void	ProjectChangedEvent(bool is_changed);
}
