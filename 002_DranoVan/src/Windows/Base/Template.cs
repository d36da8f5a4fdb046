using System.Windows;
using System.Windows.Controls;

namespace DranoVan.Windows.Base
{
    /// <summary>
    /// Holds a value and a template for that object.
    /// </summary>
    public class Template : DependencyObject
    {
        /// <summary>
        /// The Value the template represents.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(Template));

        /// <summary>
        /// The template to apply, when the value represented matches the element data.
        /// </summary>
        public static readonly DependencyProperty DataTemplateProperty =
            DependencyProperty.Register("DataTemplate", typeof(DataTemplate), typeof(Template));


        /// <summary>
        /// The Value the template represents.
        /// </summary>
        public object Value
        {
            // DynamicTemplateSelector treats a Type here as matching instances of it or derived
            // types. Any other value is matched with Equals.
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// The template to apply, when the value represented matches the element data.
        /// </summary>
        public DataTemplate DataTemplate
        {
            // A null DataTemplate still counts as a match. The selector then returns null without
            // trying later entries.
            get { return (DataTemplate)GetValue(DataTemplateProperty); }
            set { SetValue(DataTemplateProperty, value); }
        }
    }
}
