/*
 * Code-behind for the reset-association wizard page. Its dependency properties Device, IsOK,
 * Command and Expression connect the XAML bindings with ResetAssociationWizardPageVM, which stores
 * itself in ViewModel when the page is entered.
 */
using System;
using RetDriver.Info;
using RetDriver.Info.Base;
using Xceed.Wpf.Toolkit;
using System.Windows;
using System.Windows.Input;
using DranoVan.Windows.Controls;

namespace DranoVan.RetomConfig.View.RetomListDialogs.Pages
{
	/// <summary>
	/// Логика взаимодействия для ResetAssociationWizardPage.xaml
	/// </summary>
	public partial class ResetAssociationWizardPage : WizardPage
	{
	    #region Device

	    public Retom Device
	    {
	        get { return (Retom)GetValue( DeviceProperty ); }
	        set { SetValue( DeviceProperty, value ); }
	    }

	    public static readonly DependencyProperty DeviceProperty =
	        DependencyProperty.Register("Device", typeof(Retom), typeof(ResetAssociationWizardPage));

	    #endregion

		public bool IsOK
		{
			// The view model sets this on the UI thread just before executing Command: true when
			// the device reported its association cleared, false otherwise. It is false by
			// default.
			get { return (bool)GetValue( IsOKProperty ); }
			set { SetValue( IsOKProperty, value ); }
		}

		public static readonly DependencyProperty IsOKProperty =
				DependencyProperty.Register( "IsOK", typeof( bool ), typeof( ResetAssociationWizardPage ) );

		public ICommand Command
		{
			get { return (ICommand)GetValue( CommandProperty ); }
			set { SetValue( CommandProperty, value ); }
		}

		public static readonly DependencyProperty CommandProperty =
				DependencyProperty.Register( "Command", typeof( ICommand ), typeof( ResetAssociationWizardPage ) );

		public Exception Expression
		{
			get { return (Exception)GetValue( ExpressionProperty ); }
			set { SetValue( ExpressionProperty, value ); }
		}

		public static readonly DependencyProperty ExpressionProperty =
				DependencyProperty.Register( "Expression", typeof( Exception ), typeof( ResetAssociationWizardPage ) );

		/// <summary>
		/// Null until the view model's WizzardPage_Enter runs, so Reload does nothing before the
		/// page has been entered once.
		/// </summary>
		internal ResetAssociationWizardPageVM ViewModel { get; set; }

		public ResetAssociationWizardPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Reload makes the view model stop its current wait and start a new one.
		/// </summary>
		public void Reload()
		{
			if( ViewModel != null )
				ViewModel.Reload();
		}
	}
}
