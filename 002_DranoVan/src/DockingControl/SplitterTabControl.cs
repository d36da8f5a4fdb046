using System.Windows.Controls;

namespace DranoVan.DockingControl
{
    /// <summary>
    /// The tab panel (PART_TabControl) of a SplitterGrid of type Tab. Its tabs take the Header of
    /// the pane they hold through the SplitterGrid template in Themes/Generic.xaml.
    /// </summary>
    public class SplitterTabControl : TabControl
    {
    }
}
