/*
 * Callback signature that receives the collection of objects involved in a move.
 */
using System.Collections;

namespace PinballEditor
{
	public delegate void	SceneObjectsMovedEvent(ICollection new_objs);
}
