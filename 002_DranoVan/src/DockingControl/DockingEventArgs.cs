/*
 * Carries the screen pointer position passed with each drag-move notification to DockManager.
 */
using System;
using System.Windows;

namespace DranoVan.DockingControl
{
	public class DockingEventArgs : EventArgs
	{
		public Point position;
		public int ferocity;

		public DockingEventArgs(Point pos)
		{
			position = pos;
		}
	}
}
