/*
 * Links a ColorPicker's selection to two bindable nullable colors: Color holds an override and
 * DefaultColor the fallback. On attach and on a change to either property, the picker shows Color
 * if it is set, otherwise DefaultColor. When the picker's selection changes, Color takes the
 * selected value unless that value equals DefaultColor, in which case Color is cleared to null, so
 * picking the default removes the override.
 */
using System.Windows;
using System.Windows.Interactivity;

using System.Windows.Media;
using Xceed.Wpf.Toolkit;

namespace DranoVan.Windows.ViewConfig
{
    public class ColorPickerBehavior : Behavior<ColorPicker>
    {
        public Color? Color
        {
            get { return (Color?)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public static readonly DependencyProperty ColorProperty  =
            DependencyProperty.Register(
                "Color",
                typeof(Color?),
                typeof(ColorPickerBehavior),
                new FrameworkPropertyMetadata(null, OnColorPropertyChanged));
        /// <summary>
        /// Changes made before the behavior is attached are ignored, and OnAttached applies the
        /// current values later. A null Color falls back to DefaultColor, and if both are null the
        /// picker's selection is left unchanged.
        /// </summary>
        private static void OnColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPickerBehavior colorPickerBehavor = d as ColorPickerBehavior;
            if (colorPickerBehavor == null || colorPickerBehavor.AssociatedObject == null)
                return;
            if (e.NewValue != null)
                colorPickerBehavor.AssociatedObject.SelectedColor = (Color)e.NewValue;
            else if (colorPickerBehavor.DefaultColor.HasValue)
                colorPickerBehavor.AssociatedObject.SelectedColor = colorPickerBehavor.DefaultColor.Value;
        }

        public Color? DefaultColor
        {
            get { return (Color?)GetValue(DefaultColorProperty); }
            set { SetValue(DefaultColorProperty, value); }
        }

        public static readonly DependencyProperty DefaultColorProperty =
            DependencyProperty.Register(
                "DefaultColor",
                typeof(Color?),
                typeof(ColorPickerBehavior),
                new FrameworkPropertyMetadata(null, OnDefaultColorPropertyChanged));
        private static void OnDefaultColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPickerBehavior colorPickerBehavor = d as ColorPickerBehavior;
            if (colorPickerBehavor == null || colorPickerBehavor.AssociatedObject == null)
                return;
            // This replaces the picker's selection only when Color holds no override.
            if (e.NewValue != null && !colorPickerBehavor.Color.HasValue)
                colorPickerBehavor.AssociatedObject.SelectedColor = (Color)e.NewValue;
        }

        /// <summary>
        /// Subscribes before pushing the initial color so the picker reports later selection
        /// changes back to Color.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.SelectedColorChanged += AssociatedObject_SelectedColorChanged;
            if (Color.HasValue)
                this.AssociatedObject.SelectedColor = Color.Value;
            else if (DefaultColor.HasValue)
                this.AssociatedObject.SelectedColor = DefaultColor.Value;
        }
        protected override void OnDetaching()
        {
            // Unsubscribing stops a detached picker from writing into this behavior's Color.
            this.AssociatedObject.SelectedColorChanged -= AssociatedObject_SelectedColorChanged;
            base.OnDetaching();
        }
        void AssociatedObject_SelectedColorChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<Color?> e)
        {
            Color? val1 = DefaultColor;
            Color? val2 = this.AssociatedObject.SelectedColor;
            // Nullable != is true when exactly one side is null or both values differ. Example:
            // DefaultColor red and selection red gives a null Color; selection blue gives Color
            // blue; DefaultColor null and selection null gives a null Color. Writing Color then
            // runs OnColorPropertyChanged, which sets SelectedColor to Color or, when Color is
            // null, to DefaultColor.
            if ((val1 != val2) || (val1.HasValue && val2.HasValue && (val1.Value != val2.Value)))
                Color = this.AssociatedObject.SelectedColor;
            else Color = default(Color?);
        }
    }
}
