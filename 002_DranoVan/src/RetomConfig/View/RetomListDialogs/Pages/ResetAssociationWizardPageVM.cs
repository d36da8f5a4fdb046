/*
 * Waits, on page entry, for a search reply showing that the selected device is no longer
 * associated, while Progress counts down from 10 to 0. WizzardPage_Enter starts the worker
 * DoWaitResetAssociation only when none is running. The worker starts a countdown thread,
 * subscribes to every finder plugin, and waits up to two minutes on _stop_wait, which both threads
 * share. A matching reply or WizzardPage_Leave sets that event. The worker then unsubscribes and
 * stops the searches, and reports to the page through Command unless the wait was ended by leaving
 * the page without a match.
 */
using System;
using System.Linq;
using DranoVan.Windows.Base;
using RetDriver.Info;
using System.Threading;
using RetDriver.Info.Find;
using CalvaZa.Tools.Linq;
using DranoVan.RetomConfig.Base;
using System.Windows;
using RetDriver.Info.ViewModel;

namespace DranoVan.RetomConfig.View.RetomListDialogs.Pages
{
	public class ResetAssociationWizardPageVM : ViewModelBase
	{
		private Thread _association_thread = null;
		private Thread _association_wait_thread = null;
		/// <summary>
		/// Setting this ends both the countdown and the two-minute wait. WizzardPage_Enter resets
		/// it before starting a new worker.
		/// </summary>
		private readonly ManualResetEvent _stop_wait = new ManualResetEvent( false );
		private readonly object _lockObject = new object();
		private Retom _device;
		private RelayCommand _command;
		private string _progress;

		#region Property

		public Retom Device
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

		public string Progress
		{
			get { return _progress; }
			set
			{
				if( _progress == value )
					return;

				_progress = value;
				RaisePropertyChanged( nameof( Progress ) );
			}
		}

		#endregion

		#region Implementation of ITab

		public void WizzardPage_Enter( object sender, RoutedEventArgs e )
		{
			if( Parent is ResetAssociationWizardPage )
				( (ResetAssociationWizardPage)Parent ).ViewModel = this;

			Thread association_thread;
			lock( _lockObject )
			{
				association_thread = _association_thread;
			}
			if( association_thread == null )
			{
				_stop_wait.Reset();
				_association_thread = new Thread( DoWaitResetAssociation );
				_association_thread.Start();
			}
		}

		public void WizzardPage_Leave( object sender, RoutedEventArgs e )
		{
			_stop_wait.Set();

			Thread association_thread;
			lock( _lockObject )
			{
				association_thread = _association_thread;
			}
			if( association_thread != null )
			{
				// The worker gets one second to finish before it is aborted.
				if( !association_thread.Join( 1000 ) )
					association_thread.Abort();
				_association_thread = null;
			}
		}

		#endregion

		public void Reload()
		{
			// Stops any running wait before WizzardPage_Enter starts a fresh one.
			WizzardPage_Leave( null, null );
			WizzardPage_Enter( null, null );
		}

		#region Implementation

		private void DoWaitResetAssociation()
		{
			try
			{
				if( _association_wait_thread == null )
				{
					_association_wait_thread = new Thread( WaitAssociation );
					_association_wait_thread.Start();
				}

				var parent = Parent as ResetAssociationWizardPage;
				bool isRetomReset = false;
				bool timeout = false;
				EventHandler<RetomSearchEventHandlerArg> RetomFindEvent = ( s2, e2 ) =>
				{
					lock( _lockObject)
					{
						// A match needs the device's serial number and type and an IsAssociated
						// with no value. The device's own association flag is then cleared to
						// match.
						if(Device!= null && e2.RetomSN == Device.RetomSN && e2.RetomType == Device.Type && !e2.IsAssociated.HasValue )
						{
							((Communication)Device.Communication).IsAssociated = null;
							isRetomReset = true;

							_stop_wait.Set();
						}
					}
				};
				if( FinderPlugin.Instance != null && FinderPlugin.Instance.FinderPlugins.Any() )
				{
					FinderPlugin.Instance.FinderPlugins.ForEach( plugin =>
					{
						plugin.OnRetomSearchMessageResive += RetomFindEvent;
						plugin.StartSearchRetoms();
					} );
					// The result is true when the event was set by a reply or by leaving, and
					// false when the two minutes ran out.
					timeout = _stop_wait.WaitOne( 120*1000 );
					FinderPlugin.Instance.FinderPlugins.ForEach( plugin =>
					{
						plugin.OnRetomSearchMessageResive -= RetomFindEvent;
						plugin.StopSearchRetoms();
					} );
				}

				// Command runs when the wait ran out or the device was reset. With no plugins the
				// wait is skipped, so Command runs at once with IsOK false.
				if( parent != null && (!timeout || isRetomReset ))
				{
					if( Command != null )
						parent.Dispatcher.Invoke( new Action( () =>
						{
							parent.IsOK = isRetomReset;
							Command.Execute( parent );
						} ) );
				}
			}
			finally
			{
				lock( _lockObject )
				{
					_association_thread = null;
				}
			}
		}

		private void WaitAssociation()
		{
			try
			{
				// This gives eleven ticks one second apart. Example: i = 3 reports 30, which
				// ReportProgress shows as "7".
				for( int i = 0; i <= 10; i++ )
				{
					ReportProgress( i*10 );
					if( _stop_wait.WaitOne( 1000 ) )
						return;
				}
			}
			finally
			{
				lock( _lockObject )
				{
					_association_wait_thread = null;
				}
			}
		}

		private void ReportProgress( int progressValue )
		{
			// Converts a percentage into the seconds left: 0 gives "10" and 100 gives "0".
			Progress = ( 10 - progressValue / 10 ).ToString();
		}

		#endregion Implementation

		public override object Parent { get { return base.Parent; } }
	}
}
