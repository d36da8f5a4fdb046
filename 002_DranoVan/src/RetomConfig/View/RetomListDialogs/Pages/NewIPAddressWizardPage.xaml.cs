/*
 * Code-behind for an Xceed Toolkit wizard page that exposes a Retom device, IP-setting choices and
 * a command as dependency properties, so XAML can bind to them. A view model assigned elsewhere
 * does the actual address search, and DoFindIPAddress only forwards to it.
 */
namespace DranoVan.RetomConfig.View.RetomListDialogs.Pages
{
    using System;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using RetDriver.Info;
    using DranoVan.RetomConfig.Base;
    using CalvaZa.Tools.Linq;
    using RetDriver.Info.Find;
    using Xceed.Wpf.Toolkit;

    public partial class NewIPAddressWizardPage : WizardPage
    {
        #region Framework property and dependency property

        /// <summary>
        /// Registered without metadata, so it defaults to null and no change callback runs.
        /// </summary>
        public static readonly DependencyProperty DeviceProperty = DependencyProperty.Register("Device", typeof(RetDriver.Info.Retom), typeof(NewIPAddressWizardPage));

        public RetDriver.Info.Retom Device
        {
            get
            {
                // Bindings and XAML call GetValue and SetValue directly, so logic added to these
                // wrappers would not run for them.
                return (RetDriver.Info.Retom)GetValue(DeviceProperty);
            }
            set
            {
                SetValue(DeviceProperty, value);
            }
        }

        /// <summary>
        /// The value, that set the ip address auto ot manual
        /// </summary>
        public static readonly DependencyProperty IsAutoIPAddressProperty = DependencyProperty.Register("IsAutoIPAddress", typeof(bool), typeof(NewIPAddressWizardPage), new PropertyMetadata(true));
        /// <summary>
        /// This field have link with "IsAutoIPAddressProperty" dependency property
        /// </summary>
        public bool IsAutoIPAddress
        {
            // Defaults to true through the metadata given at registration.
            get
            {
                return (bool)GetValue(IsAutoIPAddressProperty);
            }
            set
            {
                SetValue(IsAutoIPAddressProperty, value);
            }
        }


        /// <summary>
        /// No metadata is given, so the value defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsOKProperty = DependencyProperty.Register("IsOK", typeof(bool), typeof(NewIPAddressWizardPage));
        public bool IsOK
        {
            get
            {
                return (bool)GetValue(IsOKProperty);
            }
            set
            {
                SetValue(IsOKProperty, value);
            }
        }

        /// <summary>
        /// Holds any ICommand; it defaults to null until bound or set.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(NewIPAddressWizardPage));
        public ICommand Command
        {
            get
            {
                return (ICommand)GetValue(CommandProperty);
            }
            set
            {
                SetValue(CommandProperty, value);
            }
        }

        /// <summary>
        /// Typed as Exception and null by default.
        /// </summary>
        public static readonly DependencyProperty ExpressionProperty = DependencyProperty.Register("Expression", typeof(Exception), typeof(NewIPAddressWizardPage));
        public Exception Expression
        {
            get
            {
                return (Exception)GetValue(ExpressionProperty);
            }
            set
            {
                SetValue(ExpressionProperty, value);
            }
        }

        /// <summary>
        /// Like the mask and gateway below, it defaults to null until bound or set.
        /// </summary>
        public static readonly DependencyProperty NewIPAddressProperty = DependencyProperty.Register("NewIPAddress", typeof(IPAddress), typeof(NewIPAddressWizardPage));
        public IPAddress NewIPAddress
        {
            get
            {
                return (IPAddress)GetValue(NewIPAddressProperty);
            }
            set
            {
                SetValue(NewIPAddressProperty, value);
            }
        }

        public static readonly DependencyProperty NewMaskProperty = DependencyProperty.Register("NewMask", typeof(IPAddress), typeof(NewIPAddressWizardPage));
        public IPAddress NewMask
        {
            get
            {
                return (IPAddress)GetValue(NewMaskProperty);
            }
            set
            {
                SetValue(NewMaskProperty, value);
            }
        }

        public static readonly DependencyProperty NewGatewayProperty = DependencyProperty.Register("NewGateway", typeof(IPAddress), typeof(NewIPAddressWizardPage));
        public IPAddress NewGateway
        {
            get
            {
                return (IPAddress)GetValue(NewGatewayProperty);
            }
            set
            {
                SetValue(NewGatewayProperty, value);
            }
        }

        #endregion

        /// <summary>
        /// Stays null until assigned from outside, so DoFindIPAddress does nothing before then.
        /// </summary>
        internal NewIPAddressWizardPageVM ViewModel { get; set; }

        public NewIPAddressWizardPage()
        {
            // Loads the page's XAML half of this partial class.
            InitializeComponent();
        }

        #region Method

        /// <summary>
        /// Forwards to the view model's search and silently skips the call when no view model is
        /// set.
        /// </summary>
        public void DoFindIPAddress() { if(ViewModel != null) ViewModel.DoFindIPAddress(); }

        #endregion
    }
}
