/*
 * Freezable record of a Measure factor, a Title and an IsDefault flag, gathered in MeasureList and
 * subclassed to preset the factor.
 */
using System.Windows;

namespace DranoVan.Windows.Controls
{
    public class MeasuringNode : Freezable
    {
        /// <summary>
        /// Freezable calls this to create the blank instance it copies into.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new MeasuringNode();
        }

        public double Measure
        {
            get { return (double)GetValue(MeasureProperty); }
            set { SetValue(MeasureProperty, value); }
        }

        /// <summary>
        /// Defaults to NaN, so a node with no assigned factor yields NaN in any arithmetic.
        /// </summary>
        public static readonly DependencyProperty MeasureProperty = DependencyProperty.Register("Measure", typeof(double), typeof(MeasuringNode), new UIPropertyMetadata(double.NaN));

        public object Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(MeasuringNode), new UIPropertyMetadata(null));

        /// <summary>
        /// Plain CLR property, unlike the other two, so it cannot be a binding target.
        /// </summary>
        public bool IsDefault { get; set; }

    }
}
