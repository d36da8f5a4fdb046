namespace RetomApp
{
    /// <summary>
    /// The main window: the framework's window (command line, pipe client, language, title,
    /// geometry, key bindings, zoom) around a menu of the view model's commands.
    /// </summary>
    public partial class MainWindow : DranoVan.Windows.MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
