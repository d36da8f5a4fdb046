/*
 * Window whose wbMain browser shows one local help file; navigation waits until the dispatcher is
 * idle, after the window has been built.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DranoVan.Windows
{
    /// <summary>
    /// Логика взаимодействия для HelpWindow.xaml
    /// </summary>
    public partial class HelpWindow : Window
    {

        public HelpWindow(string filePath)
        {
            DataContext = this;

            InitializeComponent();
            wbMain.Dispatcher.BeginInvoke(
                new Action(() =>
                {

                    // new Uri needs an absolute path; a relative one throws here.
                    wbMain.Navigate(new Uri(filePath));
                }),
                DispatcherPriority.ApplicationIdle);

        }
    }
}
