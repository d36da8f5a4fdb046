/*
 * Drives a WPF GradientStop's Color from two bindable nullable properties: Color takes precedence,
 * and DefaultColor is used only while Color is null. The same precedence applies when the behavior
 * attaches and whenever either property changes. Changes made before attachment only update the
 * stored values, which OnAttached then applies.
 */
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace DranoVan.Themes
{
    public class GradientStopBehavior : Behavior<GradientStop>
    {
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Color?), typeof(GradientStopBehavior),
            new FrameworkPropertyMetadata(null, OnColorPropertyChanged));

        public Color? Color
        {
            get { return (Color?)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        private static void OnColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Clearing Color to null falls back to DefaultColor. If that is also null, the stop
            // keeps its last color.
            if (d is GradientStopBehavior item && item.AssociatedObject != null)
            {
                if (e.NewValue != null)
                    item.AssociatedObject.Color = (Color)e.NewValue;
                else if (item.DefaultColor.HasValue)
                    item.AssociatedObject.Color = item.DefaultColor.Value;
            }
        }

        public static readonly DependencyProperty DefaultColorProperty =
            DependencyProperty.Register("DefaultColor", typeof(Color?), typeof(GradientStopBehavior),
            new FrameworkPropertyMetadata(null, OnDefaultColorPropertyChanged));

        public Color? DefaultColor
        {
            get { return (Color?)GetValue(DefaultColorProperty); }
            set { SetValue(DefaultColorProperty, value); }
        }

        private static void OnDefaultColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A new DefaultColor takes effect only while Color is unset. Setting DefaultColor to
            // null leaves the stop unchanged.
            if (d is GradientStopBehavior item && item.AssociatedObject != null && e.NewValue != null && !item.Color.HasValue)
                item.AssociatedObject.Color = (Color)e.NewValue;
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // For example, with Color null and DefaultColor set to Colors.Red, the stop turns red
            // on attach.
            if (Color.HasValue)
                AssociatedObject.Color = Color.Value;
            else if (DefaultColor.HasValue)
                AssociatedObject.Color = DefaultColor.Value;
        }
    }
}
