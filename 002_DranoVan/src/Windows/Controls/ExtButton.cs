/*
 * Button that, when IsWindowClosed is true, closes the window containing it after the normal click
 * processing in base.OnClick has run.
 */
using System.Windows;
using System.Windows.Controls;

namespace DranoVan.Windows.Controls
{
    public class ExtButton : Button
    {
        public static readonly DependencyProperty IsWindowClosedProperty = DependencyProperty.Register("IsWindowClosed", typeof(bool), typeof(ExtButton));

        public bool IsWindowClosed
        {
            get => (bool)GetValue(IsWindowClosedProperty);
            set => SetValue(IsWindowClosedProperty, value);
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (IsWindowClosed)
            {
                var window = Window.GetWindow(this);
                // GetWindow returns null outside a window, and then nothing is closed.
                window?.Close();
            }
        }
    }
}
