/*
 * Window that, after XAML setup, puts keyboard focus in textEdit once it has loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DradaFen
{
    /// <summary>
    /// Interaction logic for wndEdit.xaml
    /// </summary>
    public partial class wndEdit : Window
    {
        public wndEdit()
        {
            InitializeComponent();
        }

        void Window_Loaded(Object sender, RoutedEventArgs e)
        {
            // Lets the user type into textEdit straight away, without clicking it first.
            textEdit.Focus();
        }
    }
}
