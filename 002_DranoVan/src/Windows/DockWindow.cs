/*
 * Shows this control either in a new 240×200 top-level window or docked to the left of a supplied
 * DockPanel. When no panel was given, any request is turned into the window case.
 */
using System.Windows;
using System.Windows.Controls;
using DranoVan.DockingControl;

namespace DranoVan.Windows
{
    public class DockWindow : DockingControl.DockingControl
    {
        private readonly DockPanel parent = null;

        public DockWindow(DockPanel parentDockPanel = null)
        {
            parent = parentDockPanel;
        }

        public bool Docking(RetDock dock)
        {
            if (null == parent)  dock = RetDock.Window;

            if (dock == RetDock.Window)
            {
                var win = new Window()
                {
                    Title = "My User Control Dialog",
                    Content = this,
                    Height = 200,
                    Width = 240
                };
                win.Show();
                return true;
            }

            // Docking reports true in both branches, so its result does not tell which one ran.
            DockPanel.SetDock(this, Dock.Left);
            parent.Children.Add(this);
            return true;
        }
    }

}
