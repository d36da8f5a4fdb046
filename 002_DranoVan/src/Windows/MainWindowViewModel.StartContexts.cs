/*
 * Helper classes carry the state for each step of finding and connecting a Retom device. They are
 * shared between the UI thread and background waits. A search context subscribes to every finder
 * plugin and lets the first acceptable reply fill ConnectStartState. It then swaps that device
 * into the view model's working list on the UI thread. The ping, firmware-check and assign
 * contexts each poll device status or wait on AutoResetEvents for a bounded time, then close their
 * popup through the view model's Invoke. CachedLambdas and EmergencyChannelMatch supply reusable
 * delegates and predicates over Retoms and analog outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using static RetDriver.Driver.EmergencyStateRetom;
using RetDriver.Info;
using RetDriver.Info.Base;
using RetDriver.Info.Find;
using DranoVan.Windows.Base;
using DranoVan.Tools;
using DranoVan.Windows.Controls;
using DranoVan.Windows.Core;
using DranoVan.Windows.Resources;
using System.Threading;
using CalvaZa.Tools.Linq;
using RetDriver.Info.Extensions;
using DranoVan.Windows.Interfaces;


namespace DranoVan.Windows
{
	public abstract partial class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Per-attempt state shared by all contexts: the owning view model, the device accepted
        /// from the search, a flag marking that one was accepted, and the event set when the search
        /// wait succeeds.
        /// </summary>
        private sealed class ConnectStartState{
        	public MainWindowViewModel viewModel;
        	/// <summary>
        	/// Set after the first accepted reply, so later replies in the same attempt are
        	/// ignored; OnRetomFound reads and writes it only under the view model's _lockObject.
        	/// </summary>
        	public bool isSetNewRetom;
        	public Retom findRetom;
        	public AutoResetEvent compliteEvent;
        }
        private sealed partial class RetomSearchTarget{
        	public Retom retom;
        	public MainWindowViewModel.ConnectStartState state;
        	public Action replaceFoundRetomAction;
        	public Action<IRetomFinderClient> startCheckAccessAction;
        	/// <summary>
        	/// A found device of another type simply replaces the old one and gets the default
        	/// virtual configuration. A device of the same type takes over every bound channel by
        	/// Index. For example, an old output with Index 3 sitting at position 5 of its parent
        	/// is replaced by the found output with Index 3 at position 5. An old channel with no
        	/// matching index is just removed.
        	/// </summary>
        	internal void ReplaceFoundRetom(){
        		if (state.findRetom.Type != retom.Type) {
        			state.viewModel._retomInfo.RemoveWorkingRetom (retom, true);
        			state.viewModel._retomInfo.WorkingRetoms.Add(state.findRetom);
        			state.findRetom.ResetVirtualConfigurationToDefault(state.viewModel._retomInfo);
        		} else {
        			foreach (var analogOldOutput in retom.RetomAnalogOutputChanels) {
        				var parent = analogOldOutput.Parent;
        				// A channel with no parent collection is not bound anywhere, so there is
        				// nothing to rebind.
        				if (null == parent)
        					continue;
        				var selectedSources = state.findRetom.RetomAnalogOutputChanels.Where (x => x.Index == analogOldOutput.Index);
        				// The as-cast skips copying when the query is already an array; otherwise
        				// ToArray runs the Where once so Count and First do not enumerate it
        				// twice.
        				var selectAnalogOutputInfos = selectedSources as AnalogOutputInfo [] ?? selectedSources.ToArray ();
        				if (selectAnalogOutputInfos.Count () > 0)
        					parent.Insert (parent.IndexOf (analogOldOutput), selectAnalogOutputInfos.First ());
        				// Removal comes after the insert because IndexOf must still find the old
        				// channel to give the insert position; the new channel then sits where the
        				// old one was.
        				parent.Remove (analogOldOutput);
        			}

        			foreach (var analogOldInputs in retom.RetomAnalogInputChanels) {
        				var parent = analogOldInputs.Parent;
        				if (null == parent)
        					continue;
        				var selectedSources = state.findRetom.RetomAnalogInputChanels.Where (x => x.Index == analogOldInputs.Index);
        				var analogInputInfos = selectedSources as AnalogInputInfo [] ?? selectedSources.ToArray ();
        				if (analogInputInfos.Count () > 0)
        					parent.Insert (parent.IndexOf (analogOldInputs), analogInputInfos.First ());
        				parent.Remove (analogOldInputs);
        			}

        			foreach (var binaryOldOutput in retom.RetomDigitalOutputs) {
        				var parent = binaryOldOutput.Parent;
        				if (null == parent)
        					continue;
        				var selectedSources = state.findRetom.RetomDigitalOutputs.Where (x => x.Index == binaryOldOutput.Index);
        				var digitalOutputInfos = selectedSources as DigitalOutputInfo [] ?? selectedSources.ToArray ();
        				if (digitalOutputInfos.Count () > 0)
        					parent.Insert (parent.IndexOf (binaryOldOutput), digitalOutputInfos.First ());
        				parent.Remove (binaryOldOutput);
        			}

        			foreach (var binaryOldInput in retom.RetomDigitalInputs) {
        				var parent = binaryOldInput.Parent;
        				if (null == parent)
        					continue;
        				var selectedSources = state.findRetom.RetomDigitalInputs.Where (x => x.Index == binaryOldInput.Index);
        				var digitalInputInfos = selectedSources as DigitalInputInfo [] ?? selectedSources.ToArray ();
        				if (digitalInputInfos.Count () > 0)
        					parent.Insert (parent.IndexOf (binaryOldInput), digitalInputInfos.First ());
        				parent.Remove (binaryOldInput);
        			}

        			// Inserting at the old index before removing keeps the device's position in
        			// WorkingRetoms unchanged.
        			state.viewModel._retomInfo.WorkingRetoms.Insert(state.viewModel._retomInfo.WorkingRetoms.IndexOf(retom), state.findRetom);
        			state.viewModel._retomInfo.WorkingRetoms.Remove(retom);
        		}
        	}
        	
        	/// <summary>
        	/// Adapter with the Action&lt;IRetomFinderClient&gt; shape so it can be passed to
        	/// ForEach over the plugins.
        	/// </summary>
        	internal void StartCheckAccess(IRetomFinderClient plugin) => plugin.StartCheckAccessRetom(retom);
        }
        /// <summary>
        /// Holds the search wait handle, the handler attached to the plugins, the waiting popup and
        /// the cached close delegate for one search.
        /// </summary>
        private sealed class RetomSearchContext{
        	public AutoResetEvent complete;
        	public EventHandler<RetomSearchEventHandlerArg> RetomFindEvent;
        	public WaitingPopup PopupWindow;
        	public MainWindowViewModel.RetomSearchTarget retomContext;
        	public Action closePopupAction;
        	public RetomSearchContext() {}
        	/// <summary>
        	/// Accepts a reply only if CheckRetom.IsRetomWork approves its type, IsAssociated is
        	/// not false, and no device was taken yet. It builds a new Retom from the serial
        	/// number, connection type and IP settings in the ping reply.
        	/// </summary>
        	internal void OnRetomFound(object s2, RetomSearchEventHandlerArg e2){
        		lock (retomContext.state.viewModel._lockObject) {
        			if (CheckRetom.IsRetomWork (e2.RetomType) && e2.IsAssociated != false && !retomContext.state.isSetNewRetom) {
        				retomContext.state.findRetom = new Retom (e2.RetomType) { RetomSN = e2.RetomSN, };
        				retomContext.state.findRetom.Communication.ConnectionType = e2.Connection;
        				retomContext.state.findRetom.Communication.NET_IPAddress = e2.PingReplay.RetomIPAddress;
        				retomContext.state.findRetom.Communication.NET_Netmask = e2.PingReplay.RetomNetMask;
        				retomContext.state.findRetom.Communication.NET_IPGateway = e2.PingReplay.RetomtGatway;
        				// Signal and flag are both set inside the lock, so a concurrent reply
        				// cannot pass the check before the flag is raised.
        				complete.Set ();
        				retomContext.state.isSetNewRetom = true;
        			}
        		}
        	}
        	
        	/// <summary>
        	/// Attaches RetomFindEvent to every finder plugin, then runs five rounds that restart
        	/// the search on all plugins and wait up to 2000 ms each. The search can therefore
        	/// block its thread for about 10 seconds in all. When the wait succeeds, the found
        	/// device is swapped in on the UI thread, compliteEvent is set and the popup is closed.
        	/// </summary>
        	internal void SearchRetoms(){
        		foreach (var plugin in MainWindowViewModel.FinderPlugins) {
        			plugin.OnRetomSearchMessageResive += RetomFindEvent;
        		}

        		for (int i = 0; i < 5; i++) {
        			foreach (var plugin in MainWindowViewModel.FinderPlugins) {
        				plugin.StartSearchRetoms ();
        			}

        			Thread.Yield ();
        			if (complete.WaitOne (2000)) {
        				if (retomContext.state.findRetom != null) {
        					// The swap runs on the UI thread through Invoke because it changes
        					// collections that may be bound to the view. The delegate is created
        					// once and cached in replaceFoundRetomAction.
        					retomContext.state.viewModel.Invoke (retomContext.replaceFoundRetomAction ?? (retomContext.replaceFoundRetomAction = new Action(retomContext.ReplaceFoundRetom)));
        				}

        				// Set whenever the wait succeeds, whether or not a device was stored, so a
        				// thread waiting on compliteEvent is released either way.
        				retomContext.state.compliteEvent.Set ();
        				retomContext.state.viewModel.Invoke (closePopupAction ?? (closePopupAction = new Action(ClosePopup)));
        			}

        			Thread.Yield ();
        		}
        	}
        	
        	internal void ClosePopup () => PopupWindow.Close(true);
        }
        /// <summary>
        /// Ties a waiting popup to two events: one marks that the ping wait has started, the other
        /// that it has finished.
        /// </summary>
        private sealed class PingTestContext{
        	public AutoResetEvent wait_testing_starting;
        	public AutoResetEvent wait_testing_complite;
        	public WaitingPopup PopupWindow;
        	public MainWindowViewModel.RetomSearchTarget retomContext;
        	public PingTestContext() {}
        	/// <summary>
        	/// The object parameter is not read and only gives the method a one-argument callback
        	/// shape. While the status stays Progress it sleeps in 100 ms steps; ++t &lt; 100
        	/// allows at most 99 steps, about 9.9 seconds. The completion event is set and the
        	/// popup closed whatever the final status is.
        	/// </summary>
        	internal void WaitPingResult(object a){
        		wait_testing_starting.Set ();
        		int t = 0;
        		while (retomContext.retom.Communication.NET_RetomFindStatus == RetomStatusEnum.Progress && ++t < 100) {
        			Thread.Yield ();
        			Thread.Sleep (100);
        		}
        		wait_testing_complite.Set ();
        		retomContext.state.viewModel.Invoke (new Action(() => {
        			PopupWindow.Close (true); }));
        	}
        	internal void ClosePopup() => PopupWindow.Close (true);
        	
        }
        /// <summary>
        /// State for waiting on the firmware-check step: start and completion events, the dialog to
        /// close and cached close delegates.
        /// </summary>
        private sealed class FirmwareCheckContext{
        	public AutoResetEvent waite_assign_running;
        	public WaitingPopup whaitDialog;
        	public AutoResetEvent waite_assign_complite;
        	public MainWindowViewModel.RetomSearchTarget retomContext;
        	public Action statusChangedAction;
        	public Action assignCompletedAction;
        	public FirmwareCheckContext() {}
        	/// <summary>
        	/// Checks up to 20 times. If the status has left Finded and PingFailed, the dialog
        	/// closes at once. Otherwise it waits up to 500 ms for the completion event, so the
        	/// timeout close comes after about 10 seconds. All three paths close the dialog the
        	/// same way; only the delegate used differs.
        	/// </summary>
        	internal void WaitFirmwareCheck(object a){
        		waite_assign_running.Set ();
        		for (int i = 0; i < 20; ++i) {
        			if (retomContext.retom.Communication.NET_RetomFindStatus != RetomStatusEnum.Finded && retomContext.retom.Communication.NET_RetomFindStatus != RetomStatusEnum.PingFailed) {
        				retomContext.state.viewModel.Invoke (statusChangedAction ?? (statusChangedAction = new Action(CloseOnStatusChanged)));
        				return;
        			}

        			if (waite_assign_complite.WaitOne (500)) {
        				retomContext.state.viewModel.Invoke (assignCompletedAction ?? (assignCompletedAction = new Action(CloseOnAssignCompleted)));
        				return;
        			}
        		}

        		retomContext.state.viewModel.Invoke (new Action(CloseOnTimeout));
        	}
        	
        	internal void CloseOnStatusChanged() => whaitDialog.Close(true);
        	
        	internal void CloseOnAssignCompleted() => whaitDialog.Close(true);
        	
        	internal void CloseOnTimeout() => whaitDialog.Close(true);
        }
        /// <summary>
        /// Same pattern as FirmwareCheckContext, but it also asks the plugins to check access to
        /// the device while waiting.
        /// </summary>
        private sealed class FindProcessAssignContext{
        	public AutoResetEvent waite_assign_running;
        	public AutoResetEvent waite_assign_complite;
        	public WaitingPopup whaitDialog;
        	public MainWindowViewModel.RetomSearchTarget retomContext;
        	public Action connectedAction;
        	public Action assignCompletedAction;
        	public FindProcessAssignContext() {}
        	/// <summary>
        	/// Runs up to 30 rounds of a one-second wait for the completion event, about 30 seconds
        	/// before the timeout close. If the IP status is Success and the find status has moved
        	/// past Finded and PingFailed, it waits one further span and closes.
        	/// </summary>
        	internal void WaitAssign(object a){
        		waite_assign_running.Set ();
        		for (int i = 0; i < 30; ++i) {
        			// i % 10 == 0 holds for i = 0, 10 and 20, so every plugin is asked to start
        			// the access check three times.
        			if (i % 10 == 0)
        				MainWindowViewModel.FinderPlugins.ForEach (retomContext.startCheckAccessAction ?? (retomContext.startCheckAccessAction = new Action<IRetomFinderClient>(retomContext.StartCheckAccess)));
        			if (retomContext.retom.Communication.NET_IPStatus == System.Net.NetworkInformation.IPStatus.Success && retomContext.retom.Communication.NET_RetomFindStatus != RetomStatusEnum.Finded && retomContext.retom.Communication.NET_RetomFindStatus != RetomStatusEnum.PingFailed) {
        				// The result of this wait is ignored, so the dialog closes after at most
        				// 15 seconds whether or not the event was set.
        				waite_assign_complite.WaitOne (15000);
        				retomContext.state.viewModel.Invoke (connectedAction ?? (connectedAction = new Action(CloseOnConnected)));
        				return;
        			}

        			if (waite_assign_complite.WaitOne (1000)) {
        				retomContext.state.viewModel.Invoke (assignCompletedAction ?? (assignCompletedAction = new Action(CloseOnAssignCompleted)));
        				return;
        			}
        		}

        		retomContext.state.viewModel.Invoke (new Action(CloseOnTimeout));
        	}
        	
        	internal void CloseOnConnected() => whaitDialog.Close(true);
        	
        	internal void CloseOnAssignCompleted() => whaitDialog.Close(true);
        	
        	internal void CloseOnTimeout() => whaitDialog.Close(true);
        }
        /// <summary>
        /// Pairs one device with the connect state whose view model owns the dialogs.
        /// </summary>
        private sealed class RetomContext{
        	public Retom retom;
        	public MainWindowViewModel.ConnectStartState owner;
        	public RetomContext() {}
        }
        private sealed class FirmwareUpdateQuestionContext{
        	public MessageBoxResult messres;
        	public MainWindowViewModel.RetomContext retomContext;
        	public FirmwareUpdateQuestionContext() {}
        	/// <summary>
        	/// The message is filled with the device's serial number, current firmware version and
        	/// required version, and the view model's Parent is the owner window. The Yes/No/Cancel
        	/// choice is stored in messres for the caller to read after the call.
        	/// </summary>
        	internal void ShowFirmwareUpdateQuestion(){
        		messres = DranoVan.Windows.Core.MessageBox.Show ((System.Windows.Window)retomContext.owner.viewModel.Parent, string.Format (LanguageResource.GetResource().MainWindow_StartRetomFirmwareUpdate, retomContext.retom.RetomSN, retomContext.retom.FirmwareVersion, retomContext.retom.RequiredVersion), LanguageResource.GetResource().MainWindow_FirmwareVersionLessThanRecommended, MessageBoxButton.YesNoCancel, MessageBoxImage.Hand);
        	}
        }
        /// <summary>
        /// The static delegate fields keep delegates for reuse; Instance gives one shared object
        /// whose instance methods can serve as their targets.
        /// </summary>
        [Serializable]
        private sealed class CachedLambdas{
        	public static readonly CachedLambdas Instance = new CachedLambdas();
        	public static Func<Retom, bool> RetomFilterA;
        	public static Func<Retom, bool> RetomFilterB;
        	public static Func<Retom, int> RetomNumberSelector;
        	public static Action CachedAction;
        	public static Func<ChangeKeyStruct, bool> ChangeKeyFilterA;
        	public static Func<ChangeKeyStruct, object> ChangeKeyValueA;
        	public static Func<ChangeKeyStruct, bool> ChangeKeyFilterB;
        	public static Func<ChangeKeyStruct, object> ChangeKeyValueB;
        	public static Func<ChangeKeyStruct, bool> ChangeKeyFilterC;
        	public static Func<ChangeKeyStruct, object> ChangeKeyValueC;
        	public static Func<AnalogOutputInfo, bool> ActiveControlledFilter;
        	public static Func<AnalogOutputInfo, string> ActiveControlledName;
        	public static Func<AnalogOutputInfo, bool> SubstitutionFilter;
        	public static Func<AnalogOutputInfo, string> SubstitutionName;
        	public static Func<AnalogOutputInfo, bool> SourceDisconnectFilter;
        	public static Func<AnalogOutputInfo, string> SourceDisconnectName;
        	public static Func<AnalogOutputInfo, bool> InfoMissingFilter;
        	public static Func<AnalogOutputInfo, string> InfoMissingName;
        	public static Func<AnalogOutputInfo, bool> SourceMissingFilter;
        	public static Func<AnalogOutputInfo, string> SourceMissingName;
        	public static Func<AnalogOutputInfo, bool> ActiveOnlyFilterA;
        	public static Func<AnalogOutputInfo, bool> ActiveOnlyFilterB;
        	public static Func<AnalogOutputInfo, string> ActiveOnlyName;
        	public static Func<KeyValuePair<Type,System.ComponentModel.Composition.ExportAttribute>, bool> ExportFilter;
        	public static Func<KeyValuePair<Type,System.ComponentModel.Composition.ExportAttribute>, Type> ExportTypeSelector;
        	public static EventHandler CachedHandler;
        	public static Func<string, string> StringSelector;
        	public static Func<KeyValuePair<Retom,string[]>, string> RetomSignalsSelector;
        	public CachedLambdas() {}
        	internal bool IsConnected(Retom x) => x.IsConnected;
        	
        	/// <summary>
        	/// A bitwise test against each flag is true when that bit is set. IsActive|IsControl
        	/// passes, while IsActive alone fails.
        	/// </summary>
        	internal bool IsActiveControlled(AnalogOutputInfo x) => (x.ChanelStatus & AnalogChanelStatusEnum.IsActive) > 0 && (x.ChanelStatus & AnalogChanelStatusEnum.IsControl) > 0;
        	
        	internal string GetActiveControlledName(AnalogOutputInfo x) => x.Name;
        	
        	internal bool IsSubstitution(AnalogOutputInfo x) => (x.ChanelStatus & AnalogChanelStatusEnum.IsSubstitution) > 0;
        	
        	internal string GetSubstitutionName(AnalogOutputInfo x) => x.Name;
        	
        	internal bool IsSourceDisconnect(AnalogOutputInfo x) => (x.ChanelStatus & AnalogChanelStatusEnum.IsSourceDisconnect) > 0;
        	
        	internal string GetSourceDisconnectName(AnalogOutputInfo x) => x.Name;
        	
        	internal bool IsInfoMissing(AnalogOutputInfo x) => (x.ChanelStatus & AnalogChanelStatusEnum.IsInfoMissing) > 0;
        	
        	internal string GetInfoMissingName(AnalogOutputInfo x) => x.Name;
        	
        	internal bool IsSourceMissing(AnalogOutputInfo x) => (x.ChanelStatus & AnalogChanelStatusEnum.IsSourceMissing) > 0;
        	
        	internal string GetSourceMissingName(AnalogOutputInfo x) => x.Name;
        	
        	/// <summary>
        	/// Equality, not a bit test: true only when IsActive is the sole flag, so
        	/// IsActive|IsControl gives false. IsActiveOnlyChannel below has the same body.
        	/// </summary>
        	internal bool IsActiveOnly(AnalogOutputInfo x) => x.ChanelStatus == AnalogChanelStatusEnum.IsActive;
        	
        	internal bool IsActiveOnlyChannel(AnalogOutputInfo x) => x.ChanelStatus == AnalogChanelStatusEnum.IsActive;
        	
        	internal string GetActiveOnlyName(AnalogOutputInfo x) => x.Name;
        }
        /// <summary>
        /// Keeps one emergency channel so MatchesChannel can be used as a predicate that picks
        /// analog outputs with the same Index.
        /// </summary>
        private sealed class EmergencyChannelMatch{
        	public EmergencyAnalogOutput emergency_chanel;
        	public EmergencyChannelMatch() {}
        	internal bool MatchesChannel(AnalogOutputInfo x) => x.Index == emergency_chanel.Index;
        }
    }
}
