using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace DranoVan.Themes
{
    /// <summary>
    /// Класс определения поведения свойства <see cref="SolidColorBrush"/>
    /// </summary>
    public class SolidColorBrushBehavior : Behavior<SolidColorBrush>
    {

        #region DependencyProperties
        /// <summary>
        /// The <see cref="Color"/> dependency property's name.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color?), typeof(SolidColorBrushBehavior),
            new FrameworkPropertyMetadata(null,
                new PropertyChangedCallback(OnColorPropertyChanged)));

        /// <summary>
        /// Gets or sets the value of the <see cref="Color"/> property.
        /// This is a dependency property.
        /// </summary>
        public Color? Color
        {
            get { return (Color?)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// Handles changes to the <see cref="Color"/> property.
        /// </summary>
        private static void OnColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = d as SolidColorBrushBehavior;
            // Changes made before the behavior is attached are not applied here; OnAttached reads
            // the current values instead.
            if (target == null || target.AssociatedObject == null)
                return;

            if (e.NewValue != null)
                target.AssociatedObject.Color = (Color)e.NewValue;
            else
            {
                // Clearing Color falls back to DefaultColor. If neither is set, the brush keeps
                // its last colour.
                if (target.DefaultColor.HasValue)
                    target.AssociatedObject.Color = target.DefaultColor.Value;
            }
        }

        /// <summary>
        /// The <see cref="DefaultColor"/> dependency property's name.
        /// </summary>
        public static readonly DependencyProperty DefaultColorProperty = DependencyProperty.Register("DefaultColor", typeof(Color?), typeof(SolidColorBrushBehavior),
            new FrameworkPropertyMetadata(null,
                new PropertyChangedCallback(OnDefaultColorPropertyChanged)));

        /// <summary>
        /// Gets or sets the value of the <see cref="DefaultColor"/> property.
        /// This is a dependency property.
        /// </summary>
        public Color? DefaultColor
        {
            get => (Color?)GetValue(DefaultColorProperty);
            set => SetValue(DefaultColorProperty, value);
        }

        /// <summary>
        /// Handles changes to the <see cref="DefaultColor"/> property.
        /// </summary>
        private static void OnDefaultColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = d as SolidColorBrushBehavior;
            if (target == null || target.AssociatedObject == null)
                return;

            if (e.NewValue != null && !target.Color.HasValue)
                target.AssociatedObject.Color = (Color)e.NewValue;
        }
        #endregion

        /// <summary>
        /// Color takes priority over DefaultColor. With neither set, the brush keeps the colour it
        /// was declared with.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            // Set current color
            if (Color.HasValue)
                AssociatedObject.Color = Color.Value;
            else
            {
                if (DefaultColor.HasValue)
                    AssociatedObject.Color = DefaultColor.Value;
            }
        }


    }
}
