/*
 * Callback signature that receives the collection of objects involved in a selection.
 */
using System.Collections;

namespace PinballEditor
{
	public delegate void	SceneObjectsSelectedEvent(ICollection new_objs);
}
