/*
 * Button for a digital output whose IsOpened and IsClosed properties are kept as opposites, plus
 * an IsReadOnly flag that has no change callback. Each change callback flips the partner property
 * whenever it would otherwise equal the new value. The static constructor registers the three
 * properties and points the default style key at this type, so the button's look comes from a
 * style declared for DigitalOutputButton.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DranoVan.Windows.Controls
{
    public class DigitalOutputButton : Button
    {
        static DigitalOutputButton()
        {
            // The defaults, IsOpened true and IsClosed false, already satisfy the opposite rule.
            IsOpenedProperty = DependencyProperty.Register("IsOpened", typeof(bool), typeof(DigitalOutputButton), new FrameworkPropertyMetadata(true, OnIsOpenedPropertyChange));
            IsClosedProperty = DependencyProperty.Register("IsClosed", typeof(bool), typeof(DigitalOutputButton), new FrameworkPropertyMetadata(false, OnIsClosedPropertyChange));
            IsRedonlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(DigitalOutputButton), new FrameworkPropertyMetadata(false));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DigitalOutputButton), new FrameworkPropertyMetadata(typeof(DigitalOutputButton)));
        }

        [Description("Состояние выхода")]
        public static readonly DependencyProperty IsOpenedProperty;

        public bool IsOpened
        {
            get { return (bool)GetValue(IsOpenedProperty); }
            set { SetValue(IsOpenedProperty, value); }
        }

        /// <summary>
        /// Trace: setting IsOpened to false finds IsClosed false, which is equal, so IsClosed is
        /// set to true. That callback then finds IsOpened false, which is not equal to true, and
        /// stops. The pair settles after one hop.
        /// </summary>
        private static void OnIsOpenedPropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is DigitalOutputButton vd)) return;
            if (vd.IsClosed == (bool)e.NewValue) vd.IsClosed = !(bool)e.NewValue;
        }

        [Description("Состояние выхода")]
        public static readonly DependencyProperty IsClosedProperty;

        public bool IsClosed
        {
            get { return (bool)GetValue(IsClosedProperty); }
            set { SetValue(IsClosedProperty, value); }
        }

        /// <summary>
        /// Mirror of the IsOpened callback: setting IsClosed to true forces IsOpened to false.
        /// </summary>
        private static void OnIsClosedPropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is DigitalOutputButton vd)) return;
            if (vd.IsOpened == (bool)e.NewValue) vd.IsOpened = !(bool)e.NewValue;
        }

        [Description("Read Only Mode")]
        public static readonly DependencyProperty IsRedonlyProperty;

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsRedonlyProperty); }
            set { SetValue(IsRedonlyProperty, value); }
        }
    }
}
