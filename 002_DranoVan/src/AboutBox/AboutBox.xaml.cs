/*
 * Code-behind for a window that shows application information. The constructor wraps the optional
 * assembly in an AboutBoxViewModel and sets it as DataContext before InitializeComponent, so
 * bindings resolve against it from the start. Each hyperlink handler passes a target to
 * Process.Start and marks the event handled.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
//
using System.Windows;
using System.Windows.Navigation;
//
using DranoVan.Windows;

namespace DranoVan.AboutBox
{
    /// <summary>
    /// Interaction logic for AboutBox.xaml
    /// </summary>
    public partial class AboutBox : RetWindow
    {
        public AboutBox(Assembly assembly = null)
        {
            var viewModel = new AboutBoxViewModel(assembly);
            DataContext = viewModel;
            //
            InitializeComponent();
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Hyperlink_RequestNavigate_web(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void Hyperlink_RequestNavigate_mail(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void Hyperlink_RequestNavigate_eula(object sender, RequestNavigateEventArgs e)
        {
            // Both text files are resolved against the application base directory, not the current
            // working directory, so they must sit next to the executable.
            Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "eula.txt"));
            e.Handled = true;
        }

        private void Hyperlink_RequestNavigate_thirdparty(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "thirdparty.txt"));
            e.Handled = true;
        }
    }
}
