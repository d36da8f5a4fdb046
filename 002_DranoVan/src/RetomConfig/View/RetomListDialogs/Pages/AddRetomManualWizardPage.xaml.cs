/*
 * Code-behind for a wizard page that owns its view model, creates it in the constructor and keeps
 * the view model's IsEnabledEditRetom flag matched to the page's dependency property of the same
 * name, both at construction and on each later change.
 */
using RetDriver.Info;
using DranoVan.RetomConfig.Base;
using System.Windows.Controls;
using System.Windows;
using DranoVan.Windows.Controls;
using IP = System.Net.IPAddress;
using System.Net;

namespace DranoVan.RetomConfig.View.RetomListDialogs.Pages
{
    /// <summary>
    /// Interaction logic for AddRetomManualWizardPage.xaml
    /// </summary>
    public partial class AddRetomManualWizardPage
    {       
        /// <summary>
        /// Registered without metadata, so it defaults to null and has no change callback, and the
        /// view model is not told when it changes.
        /// </summary>
        public static readonly DependencyProperty SelectedDeviceProperty = DependencyProperty.Register("SelectedDevice", typeof(Retom), typeof(AddRetomManualWizardPage));

        
        public static readonly DependencyProperty IsEnabledEditRetomProperty =  DependencyProperty.Register("IsEnabledEditRetom",typeof(bool),typeof(AddRetomManualWizardPage), 
                                                                                                             new PropertyMetadata(true,IsEnabledEditRetomPropertyChangedCallback));


        private readonly AddRetomManualWizardPageVM _view_model;
        public AddRetomManualWizardPageVM ViewModel { get { return _view_model; } }

        public Retom SelectedDevice
        {
            get { return (Retom)GetValue(SelectedDeviceProperty); }
            set { SetValue(SelectedDeviceProperty, value); }
        }
        public bool IsEnabledEditRetom
        {
            get { return (bool)GetValue(IsEnabledEditRetomProperty); }
            set { SetValue(IsEnabledEditRetomProperty, value); }
        }

        


        public AddRetomManualWizardPage()
        {
            // Copies the property's current value, the registered default true unless already set,
            // and later changes reach the view model through the callback below.
            _view_model = new AddRetomManualWizardPageVM()
            {
                Parent = this,
                IsEnabledEditRetom = IsEnabledEditRetom
            };
            InitializeComponent();
        }


        static void IsEnabledEditRetomPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var page = d as AddRetomManualWizardPage;
            // Returns early when d is not this page type or the view model is not yet assigned.
            if (page == null || page.ViewModel == null) return;
            page.ViewModel.IsEnabledEditRetom = (bool)e.NewValue;
        }



    }
}
