/*
 * A WPF status control that passes each new value of its Retom dependency property on to the
 * RetomChanelsStatusViewModel held in its DataContext, which is where the value is actually used.
 */
using System.Windows;
using DranoVan.DockingControl;
using DranoVan.StatusBar.ViewModel;
using RetDriver.Info;

namespace DranoVan.StatusBar
{
	/// <summary>
	/// Логика взаимодействия для RetomChanelsStatus.xaml
	/// </summary>
	public partial class RetomChanelsStatus : LocalizationControl
	{
		#region DependencyProperty

		/// <summary>
		/// The default is null, and the callback runs only when the stored value changes.
		/// </summary>
		public static readonly DependencyProperty RetomProperty =
			DependencyProperty.Register("Retom",
			typeof(Retom), typeof(RetomChanelsStatus), new FrameworkPropertyMetadata(null,
			new PropertyChangedCallback(OnRetomPropertyChanged)));


		private static void OnRetomPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			RetomChanelsStatus controle = source as RetomChanelsStatus;
			if (controle == null)
				return;

			// If the DataContext is not that view model, the change is dropped silently and is not
			// passed on later.
			if (controle.DataContext == null)
				return;

			RetomChanelsStatusViewModel vm = controle.DataContext as RetomChanelsStatusViewModel;
			if (vm == null)
				return;

			vm.Retom = e.NewValue as Retom;
		}


		public Retom Retom
		{
			get { return (Retom)GetValue(RetomProperty); }
			set { SetValue(RetomProperty, value); }
		}



		#endregion DependencyProperty

		#region Construction

		public RetomChanelsStatus()
		{
			InitializeComponent();
		}

		#endregion Construction
	}
}
