using DranoVan.Windows;

namespace RetomApp
{
    /// <summary>
    /// The application: SplashApplication shows the splash while the main window loads and
    /// reports unhandled exceptions.
    /// </summary>
    public partial class App : SplashApplication
    {
    }
}
