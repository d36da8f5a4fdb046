using System.Windows;
using Xceed.Wpf.Toolkit.Primitives;

namespace DranoVan.DockingControl
{
    /// <summary>
    /// The header and frame of a floating DockingWindow: a toolkit WindowControl with its own look
    /// in Themes/Generic.xaml.
    /// </summary>
    public class WindowControlEx : WindowControl
    {
        static WindowControlEx()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WindowControlEx), new FrameworkPropertyMetadata(typeof(WindowControlEx)));
        }
    }
}
