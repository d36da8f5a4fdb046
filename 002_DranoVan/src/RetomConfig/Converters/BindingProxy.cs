using System.Windows;

namespace DranoVan.RetomConfig.Converters
{
    /// <summary>
    /// This class is used to overcome the limitations of DataGrid DataContext binding (I guess
    /// the DataContext property does not inherit down the tree like other classes). 
    /// </summary>
    public class BindingProxy : Freezable
    {
        /// <summary>
        /// Freezable needs this factory so WPF can clone the proxy.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        #region Data

        /// <summary>
        /// Bound in resources so elements outside the visual tree, such as DataGrid columns, can
        /// reach the outer DataContext through Data.
        /// </summary>
        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy));

        #endregion
    }
}
