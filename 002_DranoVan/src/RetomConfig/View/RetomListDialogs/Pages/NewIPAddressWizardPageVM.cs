/*
 * View model for a wizard page that chooses a new IPv4 address for the selected device. When the
 * page is entered, the view model registers itself with its NewIPAddressWizardPage and clears
 * IsOK. DoFindIPAddress then shows a modal waiting popup while a worker thread searches for the
 * device through every finder plugin. The first Ethernet reply from the device gives the client
 * address and mask. Addresses after that client address are probed one by one, and the first one
 * that gets an accepted probe status fills NewIPAddress, NewMask and NewGateway. On success the
 * results and IsOK are copied to the page and Command runs. Leaving the page sets _stop_wait,
 * which ends the worker's wait, and DoFindIPAddress then returns without showing any message.
 */
using System;
using System.Linq;
using System.Threading;
using System.Net;
using CalvaZa.Tools.Linq;
using RetDriver;
using RetDriver.Info.Base;
using RetDriver.Info.Find;
using DranoVan.RetomConfig.Base;
using DranoVan.RetomConfig.Resources;
using DranoVan.Windows.Base;
using DranoVan.Windows.Controls;
using DranoVan.Windows.Core;
using System.Windows;
using MessageBox = DranoVan.Windows.Core.MessageBox;

namespace DranoVan.RetomConfig.View.RetomListDialogs.Pages
{
	/// <summary>
	/// When Parent is a NewIPAddressWizardPage, IsAutoIPAddress, IsOK and the address values are
	/// mirrored into that page.
	/// </summary>
	public class NewIPAddressWizardPageVM : ViewModelBase
	{
		#region Properties & Fields

		public RetDriver.Info.Retom Device
		{
			get { return _device; }
			set
			{
				if( _device == value )
					return;

				_device = value;
				RaisePropertyChanged( nameof( Device ) );
			}
		}

		public RelayCommand Command
		{
			get { return _command; }
			set
			{
				if( _command == value )
					return;
				_command = value;
				RaisePropertyChanged( nameof( Command ) );
			}
		}

		public bool IsAutoIPAddress
		{
			get { return _is_auto_ip_address; }
			set
			{
				// The value is pushed to the page only when the page holds a different one, so if
				// the page pushes the value back, the change stops at this check.
				if( _is_auto_ip_address != value )
				{
					_is_auto_ip_address = value;

					NewIPAddressWizardPage page = Parent as NewIPAddressWizardPage;
					if( page != null && page.IsAutoIPAddress != _is_auto_ip_address )
						page.IsAutoIPAddress = IsAutoIPAddress;

					RaisePropertyChanged( nameof( IsAutoIPAddress ) );
				}
			}
		}

		public IPAddress NewIPAddress
		{
			get { return _new_ip_address; }
			set
			{
				if( _new_ip_address != value )
				{
					_new_ip_address = value;

					// IsOK is set to true only in manual mode and only once both address and mask
					// are set; these setters never clear it. Example: with IsAutoIPAddress false
					// and NewMask already set, assigning NewIPAddress makes IsOK true.
					if( !IsAutoIPAddress && NewMask != null  )
						IsOK = true;

					RaisePropertyChanged( nameof( NewIPAddress ) );
				}
			}
		}

		public IPAddress NewMask
		{
			get { return _new_mask; }
			set
			{
				if( _new_mask != value )
				{
					_new_mask = value;
					if( !IsAutoIPAddress && NewIPAddress != null )
						IsOK = true;

					RaisePropertyChanged( nameof( NewMask ) );
				}
			}
		}

		public IPAddress NewGateway
		{
			get { return _new_gateway; }
			set
			{
				if( _new_gateway != value )
				{
					_new_gateway = value;
					RaisePropertyChanged( nameof( NewGateway ) );
				}
			}
		}

		public bool IsOK
		{
			get { return _is_ok; }
			set
			{
				if( _is_ok != value )
				{
					_is_ok = value;

					NewIPAddressWizardPage page = Parent as NewIPAddressWizardPage;
					if( page != null && page.IsOK != _is_ok )
						page.IsOK = _is_ok;

					RaisePropertyChanged( nameof( IsOK ) );
				}
			}
		}

		public Exception Exception
		{
			get { return _exception; }
			set
			{
				if( _exception == value )
					return;

				_exception = value;
				RaisePropertyChanged( nameof( Exception ) );
			}
		}

		private RetDriver.Info.Retom _device;
		private RelayCommand _command;
		private Exception _exception;
		/// <summary>
		/// Reset on entering the page and set on leaving it. The search worker waits on it, and
		/// DoFindIPAddress checks it after the popup closes to tell whether the user left.
		/// </summary>
		private readonly ManualResetEvent _stop_wait = new ManualResetEvent(false);
		private bool _is_auto_ip_address = true;
		private IPAddress _new_ip_address = null;
		private IPAddress _new_mask = null;
		private IPAddress _new_gateway = null;
		/// <summary>
		/// Starts true, but WizzardPage_Enter sets it to false.
		/// </summary>
		private bool _is_ok = true;
		/// <summary>
		/// Taken both by the reply handler's match check and by the unsubscription in the search
		/// worker's finally block, so these two never run at the same time.
		/// </summary>
		private readonly object _locker = new object();

		#endregion

		#region Implementation ITab

		public void WizzardPage_Enter( object sender, RoutedEventArgs e )
		{
			_stop_wait.Reset();

			if( Parent is NewIPAddressWizardPage )
				( (NewIPAddressWizardPage)Parent ).ViewModel = this;
			IsOK = false;
		}


		/// <summary>
		/// Publishes whatever address, mask and gateway are currently held, including null when
		/// nothing was found.
		/// </summary>
		public void WizzardPage_Leave( object sender, RoutedEventArgs e )
		{
			_stop_wait.Set();

			var page = Parent as NewIPAddressWizardPage;
			if( page != null )
			{
				page.NewIPAddress = NewIPAddress;
				page.NewMask = NewMask;
				page.NewGateway = NewGateway;
			}
		}

		public void GetNewIPAddress_Click( object sender, RoutedEventArgs e )
		{
			DoFindIPAddress();
		}

		public void DoFindIPAddress()
		{
			// With no finder plugins the method returns at once: no popup is shown and no message
			// appears.
			if( FinderPlugin.Instance == null || !FinderPlugin.Instance.FinderPlugins.Any() )
				return;

			// wait_counter counts the plugin searches still running; each completion event
			// decrements it, and reaching zero releases wait_find_complete.
			AutoResetEvent wait_find_complete = new AutoResetEvent( false );
			int wait_counter = 0;
			object wait_locker = new object();
			bool isRetomFindIPAddressEventFire = false;
			var retomFindEvent = new ManualResetEvent(false);
			var addressFindEvent = new ManualResetEvent(false);
			bool isAddressFound = false;
			EventHandler RetomFindComplite = ( s, e ) =>
			{
				lock( wait_locker )
				{
					wait_counter--;

					if( wait_counter == 0 )
						wait_find_complete.Set();
				}
			};

			EventHandler<RetomSearchEventHandlerArg> RetomFindEvent = ( s2, e2 ) =>
			{
				// Only replies from the selected device's type and serial number over Ethernet are
				// used. Every such reply sets retomFindEvent, but only the first one goes on to
				// the address search.
				lock( _locker )
				{
					if( Device == null )
						return;
					if( e2.RetomType == Device.Type && e2.RetomSN == Device.RetomSN && e2.Connection == ConnectTypeEnum.ETHERNET )
					{
						retomFindEvent.Set();
						if( isRetomFindIPAddressEventFire )
							return;
						isRetomFindIPAddressEventFire = true;
					}
					else
						return;
				}

				// Without a client address or mask, the handler signals completion with
				// isAddressFound still false, so the caller shows the not-found error.
				if( e2.PingReplay.ClientIPAddress == null || e2.PingReplay.ClientNetMask == null )
				{
					addressFindEvent.Set();
					return;
				}

				byte[] newIpAdrress = e2.PingReplay.ClientIPAddress.GetAddressBytes();
				byte[] subnetMask = e2.PingReplay.ClientNetMask.GetAddressBytes();

				// Only 4-byte (IPv4) addresses are walked.
				if( newIpAdrress.Count() != 4 )
				{
					addressFindEvent.Set();
					throw new ArgumentException( "Lengths of IP address and subnet mask do not match." );
				}
				// The candidates repeat once every reachable one was tried, also when the walk
				// does not come back to the client's own address.
				var triedAddresses = new System.Collections.Generic.HashSet<IPAddress>();
				while( true )
				{
					if( newIpAdrress[ 3 ] < 254 )
						newIpAdrress[ 3 ]++;
					else
					{
						newIpAdrress[ 3 ] = 3;
						if( subnetMask[ 2 ] < 255 && ( ( newIpAdrress[ 2 ] + 1 ) & subnetMask[ 2 ] ) == 0 )
							newIpAdrress[ 2 ]++;
					}
					IPAddress newIp = new IPAddress( newIpAdrress );
					if( newIp.Equals( e2.PingReplay.ClientIPAddress ) || !triedAddresses.Add( newIp ) )
					{
						// Invoke blocks the worker until the user closes the message.
						// isAddressFound stays false.
						Dispatcher.Invoke( new Action( () => MessageBox.Show( Parent != null ? Window.GetWindow( Parent as DependencyObject ) : null,
							RetomConfigLocalization.NewIPAddressWizardPageVM.NoFreeIPMessage.GetValue(),
							RetomConfigLocalization.Message.ErrorTitle.GetValue() ,
							MessageBoxButton.OK,
	  MessageBoxImage.Hand ) ) );
						break;
					}

					byte[] macAddr = new byte[ 6 ];
					uint macAddrLen = (uint)macAddr.Length;
					// The address bytes are read in their network order into plain ints for the
					// probe call.
					var destIp = BitConverter.ToInt32( newIp.GetAddressBytes(), 0 );
					var srcIp = BitConverter.ToInt32( e2.PingReplay.ClientIPAddress.GetAddressBytes(), 0 );
					var status = RetomFind.SendARP( destIp, srcIp, macAddr, ref macAddrLen );
					// Either of these two statuses makes the handler take the candidate as the new
					// address. Any other status moves on to the next candidate.
					if( (int)status == 1168/*0x490*/ || status == RetomFind.ARPStatusEnum.ErrorTimeout )
					{
						// The values are applied on the UI thread. In manual mode their setters
						// can also raise IsOK.
						Dispatcher.BeginInvoke( new Action( () =>
						{
							NewIPAddress = newIp;
							NewMask = e2.PingReplay.ClientNetMask;
							NewGateway = e2.PingReplay.ClientGatway;
						} ) );
						isAddressFound = true;
						break;
					}
				}
				// Completion is signalled after the walk whether or not an address was found.
				// DoFindIPAddress reads isAddressFound to tell the two cases apart.
				addressFindEvent.Set();
			};

			addressFindEvent.Reset();
			isRetomFindIPAddressEventFire = false;
			// isFind is overwritten by each search attempt, so the starting value matters only if
			// no attempt completes.
			bool isFind = true;

			// A page resource is used first, with the localized text as the fallback.
			string waitMessage = null;
			if( Parent is FrameworkElement )
				waitMessage = ( (FrameworkElement)Parent ).TryFindResource( "BaseWizard_FindEmptyIPAddress_Waite" ) as string;
			if( string.IsNullOrEmpty( waitMessage ) )
				waitMessage = RetomConfigLocalization.NewIPAddressWizardPageVM.ChangeIPWait.GetValue();

			WaitingPopup waitingPopupWindow = WaitingPopup.ShowMessage( Parent != null ? Window.GetWindow( Parent as DependencyObject ) : null, waitMessage, null );

			Thread findThread = new Thread( () =>
			{
				FinderPlugin.Instance.FinderPlugins.ForEach( plugin =>
				{
					plugin.OnSearchComplite += RetomFindComplite;
					plugin.OnRetomSearchMessageResive += RetomFindEvent;
				} );

				try
				{
					// Up to five rounds. Each round starts every plugin, waits until all of them
					// report completion, then allows 100 ms for a matching reply.
					for( int attempt = 0; attempt < 5; attempt++ )
					{
						FinderPlugin.Instance.FinderPlugins.ForEach( plugin =>
						{
							lock( wait_locker ) { wait_counter++; }

							plugin.StartSearchRetoms();
						} );

						wait_find_complete.WaitOne();
						isFind = retomFindEvent.WaitOne( 100 );
						if( isFind )
							break;
					}

					// When the device was found, the worker waits for either the address walk or
					// the page leave. Index 0 is _stop_wait; returning there still runs the
					// finally block.
					if( isFind && WaitHandle.WaitAny( new WaitHandle[] { _stop_wait, addressFindEvent } ) == 0 )
						return;
				}
				finally
				{
					// Closing the popup ends the ShowDialog call on the UI thread. Unsubscribing
					// under _locker keeps a reply handler from running its match check at the same
					// moment.
					Dispatcher.BeginInvoke( new Action( () => waitingPopupWindow.Close( true ) ) );
					lock( _locker )
					{
						FinderPlugin.Instance.FinderPlugins.ForEach( plugin =>
						{
							plugin.OnSearchComplite -= RetomFindComplite;
							plugin.OnRetomSearchMessageResive -= RetomFindEvent;
						} );
					}
				}
			} );
			findThread.Start();
			// ShowDialog blocks the UI thread until the worker closes the popup.
			waitingPopupWindow.ShowDialog();
			if( findThread.IsAlive )
				findThread.Abort();

			// If the page was left, the result is discarded without any message.
			if( _stop_wait.WaitOne( 1 ) )
				return;

			// The device did not reply in any of the five rounds.
			if( !isFind )
			{
				string errorTitle = null;
				string errorMessage = null;
				if( Parent is FrameworkElement )
				{
					errorTitle = ( (FrameworkElement)Parent ).TryFindResource( "BaseWizard_Error" ) as string;
					errorMessage = ( (FrameworkElement)Parent ).TryFindResource( "BaseWizard_Error_RetomInUnreachable" ) as string;
				}
				if( string.IsNullOrEmpty( errorTitle ) )
					errorTitle = RetomConfigLocalization.Message.ErrorTitle.GetValue();
				if( string.IsNullOrEmpty( errorMessage ) )
					errorMessage = RetomConfigLocalization.NewIPAddressWizardPageVM.NoResponceMessage.GetValue();

				MessageBox.Show(Parent != null ? Window.GetWindow(Parent as DependencyObject) : null,
					errorMessage,
					errorTitle,
					MessageBoxButton.OK,
					MessageBoxImage.Hand);
				retomFindEvent.Reset();
			}
			else if( !addressFindEvent.WaitOne( 100 ) || !isAddressFound )
			{
				// Reached when the address walk did not finish within another 100 ms or ended
				// without a free address.
				string errorTitle = null;
				string errorMessage = null;
				if( Parent is FrameworkElement )
				{
					errorTitle = ( (FrameworkElement)Parent ).TryFindResource( "BaseWizard_Error" ) as string;
					errorMessage = ( (FrameworkElement)Parent ).TryFindResource( "BaseWizard_Error_NotFindEmptyIPAddress" ) as string;
				}
				if( string.IsNullOrEmpty( errorTitle ) )
					errorTitle = RetomConfigLocalization.Message.ErrorTitle.GetValue();
				if( string.IsNullOrEmpty( errorMessage ) )
					errorMessage = RetomConfigLocalization.NewIPAddressWizardPageVM.NoResponceMessage.GetValue();

				MessageBox.Show(Parent != null ? Window.GetWindow(Parent as DependencyObject) : null,
					errorMessage,
					errorTitle,
					MessageBoxButton.OK,
					MessageBoxImage.Hand);
			}
			else
			{
				// On success the page gets the values when it exists; otherwise only the view
				// model's IsOK is raised.
				var page = Parent as NewIPAddressWizardPage;
				if( page != null )
				{
					page.IsOK = true;
					page.NewIPAddress = NewIPAddress;
					page.NewMask = NewMask;
					page.NewGateway = NewGateway;
				}
				else
					IsOK = true;

				// Command receives the page as its parameter, for example to move the wizard on.
				if( Command != null )
					Command.Execute( Parent );
			}
		}

		#endregion

		public override object Parent { get { return base.Parent; } }
	}
}
