/*
 * Declares a custom control styled by the theme style keyed to its own type, and a dialog window
 * built from its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace DranoVan.Windows.ViewConfig
{
    public class ViewConfig : Control
    {
        static ViewConfig()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ViewConfig), new FrameworkPropertyMetadata(typeof(ViewConfig)));
        }
    }
    public partial class ViewConfigDialog : RetWindow
    {
        public ViewConfigDialog() : base()
        {
            InitializeComponent();
        }
    }
}
