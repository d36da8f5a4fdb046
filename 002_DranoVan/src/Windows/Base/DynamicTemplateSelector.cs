using System;
using System.Windows;
using System.Windows.Controls;

namespace DranoVan.Windows.Base
{
    /// <summary>
    /// Matches the item against the attached Templates list in order, and the first match wins.
    /// Type entries match instances of that type or its subtypes; other entries match through
    /// Equals.
    /// </summary>
    public class DynamicTemplateSelector : DataTemplateSelector
    {

        #region properties

        /// <summary>
        /// Templates Attached property
        /// </summary>
        public static readonly DependencyProperty TemplatesProperty =
            DependencyProperty.RegisterAttached("Templates", typeof(TemplateCollection), typeof(DynamicTemplateSelector),
                                                new FrameworkPropertyMetadata(null,
                                                                              FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Read the Templates property
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static TemplateCollection GetTemplates(UIElement element)
        {
            // Templates inherits down the tree, so setting it on a parent applies to its
            // descendants. Elements with no set or inherited value get a new collection of
            // their own on first read.
            var collection = (TemplateCollection)element.GetValue(TemplatesProperty);
            if (collection == null)
            {
                collection = new TemplateCollection();
                element.SetValue(TemplatesProperty, collection);
            }
            return collection;
        }

        /// <summary>
        /// Set the Templates property
        /// </summary>
        /// <param name="element"></param>
        /// <param name="collection"></param>
        public static void SetTemplates(UIElement element, TemplateCollection collection)
        {
            element.SetValue(TemplatesProperty, collection);
        }

        /// <summary>
        /// Data Attached Property
        /// <remarks>
        /// with Inherits option in order to set the data property on a higher level element
        /// </remarks>
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.RegisterAttached("Data", typeof(object), typeof(DynamicTemplateSelector),
                                                new FrameworkPropertyMetadata(null,
                                                                              FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(OnDataPropertyChangedCallback)));
        
        /// <summary>
        /// Read data Attached property
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static object GetData(UIElement element)
        {
            return element.GetValue(DataProperty);
        }

        /// <summary>
        /// Set the Data Attached property
        /// </summary>
        /// <param name="element"></param>
        /// <param name="value"></param>
        public static void SetData(UIElement element, object value)
        {
            element.SetValue(DataProperty, value);
        }

        /// <summary>
        /// Data property has changed so redetermine the templates
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        public static void OnDataPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only ContentControls that already have a ContentTemplateSelector are refreshed. The
            // selector is rerun with the new Data value rather than the Content.
            var ctrl = d as ContentControl;

            if (ctrl != null && ctrl.ContentTemplateSelector != null)
                ctrl.ContentTemplate = ctrl.ContentTemplateSelector.SelectTemplate(e.NewValue, ctrl);
        }

        #endregion



        /// <summary>
        /// Select a template based on the Attached properties
        /// </summary>
        /// <param name="item"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Priority 1 - Attached Data property
            if (!(container is UIElement))
                return base.SelectTemplate(item, container);

            // Data set on the container or inherited from an ancestor replaces the content item
            // for matching.
            var data = GetData(container as UIElement);
            if (data != null && data != DependencyProperty.UnsetValue)
                item = data;

            // Priority 2 - Attached Templates property
            TemplateCollection templates = (TemplateCollection)((UIElement)container).GetValue(TemplatesProperty);

            // The base result is not returned here. An empty collection falls through the loop to
            // the final base call.
            if (templates == null || templates.Count == 0)
                base.SelectTemplate(item, container);

            if (templates != null)
            {
                foreach (var template in templates)
                {
                    // A null item matches no Type entry, because IsInstanceOfType returns false
                    // for null.
                    if (template.Value is Type)
                    {
                        if (((Type)template.Value).IsInstanceOfType(item))
                            return template.DataTemplate;
                    }
                    else
                    {
                        // Enum values and strings match here by value rather than by reference.
                        if (template.Value.Equals(item))
                            return template.DataTemplate;
                    }
                }
            }

            // Reached when nothing matches. The base selector returns null, so the default content
            // presentation applies.
            return base.SelectTemplate(item, container);
        }
    }
}
