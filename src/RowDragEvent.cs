/*
 * Row-drag handler signature with the same sender and EventArgs shape as EventHandler.
 */
using System;
using System.Windows.Forms;

namespace PinballEditor
{
	public delegate void	RowDragEvent(object sender, EventArgs e);
}
