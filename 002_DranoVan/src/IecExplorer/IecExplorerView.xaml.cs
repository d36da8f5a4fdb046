using System.Windows;

namespace DranoVan.IecExplorer
{
    /// <summary>
    /// Interaction logic for IecExplorerView.xaml
    /// </summary>
    public partial class IecExplorerView : Window
    {
        public IecExplorerView()
        {
            // InitializeComponent loads the XAML layout; named elements are null before it runs.
            InitializeComponent();
        }
    }
}
