/*
 * Declares the wizard page for changing a device's IP settings as bindable dependency properties.
 * They hold the device, the outcome, the command to run, the exception, and the new address, mask
 * and gateway. Reload passes through to the page's view model when one has been assigned and does
 * nothing otherwise.
 */
using RetDriver.Info;
using RetDriver.Info.Find;
using DranoVan.RetomConfig.Resources;
using DranoVan.RetomConfig.ViewModel.RetomListDialogs;
using DranoVan.Windows.Base;
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;

namespace DranoVan.RetomConfig.View.RetomListDialogs.Pages
{
    /// <summary>
    /// Interaction logic for ChangeIPAddressWizardPage.xaml
    /// </summary>
    public partial class ChangeIPAddressWizardPage : WizardPage
    {
        #region DependencyProperties

        public static readonly DependencyProperty DeviceProperty = DependencyProperty.Register("Device", typeof(Retom),
        typeof(ChangeIPAddressWizardPage));
        /// <summary>
        /// A plain bool here, so unlike the association page there is no third state for a declined
        /// step; the registered default is false.
        /// </summary>
        public static readonly DependencyProperty IsOKProperty = DependencyProperty.Register("IsOK", typeof(bool),
        typeof(ChangeIPAddressWizardPage));
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand),
        typeof(ChangeIPAddressWizardPage));
        /// <summary>
        /// Carries the exception that ended the change, if any.
        /// </summary>
        public static readonly DependencyProperty ExpressionProperty = DependencyProperty.Register("Expression", typeof(Exception),
        typeof(ChangeIPAddressWizardPage));
        /// <summary>
        /// The address, mask and gateway are each held as an IPAddress object rather than text, so
        /// any value stored here is already a parsed address.
        /// </summary>
        public static readonly DependencyProperty NewIPAddressProperty = DependencyProperty.Register("NewIPAddress", typeof(IPAddress), typeof(ChangeIPAddressWizardPage));
        public static readonly DependencyProperty NewMaskProperty = DependencyProperty.Register("NewMask",
        typeof(IPAddress), typeof(ChangeIPAddressWizardPage));
        public static readonly DependencyProperty NewGatewayProperty = DependencyProperty.Register("NewGateway", typeof(IPAddress), typeof(ChangeIPAddressWizardPage));

        #endregion

        #region Properties

        public Retom Device
        {
            get { return (Retom)GetValue(DeviceProperty); }
            set { SetValue(DeviceProperty, value); }
        }

        public bool IsOK
        {
            get { return (bool)GetValue(IsOKProperty); }
            set { SetValue(IsOKProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public Exception Expression
        {
            get { return (Exception)GetValue(ExpressionProperty); }
            set { SetValue(ExpressionProperty, value); }
        }

        public IPAddress NewIPAddress
        {
            get { return (IPAddress)GetValue(NewIPAddressProperty); }
            set { SetValue(NewIPAddressProperty, value); }
        }

        public IPAddress NewMask
        {
            get { return (IPAddress)GetValue(NewMaskProperty); }
            set { SetValue(NewMaskProperty, value); }
        }

        public IPAddress NewGateway
        {
            get { return (IPAddress)GetValue(NewGatewayProperty); }
            set { SetValue(NewGatewayProperty, value); }
        }

        /// <summary>
        /// Stays null until something assigns it, and Reload does nothing while it is null.
        /// </summary>
        internal ChangeIPAddressWizardPageVM ViewModel { get; set; }

        #endregion

        public ChangeIPAddressWizardPage()
        {
            InitializeComponent();
        }

        public void Reload()
        {
            if (ViewModel != null)
                ViewModel.Reload();
        }
    }
}
