/*
 * Starts a test run on the connected test devices and also handles stopping, pausing, power, the
 * hardware settings dialog and a few window commands. ConnectAndPowerOnAndStartProcess checks each
 * non-IEC61850 device through the finder plugins, with popups and wizards, and may restart those
 * checks. It then connects and validates the devices and passes control to PowerOnAndStartProcess,
 * which powers them on and calls StartProcess. Driver commands take a success callback and usually
 * an error callback, so results arrive later and error dialogs are marshalled back through
 * _uiFactory or Invoke. The flags _is_in_test (guarded by _lockObject), _is_starting and
 * _is_in_stop_process record where a start or stop stands, and OnStartFailed resets them after any
 * failure. The hardware settings dialog is a reused instance whose tab and window geometry are
 * saved after each opening and restored on the next.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Reflection;
using System.Windows;
using DranoVan.Windows.Resources;
using System.Windows.Controls;
using CalvaZa.Programms;
using CalvaZa.Log;
using RetDriver.Info;
using RetDriver.Info.Commands;
using DranoVan.Windows.Base;
using DranoVan.Windows.Controls;
using System.Windows.Media;
using DranoVan.Windows.Core;
using CalvaZa.Tools.Linq;
using System.Threading;
using DranoVan.RetomConfig.View;
using RetDriver.Info.Model;
using DranoVan.RetomConfig.View.RetomListDialogs;
using System.Windows.Forms;
using DranoVan.Threading.Communication.Base;
using System.Windows.Threading;
using RetDriver.Info.Psinc;
using RetDriver.Server;

namespace DranoVan.Windows
{
	public abstract partial class MainWindowViewModel : ViewModelBase
	{
		/// <summary>
		/// Returns true once the connect or power-on command has been sent; the real outcome
		/// arrives through the command callbacks. Returns false when the user picks Cancel in the
		/// not-found or duplicate-IP dialog. When already connected it returns what
		/// PowerOnAndStartProcess returns. The loop repeats only when restart is set.
		/// </summary>
		protected virtual bool ConnectAndPowerOnAndStartProcess(Action<MainWindowViewModel> postAction, StartTestSettings settings)
		{
			// This state object is passed to every search and firmware context. A signal on its
			// compliteEvent after a search means the device list changed, and the device checks
			// then start over.
			var state = new ConnectStartState { viewModel = this, compliteEvent = new AutoResetEvent(false) };
			while (true)
			{
				// The finder checks and the connect only run while the devices are not connected.
				// Otherwise the loop falls through to the power-on step below.
				if (!_retomInfo.IsConnected || _retomInfo.IsDisconnected)
				{
					var restart = false;
					if (FinderPlugins != null && FinderPlugins.Any())
					{
						// IEC61850 devices are not searched or checked here; only the other device
						// types go through the finder plugins.
						foreach (var retom in _retomInfo.WorkingRetoms.Where(x => x.Type != RetDriver.Info.Base.RetomTypeEnum.IEC61850))
						{
							var retomContext = new RetomSearchTarget { retom = retom, state = state };
							// A negative serial number means the device has not been found yet, so
							// a search popup is shown until the finder reports a working, associated
							// device (which is swapped in) or five search rounds have passed.
							if (retom.RetomSN < 0)
							{
								var dlg = WaitingPopup.ShowMessage(Parent as Window,
									LanguageResource.GetResource(null).MainWindow_DeviceSearching,
									LanguageResource.GetResource(null).MainWindow_DeviceSearching_Title);
								var search = new RetomSearchContext { complete = new AutoResetEvent(false), PopupWindow = dlg, retomContext = retomContext };
								var RetomFindEvent = search.RetomFindEvent = search.OnRetomFound;
								// The search popup is modal, so this worker thread subscribes the
								// handler, runs the search rounds and then closes the popup. The
								// handler is unsubscribed so that later searches cannot signal it.
								var thread = new Thread(() =>
								{
									search.SearchRetoms();
									FinderPlugins.ForEach(x => x.OnRetomSearchMessageResive -= RetomFindEvent);
									dlg.Close(true);
								});
								thread.Start();
								dlg.ShowDialog();
								// WaitOne(1) only polls the event and consumes its signal if one
								// is set. On a signal, break leaves the device loop, so the
								// remaining devices are checked on the next pass.
								if (state.compliteEvent.WaitOne(1))
								{
									restart = true;
									break;
								}
								else
								{
									foreach (var item in FinderPlugins)
									{
										item.OnRetomSearchMessageResive -= RetomFindEvent;
									}

									dlg.Close(true);
								}
							}

							// Waits up to 2 s for the finder to complete. A timeout is ignored and
							// the checks go on with whatever status is current.
							_isFindComplite.WaitOne(2000);

							if (retom.Communication.ConnectionType == RetDriver.Info.Base.ConnectTypeEnum.ETHERNET &&
								FinderPlugins != null && FinderPlugins.Any())
							{

								// While the finder reports a duplicate address, a wait popup is
								// shown. The worker waits up to 10 s while the ping is in progress
								// and then closes it.
								if (retom.Communication.NET_RetomFindStatus ==
									RetDriver.Info.Find.RetomStatusEnum.NET_RETOMFIND_STATUS_DUBLICATE_IP)
								{
									AutoResetEvent wait_testing_complite = new AutoResetEvent(false);
									AutoResetEvent wait_testing_starting = new AutoResetEvent(false);
									var dlg = WaitingPopup.ShowMessage(Parent as Window,
										string.Format(LanguageResource.GetResource(null).MainWindow_DeviceCheckConnection,
										retom.RetomSN),
										LanguageResource.GetResource(null).MainWindow_DeviceSearching_Title);
									ThreadPool.QueueUserWorkItem(new PingTestContext { wait_testing_starting = wait_testing_starting, wait_testing_complite = wait_testing_complite, PopupWindow = dlg, retomContext = retomContext }.WaitPingResult);

									// The starting event makes sure the worker is running before
									// the modal dialog blocks this thread. The completion wait
									// afterwards keeps the checks below from reading the status
									// while the worker is still active.
									wait_testing_starting.WaitOne();
									dlg.ShowDialog();
									wait_testing_complite.WaitOne();
								}


								// Not-found and unknown statuses both get a short "wait until
								// ready" popup. The worker closes it once the status is neither
								// Finded nor PingFailed (at once for these two), at the latest
								// after 10 s; the Set after the dialog stops the worker.
								if (retom.Communication.NET_RetomFindStatus ==
									(RetDriver.Info.Find.RetomStatusEnum)RetDriver.Info.Find.RetomFindStatus.
									NET_RETOMFIND_STATUS_RETOM_NOT_FOUND ||
									retom.Communication.NET_RetomFindStatus ==
									(RetDriver.Info.Find.RetomStatusEnum)RetDriver.Info.Find.RetomFindStatus.
									NET_RETOMFIND_STATUS_UNKNOWN)
								{
									var whaitDialog = WaitingPopup.ShowMessage(Parent as Window,
										LanguageResource.GetResource(null).MainWindow_DeviceNotRespond_WaitReady,
										LanguageResource.GetResource(null).MainWindow_WaitReady);
									AutoResetEvent waite_assign_complite = new AutoResetEvent(false);
									AutoResetEvent waite_assign_running = new AutoResetEvent(false);
									ThreadPool.QueueUserWorkItem(new FirmwareCheckContext { waite_assign_running = waite_assign_running, whaitDialog = whaitDialog, waite_assign_complite = waite_assign_complite, retomContext = retomContext }.WaitFirmwareCheck);

									// As with the ping popup, the worker must be running before
									// ShowDialog blocks, or it could try to close a dialog that is
									// not yet shown.
									waite_assign_running.WaitOne();
									whaitDialog.ShowDialog();
									waite_assign_complite.Set();
								}

								// The status is read again here, after any wait popups above. Yes
								// or OK opens the replace wizard and restarts the checks. No goes
								// on to the association check for this device. Cancel abandons the
								// start.
								if (retom.Communication.NET_RetomFindStatus ==
									(RetDriver.Info.Find.RetomStatusEnum)RetDriver.Info.Find.RetomFindStatus.
									NET_RETOMFIND_STATUS_RETOM_NOT_FOUND)
								{
									var dlg_res = DranoVan.Windows.Core.MessageBox.Show(Parent as Window,
										string.Format(LanguageResource.GetResource(null).MainWindow_RetomNotFound_ConnectOther,
										retom.RetomSN),
										LanguageResource.GetResource(null).MainWindow_RetomNotAvailable, MessageBoxButton.YesNoCancel,
										MessageBoxImage.Hand);
									if ((dlg_res == MessageBoxResult.Yes || dlg_res == MessageBoxResult.OK))
									{
										HWSelectedTab = RetomConfigTabContent.RetomFinder;
										// The wizard's third argument is true for every program
										// except the Sequencer.
										var dlg = new ReplaceRetomWizard(retom, _retomInfo, CalvaZa.Programms.ProgrammUID.GetProgramUid() != CalvaZa.Programms.ProgrammUID.Sequencer);
										var replaced = false;
										dlg.ShowDialog(out replaced);
										if (replaced)
										{
											// Clearing the flag makes the base parameterless
											// HardwareSettings return true at once, without
											// opening the dialog. The flag is restored right after
											// the call.
											_isNeedOpenHWSettingsDialog = false;
											this.HardwareSettings();
											_isNeedOpenHWSettingsDialog = true;
										}
										// The checks restart whether or not a device was replaced.
										restart = true;
										break;
									}
									else if (dlg_res == MessageBoxResult.Cancel)
									{
										return false;
									}
								}

								else if (retom.Communication.NET_RetomFindStatus ==
									(RetDriver.Info.Find.RetomStatusEnum)RetDriver.Info.Find.RetomFindStatus.
									NET_RETOMFIND_STATUS_DUBLICATE_IP)
								{
									// Yes or OK opens the address-change wizard without
									// restarting, so this device goes on to the association check.
									// Cancel abandons the start.
									var dlg_res = DranoVan.Windows.Core.MessageBox.Show(Parent as Window,
										string.Format(LanguageResource.GetResource(null).MainWindow_RetomDublicateIP_ChangeIP,
										retom.RetomSN),
										LanguageResource.GetResource(null).MainWindow_RetomNetProblem, MessageBoxButton.YesNoCancel,
										MessageBoxImage.Hand);
									if ((dlg_res == MessageBoxResult.Yes || dlg_res == MessageBoxResult.OK))
									{
										var dlg = new ChangeAddressWizard(retom);
										dlg.ShowDialog();
									}
									else if (dlg_res == MessageBoxResult.Cancel)
									{
										return false;
									}
								}
								else if (retom.Communication.NET_IPStatus !=
									System.Net.NetworkInformation.IPStatus.Success)
								{
									// This branch runs only when neither status above applies and
									// the last ping did not succeed.
									var whaitDialog = WaitingPopup.ShowMessage(Parent as Window,
										string.Format(LanguageResource.GetResource(null).MainWindow_DeviceCheckConnection,
										retom.RetomSN),
										LanguageResource.GetResource(null).MainWindow_WaitReady);
									AutoResetEvent waite_assign_complite = new AutoResetEvent(false);
									AutoResetEvent waite_assign_running = new AutoResetEvent(false);
									// The worker asks the finders again every 10 s and closes the
									// popup once the ping succeeds, at the latest after 30 s; the Set
									// after the dialog stops the worker.
									ThreadPool.QueueUserWorkItem(new FindProcessAssignContext { waite_assign_running = waite_assign_running, waite_assign_complite = waite_assign_complite, whaitDialog = whaitDialog, retomContext = retomContext }.WaitAssign);

									waite_assign_running.WaitOne();
									whaitDialog.ShowDialog();
									waite_assign_complite.Set();
								}

								// Every Ethernet device that reaches this point and is not
								// associated gets the association wizard.
								if (retom.Communication.IsAssociated == false)
								{
									var associateDlg = new AssociateWisard(retom);
									associateDlg.ShowDialog();
								}
							}
						}
					}
					if (restart)
						continue;
					// The success callback validates the connected devices. Any failure sets
					// IsExcepts and ExceptionMessage on the command and returns without powering
					// on.
					_retomInfo.RetomCommands.ConnectCommand((RetDriver.Info.Commands.InfoCommands c) =>
					{
						// With new indexing on, there must be at least one non-IEC61850 device,
						// and each one must report a TM_9 slot state.
						if (RetomReportPSINC.Common.EnableNewIndexing)
						{
							if (_retomInfo.Empty || _retomInfo.WorkingRetoms.Count == 0 ||
							_retomInfo.WorkingRetoms.Where(p => p.Type != RetDriver.Info.Base.RetomTypeEnum.IEC61850).Count() == 0)

							{
								c.IsExcepts = true;
								c.ExceptionMessage = DranoVan.Windows.Core.MessageBox.ShowError(new Exception
								(LanguageResource.GetResource(null).IECComm_NotRetomFound));

								return;
							}
							foreach (var item in _retomInfo.WorkingRetoms.Where(p => p.Type != RetDriver.Info.Base.RetomTypeEnum.IEC61850))
							{
								// One value cannot equal both states, so the XOR passes exactly
								// when the state is one of the two. For example,
								// TM_9_SlotRetom30Num0 gives true ^ false, which passes; any other
								// state gives false ^ false, which fails.
								if (!(item.Communication.TM_9 == TM_9States.TM_9_SlotRetom30Num0 ^
								item.Communication.TM_9 == TM_9States.TM_9_SlotRetom35Num2))
								{
									c.IsExcepts = true;
									c.ExceptionMessage = DranoVan.Windows.Core.MessageBox.ShowError(new Exception
									(LanguageResource.GetResource(null).TM_9_ConnectionError));
									return;

								}
							}
							var testSets = _retomInfo.WorkingRetoms.Where(p => p.Type != RetDriver.Info.Base.RetomTypeEnum.IEC61850).ToList();
							// With exactly two devices they must occupy different slots, one in
							// each state; two devices both in TM_9_SlotRetom30Num0 fail. Other
							// device counts get only the per-device check above.
							if (testSets.Count == 2)
							{
								if (!(((testSets[0].Communication.TM_9 == TM_9States.TM_9_SlotRetom30Num0) &&
						   (testSets[1].Communication.TM_9 == TM_9States.TM_9_SlotRetom35Num2))
						  ||
						  ((testSets[1].Communication.TM_9 == TM_9States.TM_9_SlotRetom30Num0) &&
						  (testSets[0].Communication.TM_9 == TM_9States.TM_9_SlotRetom35Num2))))
								{
									c.IsExcepts = true;
									c.ExceptionMessage = DranoVan.Windows.Core.MessageBox.ShowError(new Exception
									(LanguageResource.GetResource(null).TM_9_ConnectionError));
									return;

								}
							}
						}
						// A device whose firmware is older than required asks whether to update
						// it. Only No goes on with the start; Yes and Cancel refuse the connect.
						foreach (var retom in _retomInfo.WorkingRetoms.Where(p => p.FirmwareVersion?.CompareTo(p.RequiredVersion) < 0))
						{
							// Devices with a null FirmwareVersion are not selected here. The
							// null-conditional yields a null int?, and null < 0 is false.
							var question = new FirmwareUpdateQuestionContext { retomContext = new RetomContext { retom = retom, owner = state } };
							Invoke(new Action(question.ShowFirmwareUpdateQuestion));
							if (question.messres != MessageBoxResult.No)
							{
								c.IsExcepts = true;
								c.ExceptionMessage = LanguageResource.GetResource(null).MainWindow_NeedUpdateRetomFirmware;
								return;
							}
						}
						// Failures inside PowerOnAndStartProcess that return false are turned into
						// OnStartFailed here.
						if (!PowerOnAndStartProcess(postAction, settings))
						{
							this.OnStartFailed();
						}
					},
					(RetDriver.Info.InfoException ex) =>
					{
						// The error callback marshals the log entry and message box through
						// _uiFactory and clears _is_starting so a new start can be tried.
						_uiFactory.StartNew(() =>
						{
							Logging.LogWriteException(ex);
							this._is_starting = false;
							DranoVan.Windows.Core.MessageBox.Show(this.Parent as Window,
								ex.Message, ex.ExceptionTitle,
								MessageBoxButton.OK, MessageBoxImage.Hand);
							this.OnStartFailed();
						});
					});
					return true;
				}
				return PowerOnAndStartProcess(postAction, settings);
			}
		}

		/// <summary>
		/// Registers a PowerOn wait-popup status for every working device before doing anything
		/// else. Every exit path removes these statuses again, on success through the callback
		/// given to StartProcess and on failure explicitly. If power is needed it sends
		/// PowerOnCommand and returns true at once; otherwise it returns StartProcess's result.
		/// </summary>
		protected virtual bool PowerOnAndStartProcess(Action<MainWindowViewModel> postAction, StartTestSettings settings)
		{

			#region Show Wait Popup
			_retomInfo.WorkingRetoms.ForEach(retom =>
			{
				this.AddWaitPopUpStatus(retom, DriverCommandsEnum.PowerOn);
			});
			#endregion
			// Power-on is needed when the devices are connected but not powered, or when the
			// driver reports them powered off.
			if ((!_retomInfo.IsPowerOn && _retomInfo.IsConnected) || _retomInfo.IsPowerOff)
			{
				_retomInfo.RetomCommands.PowerOnCommand((RetDriver.Info.Commands.InfoCommands c) =>
				{
					Console.WriteLine("Start Test");
					// The caller's postAction is wrapped so the wait popups are removed before it
					// runs.
					if (!this.StartProcess((vm) =>
					{
						_retomInfo.WorkingRetoms.ForEach(retom =>
						{
							this.RemoveWaitPopUpStatus(retom, DriverCommandsEnum.PowerOn);
						});
						if (postAction != null)
							postAction(vm);
					}, settings))
					{
						_retomInfo.WorkingRetoms.ForEach(retom =>
						{
							this.RemoveWaitPopUpStatus(retom, DriverCommandsEnum.PowerOn);
						});
						this.OnStartFailed();
					}
				},
				(RetDriver.Info.InfoException ex) =>
				{
					// The popup statuses are removed on the driver's thread before the message box
					// is marshalled to the UI.
					_retomInfo.WorkingRetoms.ForEach(retom =>
					{
						this.RemoveWaitPopUpStatus(retom, DriverCommandsEnum.PowerOn);
					});

					_uiFactory.StartNew(() =>
					{
						Logging.LogWriteException(ex);
						this._is_starting = false;

						// This message box uses the inner exception's message where
						// the driver wraps the cause, else its own message.
						DranoVan.Windows.Core.MessageBox.Show((Window)this.Parent,
							ex.InnerException != null ? ex.InnerException.Message : ex.Message,
							ex.ExceptionTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
						this.OnStartFailed();
					});
				});
				return true;
			}
			// The devices are already powered on, so the process starts directly.
			var started = this.StartProcess((vm) =>
			{
				_retomInfo.WorkingRetoms.ForEach(retom =>
				{
					this.RemoveWaitPopUpStatus(retom, DriverCommandsEnum.PowerOn);
				});
				if (postAction != null) postAction(vm);
			}, settings);
			if (!started)
			{
				_retomInfo.WorkingRetoms.ForEach(retom =>
				{
					this.RemoveWaitPopUpStatus(retom, DriverCommandsEnum.PowerOn);
				});
			}
			return started;

		}

		/// <summary>
		/// Proceeds only while the devices report power on and not power off. It then switches the
		/// command flags to the running state and waits for each device's power-on event. It sends
		/// the device settings and sync mode, calls Started and finally the postAction. Returns
		/// false, with _is_in_test cleared, when power is not on.
		/// </summary>
		protected virtual bool StartProcess(Action<MainWindowViewModel> postAction, StartTestSettings settings)
		{
			if (_retomInfo.IsPowerOn && !_retomInfo.IsPowerOff)
			{
				CanStart = false;
				CanStop = true;
				CanPause = true;
				this._threadStatus = MainThreadStatus.Runing;
				this.IsRetomRunning = true;
				foreach (var retom in _retomInfo.WorkingRetoms)
				{
					// Each device gets up to 500 ms, so two slow devices can hold this thread for
					// about 1 s. A timeout is only logged as a warning, and the start goes on.
					if (!retom.PowerOnEvent.WaitOne(500))
					{
						Logging.LogWriteLine<MainWindowViewModel>(LanguageResource.GetResource(null).MainWindow_NotWaitResponce,
							Logging.LogLevelEnum.Warning);
					}
				}
				// Добавил отправку настроек при запуске процесса, так как
				// изменить канал или порт Ретома должен иметь возможность не только ЯзыкЦифр
				_retomInfo.RetomCommands.SendRetomSettings();
				this.OnSetRetomSyncRunningMode();

				// _is_starting is cleared before Started runs, and the connect command's
				// CanExecute is re-evaluated against the new state.
				_is_starting = false;
				if (_connectCommand != null)
					_connectCommand.RaiseCanExecuteChanged();
				// The finally clears _is_in_test even if Started or postAction throws; the
				// exception still propagates, so true is not returned in that case.
				try
				{
					this.Started();
					if (postAction != null)
						postAction(this);

				}
				finally
				{
					lock (_lockObject)
					{
						_is_in_test = false;
					}
				}
				return true;
			}
			lock (_lockObject)
			{
				_is_in_test = false;
			}
			return false;
		}

		/// <summary>
		/// Установка режимов работы синхронизации
		/// </summary>
		protected virtual void OnSetRetomSyncRunningMode()
		{
			_retomInfo.RetomCommands.SetRetomSyncRunningMode();
		}

		/// <summary>
		/// program stoped on error state
		/// </summary>
		public virtual void OnStartFailed()
		{
			// Resets the running flags, then raises change notifications for the four command
			// availability properties on the UI thread, and finally calls the OnProcessStoped
			// hook.
			lock (_lockObject)
			{
				_is_in_test = false;
			}
			this._is_wait_test_complete = false;
			this.IsRetomRunning = false;
			Invoke(new Action(() =>
			{
				this.RaisePropertyChanged(() => this.CanStart);
				this.RaisePropertyChanged(() => this.CanStop);
				this.RaisePropertyChanged(() => this.CanPause);
				this.RaisePropertyChanged(() => this.CanClearCommand);
			}));
			this.OnProcessStoped();
		}

		private void OnStartTestComplite()
		{
			this._is_wait_test_complete = false;
			this.IsRetomRunning = false;
		}

		/// <summary>
		/// Empty hook, called after a completed stop and after a failed start.
		/// </summary>
		protected virtual void OnProcessStoped()
		{
		}

		/// <summary>
		/// Pause only changes the thread status and command availability. No driver command is sent
		/// here.
		/// </summary>
		public virtual void Pause()
		{
			this._threadStatus = MainThreadStatus.Paused;
			this.CanStart = true;
			this.CanStop = true;
			this.CanPause = false;
			Invoke(new Action(() =>
			{
				if (this._startCommand != null)
					this._startCommand.RaiseCanExecuteChanged();
				if (this._stopCommand != null)
					this._stopCommand.RaiseCanExecuteChanged();
				if (this._pauseCommand != null)
					this._pauseCommand.RaiseCanExecuteChanged();
			}));
		}

		public virtual void Stop()
		{
			// Clears the wait-for-completion flag before the shared stop sequence runs.
			this._is_wait_test_complete = false;
			this.Stop(null);
		}

		public void Stop(Action postAction)
		{
			// _is_in_stop_process makes a second call ignored while a stop is in progress. The
			// stop command is sent first, and power-off is sent only from its success callback.
			// IsRetomRunning is cleared as soon as power-off has been requested, not when it
			// completes.
			if (this._retomInfo != null && !this._is_in_stop_process)
			{
				this._is_in_stop_process = true;
				this.CanStop = false;
				this.CanPause = false;
				this._threadStatus = MainThreadStatus.Stoped;
				this._retomInfo.RetomCommands.StopProcessCommand((RetDriver.Info.Commands.InfoCommands a) =>
				{
					this._retomInfo.RetomCommands.PowerOffCommand((RetDriver.Info.Commands.InfoCommands b) =>
					   {
						   this.CanStart = true;
						   if (postAction != null)
							   postAction();
						   this._is_in_stop_process = false;
						   this.OnProcessStoped();
					   }, (RetDriver.Info.InfoException ex) =>
					   {
						   // On a power-off error only the log entry and CanStart are updated.
						   // postAction and OnProcessStoped are not called.
						   Logging.LogWriteException(ex);
						   this.CanStart = true;
						   this._is_in_stop_process = false;
					   });
					this.IsRetomRunning = false;
				},
				(RetDriver.Info.InfoException ex) =>
				{
					this._is_in_stop_process = false;
					this.Invoke(new Action(() =>
					{
						Logging.LogWriteException(ex);
						this._is_starting = false;
						// When the driver wraps a cause, both messages are shown, as
						// "outer:\ninner".
						DranoVan.Windows.Core.MessageBox.Show((Window)this.Parent,
							ex.InnerException != null ? string.Format("{0}:\n{1}", ex.Message, ex.InnerException.Message) : ex.Message,
							ex.ExceptionTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
						this.OnStartFailed();
					}));
				});
			}
		}

		public virtual void Power()
		{
			this.Power(null);
		}

		public virtual void Power(Action<MainWindowViewModel> postAction)
		{
			if (this._retomInfo == null)
				return;
			// Toggles power. Power-off has only a success callback. Power-on also has an error
			// callback and catches the two exception types that the command call itself can throw
			// before any callback runs.
			if(_retomInfo.IsPowerOn)
				this._retomInfo.RetomCommands.PowerOffCommand((RetDriver.Info.Commands.InfoCommands c) =>
				{
					if (postAction != null)
						postAction(this);
				});
			else
			{
				try
				{
					this._retomInfo.RetomCommands.PowerOnCommand((RetDriver.Info.Commands.InfoCommands c) =>
					{
						if (postAction != null)
							postAction(this);
					},
					(RetDriver.Info.InfoException ex) =>
					{
						this.Invoke(new Action(() =>
						{
							Logging.LogWriteException(ex);
							DranoVan.Windows.Core.MessageBox.Show((Window)this.Parent,
								ex.InnerException != null ? string.Format("{0}:\n{1}", ex.Message, ex.InnerException.Message) : ex.Message,
								ex.ExceptionTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
						}));
					});
				}
				catch (BasePoolException ex)
				{
					DranoVan.Windows.Core.MessageBox.Show((Window)this.Parent,
						 ex.Message, ex.ExceptionTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
					return;
				}
				catch (RetDriver.Info.InfoException e)
				{
					DranoVan.Windows.Core.MessageBox.Show((Window)this.Parent,
						e.Message, LanguageResource.GetResource(null).Error_Title, MessageBoxButton.OK, MessageBoxImage.Hand);
					return;
				}
			}
		}

		/// <summary>
		/// While _isNeedOpenHWSettingsDialog is false this returns true without showing the dialog.
		/// Otherwise it opens all tabs, read-only while a test is running.
		/// </summary>
		public virtual bool HardwareSettings()
		{
			if (_isNeedOpenHWSettingsDialog == false)
				return true;
			return HardwareSettings(this.IsRetomRunning,
				RetomConfigTabContent.All);
		}

		/// <summary>
		/// openTab may be the enum itself or any object whose ToString names a tab. Unparsable
		/// values leave HWSelectedTab unchanged. Passing true for isOpenTabDefine keeps the chosen
		/// tab from being replaced by the dialog's own tab choice.
		/// </summary>
		public virtual bool HardwareSettings(object openTab)
		{
			if (openTab is RetomConfigTabContent)
				this.HWSelectedTab = (RetomConfigTabContent)openTab;
			else if (openTab != null)
			{
				RetomConfigTabContent tab;
				if (Enum.TryParse(openTab.ToString(), out tab))
					this.HWSelectedTab = tab;
			}
			return HardwareSettings(this.IsRetomRunning,
				RetomConfigTabContent.All, true, true);
		}

		public virtual bool HardwareSettings(bool loadDefaultVirtualChanels)
		{
			var tab = RetomConfigTabContent.All;
			return this.HardwareSettings(this.IsRetomRunning, tab,
				loadDefaultVirtualChanels, false);
		}

		public virtual bool HardwareSettings(bool IsReadOnly, bool loadDefaultVirtualChanels)
		{
			var tab = RetomConfigTabContent.All;
			return this.HardwareSettings(IsReadOnly, tab, loadDefaultVirtualChanels, false);
		}


		/// <summary>
		/// Reuses RetomConfigView.Instance unless it is null or closed, and otherwise builds a new
		/// view. Returns false without showing anything if the dialog is already visible. After it
		/// closes, the tab, geometry and window state are saved for next time. The dialog is hidden
		/// rather than closed so the instance can be reused. Returns whether the dialog reported
		/// changed data.
		/// </summary>
		public virtual bool HardwareSettings(bool IsReadOnly, RetomConfigTabContent tabs,
			bool loadDefaultVirtualChanels = true, bool isOpenTabDefine = false)
		{
			var owner = System.Windows.Application.Current.MainWindow;
			RetomConfigTabContent TMP_tabs = RetomConfigTabContent.All;
			this._retomConfigDialog = RetomConfigView.Instance;
			if (this._retomConfigDialog == null || this._retomConfigDialog.IsClosed)
				this._retomConfigDialog = new RetomConfigView(tabs, IsReadOnly, true, IsAdvancedMode);
			else
				TMP_tabs = this._retomConfigDialog.ContentTabs(tabs);
			// default(RetomConfigTabContent) is the zero value of the enum, which is replaced by
			// RetomFinder.
			if (this.HWSelectedTab == default(RetomConfigTabContent))
				this.HWSelectedTab = RetomConfigTabContent.RetomFinder;
			// For a reused dialog, the tab returned by ContentTabs wins unless it is All or the
			// caller fixed the tab.
			if (TMP_tabs != RetomConfigTabContent.All && !isOpenTabDefine)
				this.HWSelectedTab = TMP_tabs;
			// Saved geometry is applied only when all four values are numbers, so a NaN in any of
			// them keeps the dialog's default placement.
			if (!double.IsNaN(this.HWWindowTop) && !double.IsNaN(this.HWWindowLeft) &&
				!double.IsNaN(this.HWWindowWidth) && !double.IsNaN(this.HWWindowHeight))
			{
				this._retomConfigDialog.Top = this.HWWindowTop;
				this._retomConfigDialog.Left = this.HWWindowLeft;
				this._retomConfigDialog.Width = this.HWWindowWidth;
				this._retomConfigDialog.Height = this.HWWindowHeight;
				this._retomConfigDialog.WindowState = HWWindowState;
				this._retomConfigDialog.WindowStartupLocation = WindowStartupLocation.Manual;
			}
			if (_retomConfigDialog.IsVisible)
				return false;
			// The owner is the parent window, else the window that contains the parent element,
			// else the application's main window.
			if (Parent != null && Parent is Window)
			{
				_retomConfigDialog.ShowDialog(Parent as Window, HWSelectedTab, IsReadOnly, IsAdvancedMode);
			}
			else
			{
				if (Parent != null && Parent is System.Windows.DependencyObject)
					_retomConfigDialog.ShowDialog(Window.GetWindow((System.Windows.DependencyObject)Parent),
						HWSelectedTab, IsReadOnly, IsAdvancedMode);
				else
					_retomConfigDialog.ShowDialog(owner, HWSelectedTab, IsReadOnly, IsAdvancedMode);
			}

			this.HWSelectedTab = _retomConfigDialog.SelectedTab;
			this.HWWindowTop = _retomConfigDialog.Top;
			this.HWWindowLeft = _retomConfigDialog.Left;
			this.HWWindowWidth = _retomConfigDialog.Width;
			this.HWWindowHeight = _retomConfigDialog.Height;
			this.HWWindowState = _retomConfigDialog.WindowState;
			this._isHardwareSettingsChange = _retomConfigDialog.IsDataChanged;
			this._retomConfigDialog.Hide();
			// Changed settings are pushed to the devices with LowLewelInit only while they are
			// powered on.
			if (this.IsPowerOn && _isHardwareSettingsChange)
			{
				this._retomInfo.RetomCommands.LowLewelInit(null);
			}
			return _isHardwareSettingsChange;
		}

		/// <summary>
		/// Same flow as HardwareSettings, but with parameters for a single setting. The existing
		/// instance is reused unless it was closed.
		/// </summary>
		public virtual bool SinglHardwareSettings(MainWindowCommands.SinglHardwareSettingsParam parameters)
		{
			var owner = System.Windows.Application.Current.MainWindow;
			RetomConfigTabContent TMP_tabs = RetomConfigTabContent.All;
			this._retomConfigDialog = RetomConfigView.Instance;
			if (this._retomConfigDialog == null || this._retomConfigDialog.IsClosed)
				this._retomConfigDialog = new RetomConfigView(parameters.SelectedTab, IsRetomRunning, true, IsAdvancedMode);
			else
				TMP_tabs = this._retomConfigDialog.ContentTabs(parameters.SelectedTab);
			if (this.HWSelectedTab == default(RetomConfigTabContent))
				this.HWSelectedTab = RetomConfigTabContent.RetomFinder;

			if (!double.IsNaN(this.HWWindowTop) && !double.IsNaN(this.HWWindowLeft) &&
				!double.IsNaN(this.HWWindowWidth) && !double.IsNaN(this.HWWindowHeight))
			{
				this._retomConfigDialog.Top = this.HWWindowTop;
				this._retomConfigDialog.Left = this.HWWindowLeft;
				this._retomConfigDialog.Width = this.HWWindowWidth;
				this._retomConfigDialog.Height = this.HWWindowHeight;
				this._retomConfigDialog.WindowState = HWWindowState;
				this._retomConfigDialog.WindowStartupLocation = WindowStartupLocation.Manual;
			}
			if (_retomConfigDialog.IsVisible)
				return false;
			if (Parent != null && Parent is Window)
			{
				_retomConfigDialog.ShowDialog(Parent as Window,
					_retomInfo, parameters, IsRetomRunning, IsAdvancedMode);
			}
			else
			{
				if (Parent != null && Parent is System.Windows.DependencyObject)
					_retomConfigDialog.ShowDialog(Window.GetWindow((System.Windows.DependencyObject)Parent),
						_retomInfo, parameters, IsRetomRunning, IsAdvancedMode);
				else
					_retomConfigDialog.ShowDialog(owner, _retomInfo, parameters, IsRetomRunning, IsAdvancedMode);
			}

			this.HWSelectedTab = _retomConfigDialog.SelectedTab;
			this.HWWindowTop = _retomConfigDialog.Top;
			this.HWWindowLeft = _retomConfigDialog.Left;
			this.HWWindowWidth = _retomConfigDialog.Width;
			this.HWWindowHeight = _retomConfigDialog.Height;
			this.HWWindowState = _retomConfigDialog.WindowState;
			this._isHardwareSettingsChange = _retomConfigDialog.IsDataChanged;
			this._retomConfigDialog.Hide();
			if (this.IsPowerOn && _isHardwareSettingsChange)
			{
				this._retomInfo.RetomCommands.LowLewelInit(null);
			}
			return _isHardwareSettingsChange;
		}
		public virtual void AboutBox()
		{
			// The about box describes the assembly of the runtime type, so a derived view model
			// shows its own assembly.
			using (DranoVan.AboutBox.AboutBox aboutBox = new DranoVan.AboutBox.AboutBox(Assembly.GetAssembly(this.GetType())))
			{
				aboutBox.Owner = this.Parent as Window;
				aboutBox.ShowDialog();
			}
		}

		public virtual void DoHelpCommand(object param)
		{
			// Routes the standard Help command with the parent as the target element.
			System.Windows.Input.ApplicationCommands.Help.Execute(param, this.Parent as IInputElement);
		}

		public virtual void DoInformationCommand(object param)
		{
			using (DeviceInformation information = new DeviceInformation())
			{
				// Falls back to the application's main window when the parent is not a Window.
				information.Owner = this.Parent is Window ? (Window)this.Parent : System.Windows.Application.Current.MainWindow;
				information.ShowDialog();
			}
		}

		public virtual void SetLanguage(object parametr)
		{
			var language = parametr as string;
			// A parameter that is not a string becomes null and, like an empty string, changes
			// nothing.
			if (!string.IsNullOrEmpty(language))
			{
				if (this.Parent != null && this.Parent is MainWindow)
					((MainWindow)this.Parent).Localization.SetLanguage(language);
				// The model's language is stored even when the parent is not a MainWindow and its
				// localization was not switched.
				this._mainWindowModel.Language = language;
				this.RaisePropertyChanged(() => this.IsLanguageRu);
				this.RaisePropertyChanged(() => this.IsLanguageEn);
				if (this.Parent != null && this.Parent is Window)
				{
					((Window)this.Parent).InvalidateVisual();
				}
			}
		}

		/// <summary>
		/// Resets the text box validation groups, restores the default docking layout and sets the
		/// window's layout zoom back to 1.
		/// </summary>
		public virtual void ResetControls(object parameter)
		{
			var StartupUri = System.Windows.Application.Current.StartupUri;
			TextBoxValidGroup.Reset();
			var manager = DranoVan.DockingControl.DockManager.GetInstance(this.Parent as Window);
			if (manager != null)
			{
				manager.ClearSettings();
				manager.RestoreDefaultPresentation();
			}
			if (this.Parent != null && this.Parent is Window)
			{
				var content = ((Window)this.Parent).Content as FrameworkElement;
				if (content != null)
				{
					var transform = content.LayoutTransform as ScaleTransform;
					if (transform != null)
					{
						transform.ScaleX = 1;
						transform.ScaleY = 1;
						this.ScaleTransform = 1;
					}
				}
			}
		}

		/// <summary>
		/// Adds the element as a new tab in the last row of the dock manager. A new row is started
		/// when there is none or the last row already holds more than 3 items. For example, a row
		/// with 4 items gets no fifth item, and the element goes into a new row.
		/// </summary>
		public virtual void AddGridControls(object parameter)
		{
			if (!(parameter is UIElement))
				return;
			var manager = DranoVan.DockingControl.DockManager.GetInstance(this.Parent as Window);
			if (manager == null)
				return;
			var splitter = manager.Items.Count > 0 ?
				(DranoVan.DockingControl.SplitterGrid)manager.Items[manager.Items.Count - 1] : null;
			if (splitter == null || splitter.Items.Count > 3)
			{
				splitter = new DranoVan.DockingControl.SplitterGrid() { DockType = DranoVan.DockingControl.DockTypeEnum.Row };
				manager.Items.Add(splitter);
			}
			var tab = new DranoVan.DockingControl.SplitterGrid() { DockType = DranoVan.DockingControl.DockTypeEnum.Tab };
			splitter.Items.Add(tab);
			tab.Items.Add((UIElement)parameter);
		}

		/// <summary>
		/// Grows both scales by 5%, rounded to two decimals, and never lets either exceed 1.5. For
		/// example, 1.42 becomes 1.49 and is applied, while 1.45 would become 1.52 and is left
		/// unchanged. Only ScaleX is copied into ScaleTransform.
		/// </summary>
		public virtual void ZoomUpControl(object parameter)
		{
			var valueX = parameter as ScaleTransform;
			if (valueX == null)
				return;
			if (valueX.ScaleX > 1.5 || valueX.ScaleY > 1.5)
				return;
			var newParamX = Math.Round(valueX.ScaleX * 1.05, 2);
			var newParamY = Math.Round(valueX.ScaleY * 1.05, 2);
			if (newParamX > 1.5 || newParamY > 1.5)
				return;
			valueX.ScaleX = newParamX;
			valueX.ScaleY = newParamY;
			ScaleTransform = valueX.ScaleX;
		}


	}
}
