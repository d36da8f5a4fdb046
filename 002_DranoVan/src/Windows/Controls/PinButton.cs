/*
 * CheckBox with the usual checked state, styled by a default style declared for PinButton.
 */
using System.Windows;
using System.Windows.Controls;

namespace DranoVan.Windows.Controls
{
    public class PinButton : CheckBox
    {
        static PinButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PinButton), new FrameworkPropertyMetadata(typeof(PinButton)));
        }
    }
}
