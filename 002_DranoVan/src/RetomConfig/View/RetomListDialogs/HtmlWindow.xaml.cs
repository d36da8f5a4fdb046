using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace DranoVan.RetomConfig.View.RetomListDialogs
{
    /// <summary>
    /// Interaction logic for HtmlWindow.xaml
    /// </summary>
    public partial class HtmlWindow : Window
    {
        /// <summary>
        /// Camp de la cadena a navegar
        /// </summary>
        public static readonly DependencyProperty NavigateStringProperty =
            DependencyProperty.Register("NavigateString", typeof(string), typeof(HtmlWindow),
            new PropertyMetadata(
                            null,                                       //default value
                            NavigateString_PropertyChangedCallback));   //definim callback de PropertyChanged


        /// <summary>
        /// Camp de la url a navegar
        /// </summary>
        public static readonly DependencyProperty NavigateProperty =
            DependencyProperty.Register("Navigate", typeof(Uri), typeof(HtmlWindow),
            new PropertyMetadata(null,  // default value
                        NavigateUri_PropertyChangedCallback));   //definim callback de PropertyChanged


        //event
        public event LoadCompletedEventHandler LoadCompleted;


        /// <summary>
        /// Propietat dependencia de String
        /// </summary>
        public string NavigateString
        {
            get { return (string)GetValue(NavigateStringProperty); }
            set { SetValue(NavigateStringProperty, value); }
        }
        /// <summary>
        /// Propietat dependencia de Uri
        /// </summary>
        public Uri Navigate
        {
            get { return (Uri)GetValue(NavigateProperty); }
            set { SetValue(NavigateProperty, value); }
        }


        /// <summary>
        /// Setting NavigateString or Navigate before InitializeComponent runs leaves myWebBrowser
        /// null, so that value is dropped and only later changes navigate.
        /// </summary>
        public HtmlWindow()
        {
            InitializeComponent();
            // LoadCompleted is re-raised with this window as sender, so handlers never see the
            // WebBrowser control itself.
            myWebBrowser.LoadCompleted += MyWebBrowser_LoadCompleted;
        }

        public void NavigateToStream(Stream stream)
        {
            // The stream is handed straight to the browser; this window never closes or disposes
            // it.
            myWebBrowser.NavigateToStream(stream);
        }

        /// <summary>
        /// Event equivalent al de WebBrowser
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MyWebBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // With no subscribers the browser's event is swallowed here.
            if (LoadCompleted != null)
                LoadCompleted(this, e);
        }


        /// <summary>
        /// Execute a function from the html document
        /// </summary>
        /// <param name="scriptName">The name of the Javascript method to execute.</param>
        /// <param name="args">Parameters that need to be supplied to method.</param>
        /// <returns>Returns the data returned from the function.</returns>
        public Object InvokeScript(string scriptName, params Object[] args)
        {
            // Scripts can only run once a document has loaded; call this after LoadCompleted has
            // fired.
            return myWebBrowser.InvokeScript(scriptName, args);
        }

        /// <summary>
        /// Excecuta una funcio del document html
        /// </summary>
        public Object InvokeScript(string scriptName)
        {
            return myWebBrowser.InvokeScript(scriptName);
        }



        /// <summary>
        /// Callback de la propietat dependencia NavigateStringProperty
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        static void NavigateString_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {            
            // A property callback is static and shared, so the instance comes from d; anything but
            // an HtmlWindow is ignored.
            var htmlWindow = d as HtmlWindow;
            //si la finestra no s'ha creat entrar del definit o el wb encara no s'ha inicialitzat sortim
            if (htmlWindow == null || htmlWindow.myWebBrowser == null)
                return;
            // Setting the same string again raises no change callback, so it does not reload the
            // page.
            htmlWindow.myWebBrowser.NavigateToString((string)e.NewValue);
        }
        
        
        /// <summary>
        /// Callback de la propietat dependencia NavigateProperty
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        static void NavigateUri_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {            
            var htmlWindow = d as HtmlWindow;
            //si la finestra no s'ha creat entrar del definit o el wb encara no s'ha inicialitzat sortim
            if (htmlWindow == null || htmlWindow.myWebBrowser == null)
                return;
            // Both properties navigate the same browser, so whichever was set last decides what is
            // shown.
            htmlWindow.myWebBrowser.Navigate((Uri)e.NewValue);
        }
    }
}
