/*
 * Code-behind for the device search page. It owns a RetomSearchWizardPageVM whose Parent is this
 * page, and shows that view model's DeviceList through WorkingDeviceList. The search starts each
 * time the page becomes visible and stops each time it is hidden. SelectedDevice and
 * AddDeviceManually are dependency properties for the page's bindings.
 */
using System.Collections.Generic;
using RetDriver.Info;
using Xceed.Wpf.Toolkit;
using System.Windows.Controls;
using System.Windows;
using CalvaZa.Tools.Linq;
using RetDriver.Info.Find;
using System.Windows.Input;

namespace DranoVan.RetomConfig.View.RetomListDialogs.Pages
{
	/// <summary>
	/// Логика взаимодействия для RetomSearchWizardPage.xaml
	/// </summary>
	public partial class RetomSearchWizardPage : WizardPage
	{
		#region SelectedDevice

		public Retom SelectedDevice
		{
			get { return (Retom)GetValue( SelectedDeviceProperty ); }
			set { SetValue( SelectedDeviceProperty, value ); }
		}

		public static readonly DependencyProperty SelectedDeviceProperty =
			DependencyProperty.Register( "SelectedDevice", typeof( Retom ), typeof( RetomSearchWizardPage ) );

		#endregion

		#region WorkingDeviceList

		public IEnumerable<Retom> WorkingDeviceList
		{
			get { return (IEnumerable<Retom>)GetValue( WorkingDeviceListProperty ); }
			set { SetValue( WorkingDeviceListProperty, value ); }
		}

		public static readonly DependencyProperty WorkingDeviceListProperty =
			DependencyProperty.Register( "WorkingDeviceList", 
										typeof( IEnumerable<Retom> ), 
										typeof( RetomSearchWizardPage ) );

		#endregion

		#region AddDeviceManual

		public ICommand AddDeviceManually
		{
			get { return (ICommand)GetValue( AddDeviceManualProperty ); }
			set { SetValue( AddDeviceManualProperty, value ); }
		}

		/// <summary>
		/// The property is registered under the name AddDeviceManually, which differs from the
		/// field name, so bindings must use AddDeviceManually.
		/// </summary>
		public static readonly DependencyProperty AddDeviceManualProperty =
			DependencyProperty.Register( "AddDeviceManually", 
										 typeof( System.Windows.Input.ICommand ), 
										 typeof( RetomSearchWizardPage ) );

		#endregion

		public RetomSearchWizardPageVM ViewModel
		{ 
			get{ return _view_model; } 
		}
		private readonly RetomSearchWizardPageVM _view_model = null;

		public RetomSearchWizardPage()
		{
			// The view model and WorkingDeviceList are set before InitializeComponent, so the list
			// is already in place when the XAML loads. The visibility handler is attached in the
			// same way.
			_view_model = new RetomSearchWizardPageVM() { Parent = this };
			// The page lists the devices that the view model finds.
			WorkingDeviceList = _view_model.DeviceList;
			IsVisibleChanged += RetomSearchWizardPage_IsVisibleChanged;
			InitializeComponent();
        }

		#region Implementation

		/// <summary>
		/// Fires on every visibility change, so moving back and forth through the wizard restarts
		/// the search each time the page is shown.
		/// </summary>
		private void RetomSearchWizardPage_IsVisibleChanged( object sender, DependencyPropertyChangedEventArgs e )
		{
			bool value = (bool)e.NewValue;
			if( value )
				StartDeviceFind();
			else
				StopDeviceFind();
		}

		private void StartDeviceFind()
		{
			_view_model.StartDeviceFind();
		}

		private void StopDeviceFind()
		{
			_view_model.StopDeviceFind();
		}

		#endregion
	}
}
