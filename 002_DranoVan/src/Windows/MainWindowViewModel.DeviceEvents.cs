/*
 * Handles events raised by the device driver layer for the main window view model. Change
 * notifications from the device info object are split by flag into per-category virtual hooks, and
 * start, stop and status signals update the view model's connection, power and running state.
 * Fault reports become localized text lines shown in a single message box, after the running
 * process is stopped. Watch-dog command events add and remove waiting-popup entries under
 * _lockWaiteEvent, and progress events write their percentage into the matching entry of
 * _waitingPopupCommandsDictionary. Changes to the working device collection start or stop access
 * checks through each finder plugin, and many hooks are empty virtual methods for derived view
 * models to override.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Dynamics.Frameworks.Relay.Xaml;
using CalvaZa.Log;
using CalvaZa.Tools;
using DranoVan.Windows.Base;
using DranoVan.Windows.Controls;
using DranoVan.Windows.Core;
using RetDriver.Driver;
using RetDriver.Info;
using RetDriver.Info.Find;
using RetDriver.Info.Mms;
using RetDriver.Resources;
using RetDriver.Server;
using RetDriver.Info.Base;
using RetomStatusEnum = RetDriver.Driver.RetomStatusEnum;

namespace DranoVan.Windows
{
  public abstract partial class MainWindowViewModel : Base.ViewModelBase
  {
    #region Methods

    #region WaitingPopup
    /// <summary>
    /// Unsubscribes itself and clears the field when the waiting popup closes, so the closed window
    /// is no longer referenced and a later popup starts from a null field.
    /// </summary>
    private void WaitingPopupWindow_Closed(object sender, EventArgs e)
    {
      // Guards against a second call after the field has already been cleared.
      if (_waitingPopupWindow != null)
      {
        _waitingPopupWindow.Closed -= WaitingPopupWindow_Closed;
        _waitingPopupWindow = null;
      }
    }

    /// <summary>
    /// Copies a device's progress into the waiting-popup entry whose device GUID matches the
    /// sender; senders that are not Retom are ignored.
    /// </summary>
    private void RetomInfo_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      Retom retom = sender as Retom;
      if (retom == null) { return; }
      // The LINQ query is deferred, so the dictionary keys are actually enumerated at
      // FirstOrDefault below, while _lockWaiteEvent is held.
      IEnumerable<WaitingPopup.RetomCommandsListType> keys = from x in _waitingPopupCommandsDictionary.Keys where x.Retom.GUID.Equals(retom.GUID) select x;
      lock (_lockWaiteEvent)
      {
        // Only the first matching entry is updated; if no entry exists for this device, the
        // progress value is dropped.
        WaitingPopup.RetomCommandsListType key = keys.FirstOrDefault();
        if (key != null)
        {
          key.IsHaveProgressEvent = true; key.ProgressPercentage = e.ProgressPercentage;
        }
      }

    }

    /// <summary>
    /// Dispatches a change notification by its InfoChangeType flags. Each flag is tested on its
    /// own, so an event carrying AnalogOutput | DigitalOutput reaches both hooks, and OnInfoChanged
    /// runs after all category hooks.
    /// </summary>
    private void RetomInfo_InfoChangeEvent(object sender, InfoEventArgs e)
    {
      #region Retom
      // A result above zero means the Retom bit is set in the combined flags.
      if ((e.InfoChangeType & InfoChangeEventEnum.Retom) > 0)
      {
        OnRetomChanged(sender as Retom, e);

      }
      #endregion

      #region AnalogInput
      if ((e.InfoChangeType & InfoChangeEventEnum.AnalogInput) > 0)
      {
        OnAnalogInputsChanged(sender, e);

      }
      #endregion

      #region AnalogOutput
      if ((e.InfoChangeType & InfoChangeEventEnum.AnalogOutput) > 0)
      {
        OnAnalogOutputsChanged(sender, e);
        // Analog output changes are also queued with their property name and item in
        // _analogOutputsAssyncChangeList, in addition to calling the hook.
        _analogOutputsAssyncChangeList.Add(new ChangeKeyStruct { Key = e.PropertyName, Item = e.Sender });
      }
      #endregion

      #region DigitalInput
      if ((e.InfoChangeType & InfoChangeEventEnum.DigitalInput) > 0)
      {
        OnDigitalInputsChanged(sender, e);

      }
      #endregion

      #region DigitalOutput
      if ((e.InfoChangeType & InfoChangeEventEnum.DigitalOutput) > 0)
      {
        OnDigitalOutputsChanged(sender, e);

      }
      #endregion

      #region WorkingRetoms
      // Unlike the bit tests above, this switch matches only when InfoChangeType equals
      // WorkingRetoms exactly; an event that combines it with another flag falls to default.
      switch (e.InfoChangeType)
      {
        case InfoChangeEventEnum.WorkingRetoms:
          {
            // Devices in NewData get the ADC handler attached and devices in OldData get it
            // detached; OfType skips any element that is not a Retom.
            if (e.NewData is IEnumerable evo)
            {
              IEnumerable<Retom> rtms = evo.OfType<Retom>();
              foreach (Retom t in rtms)
              {
                if (t != null) { t.RetomADCEvent += Retom_RetomADCEvent; }
              }
            }
            if (e.OldData is IEnumerable evn)
            {
              IEnumerable<Retom> rtms = evn.OfType<Retom>();
              foreach (Retom t in rtms)
              {
                if (t != null) { t.RetomADCEvent -= Retom_RetomADCEvent; }
              }
            }
            break;
          }
        case InfoChangeEventEnum.NONE:
        default:
          break;
      }
      #endregion

      OnInfoChanged(sender, e);
    }

    /// <summary>
    /// Forwards an oscillogram only when the event carries a COMTRADE file path; a null or empty
    /// path is ignored.
    /// </summary>
    private void Retom_RetomADCEvent(object sender, RetomADCEventArgs e)
    {
      if (!string.IsNullOrEmpty(e.ComtradeFile))
        OnOscilloscopeTriggerFire(sender as Retom, e.ComtradeFile);
    }

    /// <summary>
    /// Метод обработки ошибки ретома
    /// </summary>
    protected virtual void OnFaultRetomEvent(Retom retom, RetomFaultArgs e)
    {
      ILanguageResource driver_res = LanguageResource.GetResource(null);
      IList<string> faults = null;
      // The emergency state is parsed from the message before the device check, so it runs even
      // when retom is null.
      EmergencyStateRetom emergency = EmergencyStateRetom.Deserialize(e.Message);
      // When retom is null, faults stays null: OnFaultEvent still stops the process but shows no
      // dialog, because it skips a null list.
      if (retom != null)
      {
        if (faults == null) { faults = new List<string>(); } else { faults.Clear(); }
        // Each power or connection flag adds one line formatted with the device name and serial
        // number; several flags produce several lines.
        if (e.Power.RedButton)
        { faults.Add(string.Format(driver_res.Logging_Driver_Fault_Power_RedButton, LanguageResource.GetNameByType(driver_res, retom.Type), LanguageResource.GetSerialNumberByType(driver_res, retom.Type, retom.RetomSN))); }
        if (e.Power.AuxDC)
        { faults.Add(string.Format(driver_res.Logging_Driver_Fault_Power_AuxDC, LanguageResource.GetNameByType(driver_res, retom.Type), LanguageResource.GetSerialNumberByType(driver_res, retom.Type, retom.RetomSN))); }
        if (e.Power.AuxDC_ShC)
        { faults.Add(string.Format(driver_res.Logging_Driver_Fault_Power_AuxDC_ShC, LanguageResource.GetNameByType(driver_res, retom.Type), LanguageResource.GetSerialNumberByType(driver_res, retom.Type, retom.RetomSN))); }
        if (e.Power.Overheat)
        { faults.Add(string.Format(driver_res.Logging_Driver_Fault_Power_Overheat, LanguageResource.GetNameByType(driver_res, retom.Type), LanguageResource.GetSerialNumberByType(driver_res, retom.Type, retom.RetomSN))); }
        if (e.Power.Shutdown)
        { faults.Add(string.Format(driver_res.Logging_Driver_Fault_Power_Shutdown, LanguageResource.GetNameByType(driver_res, retom.Type), LanguageResource.GetSerialNumberByType(driver_res, retom.Type, retom.RetomSN))); }
        if (e.Power.Over14A)
        { faults.Add(string.Format(driver_res.Logging_Driver_Fault_Power_Over14A, LanguageResource.GetNameByType(driver_res, retom.Type), LanguageResource.GetSerialNumberByType(driver_res, retom.Type, retom.RetomSN))); }
        if (e.Power.Over20A)
        { faults.Add(string.Format(driver_res.Logging_Driver_Fault_Power_Over20A, LanguageResource.GetNameByType(driver_res, retom.Type), LanguageResource.GetSerialNumberByType(driver_res, retom.Type, retom.RetomSN))); }
        if (e.Connect.TimeOut)
        { faults.Add(string.Format(driver_res.Logging_Driver_Fault_Connect_TimeOut, LanguageResource.GetNameByType(driver_res, retom.Type), LanguageResource.GetSerialNumberByType(driver_res, retom.Type, retom.RetomSN))); }
        // Each emergency output is matched to a device channel by Index; entries with no Index, or
        // with no channel at that Index, are skipped.
        if (emergency.EmergencyInfo.Analog.IsFault)
        {
          foreach (EmergencyStateRetom.EmergencyAnalogOutput emergency_chanel in emergency.EmergencyInfo.Analog.Outputs)
          {
            if (!emergency_chanel.Index.HasValue)
            { continue; }
            AnalogOutputInfo chanel = retom.RetomAnalogOutputChanels.FirstOrDefault(x => x.Index == emergency_chanel.Index);
            if (chanel == null)
              continue;
            // Each detected condition clears Normal and sets Fault plus its own bit, so conditions
            // combine: an overload together with overheating leaves Fault | Overload | Overheat on
            // the channel.
            if (emergency_chanel.Overload > EmergencyStateRetom.EmergencyAnalogOutput.OverLoadEnum.None)
            {
              chanel.ChanelStatus &= ~AnalogChanelStatusEnum.Normal;
              chanel.ChanelStatus |= AnalogChanelStatusEnum.Fault | AnalogChanelStatusEnum.Overload; // Неисправность канала - перегрузка 4
            }

            if (emergency_chanel.Overheat ?? false)
            {
              chanel.ChanelStatus &= ~AnalogChanelStatusEnum.Normal;
              chanel.ChanelStatus |= AnalogChanelStatusEnum.Fault | AnalogChanelStatusEnum.Overheat; // Неисправность канала - нагрев 5
            }

            if (emergency_chanel.ExternVoltage ?? false)
            {
              chanel.ChanelStatus &= ~AnalogChanelStatusEnum.Normal;
              chanel.ChanelStatus |= AnalogChanelStatusEnum.Fault | AnalogChanelStatusEnum.ExternVoltage; // Неисправность канала - внешнее напряжение 6
            }
            if (emergency_chanel.Upower ?? false)
            {
              chanel.ChanelStatus &= ~AnalogChanelStatusEnum.Normal;
              chanel.ChanelStatus |= AnalogChanelStatusEnum.Fault | AnalogChanelStatusEnum.Shutdown;
            }

            if (emergency_chanel.RangeOver ?? false)
            {
              chanel.ChanelStatus &= ~AnalogChanelStatusEnum.Normal;
              chanel.ChanelStatus |= AnalogChanelStatusEnum.Fault | AnalogChanelStatusEnum.RangeOver;
            }
          }
        }
        // Device-level channel flags add a line that lists the affected channel names joined by ";
        // ". For overload, a channel must have both Fault and Overload; the other conditions check
        // only their own bit.
        if ((retom.RetomChanelStatus & RetomChanelStatusEnum.Overload) > 0)
          faults.Add(string.Format(driver_res.Logging_Driver_Fault_Channel_Overload, LanguageResource.GetNameByType(driver_res, retom.Type), LanguageResource.GetSerialNumberByType(driver_res, retom.Type, retom.RetomSN), string.Join("; ", retom.RetomAnalogOutputChanels.Where(x => (x.ChanelStatus & AnalogChanelStatusEnum.Fault) > 0 && (x.ChanelStatus & AnalogChanelStatusEnum.Overload) > 0).Select(x => x.Name))));
        if ((retom.RetomChanelStatus & RetomChanelStatusEnum.Overheat) > 0)
          faults.Add(string.Format(driver_res.Logging_Driver_Fault_Channel_Overheat, LanguageResource.GetNameByType(driver_res, retom.Type), LanguageResource.GetSerialNumberByType(driver_res, retom.Type, retom.RetomSN), string.Join("; ", retom.RetomAnalogOutputChanels.Where(x => (x.ChanelStatus & AnalogChanelStatusEnum.Overheat) > 0).Select(x => x.Name))));
        if ((retom.RetomChanelStatus & RetomChanelStatusEnum.ExternVoltage) > 0)
          faults.Add(string.Format(driver_res.Logging_Driver_Fault_Channel_ExternVoltage, LanguageResource.GetNameByType(driver_res, retom.Type), LanguageResource.GetSerialNumberByType(driver_res, retom.Type, retom.RetomSN), string.Join("; ", retom.RetomAnalogOutputChanels.Where(x => (x.ChanelStatus & AnalogChanelStatusEnum.ExternVoltage) > 0).Select(x => x.Name))));
        if ((retom.RetomChanelStatus & RetomChanelStatusEnum.Shutdown) > 0)
          faults.Add(string.Format(driver_res.Logging_Driver_Fault_Channel_Shutdown, LanguageResource.GetNameByType(driver_res, retom.Type), LanguageResource.GetSerialNumberByType(driver_res, retom.Type, retom.RetomSN), string.Join("; ", retom.RetomAnalogOutputChanels.Where(x => (x.ChanelStatus & AnalogChanelStatusEnum.Shutdown) > 0).Select(x => x.Name))));
        if ((retom.RetomChanelStatus & RetomChanelStatusEnum.RangeOver) > 0)
          faults.Add(string.Format(driver_res.Logging_Driver_Fault_Channel_RangeOver, LanguageResource.GetNameByType(driver_res, retom.Type), LanguageResource.GetSerialNumberByType(driver_res, retom.Type, retom.RetomSN), string.Join("; ", retom.RetomAnalogOutputChanels.Where(x => (x.ChanelStatus & AnalogChanelStatusEnum.RangeOver) > 0).Select(x => x.Name))));

        // Matches channels whose status is exactly Fault with no other bit set, meaning a fault
        // without any specific cause recorded above.
        if ((retom.RetomChanelStatus & RetomChanelStatusEnum.Fault) > 0 && retom.RetomAnalogOutputChanels.Any(x => x.ChanelStatus == AnalogChanelStatusEnum.Fault))
          faults.Add(string.Format(driver_res.Logging_Driver_Fault_Channel_Shutdown, LanguageResource.GetNameByType(driver_res, retom.Type), LanguageResource.GetSerialNumberByType(driver_res, retom.Type, retom.RetomSN), string.Join("; ", retom.RetomAnalogOutputChanels.Where(x => x.ChanelStatus == AnalogChanelStatusEnum.Fault).Select(x => x.Name))));
        // If no cause was recognized, a generic unknown-fault line is shown and the raw message is
        // logged at error level.
        if (faults.Count == 0)
        {
          faults.Add(string.Format(driver_res.Logging_Driver_Fault_Unknown, LanguageResource.GetNameByType(driver_res, retom.Type), LanguageResource.GetSerialNumberByType(driver_res, retom.Type, retom.RetomSN)));
          Logging.LogWriteLine<MainWindowViewModel>(string.Format(DranoVan.Windows.Resources.LanguageResource.GetResource(null).MainWindow_UnknownFault, e.Message), Logging.LogLevelEnum.Error);
        }
      }
      OnFaultEvent(DranoVan.Windows.Resources.LanguageResource.GetResource(null).MainWindow_Fault_Title, faults);
    }

    /// <summary>
    /// Метод обработки ошибки MMS
    /// </summary>
    protected virtual void OnFaultMmsEvent(MmsFaultEventArgs e)
    {
      // An MMS fault is shown as a single line holding the exception text.
      OnFaultEvent(DranoVan.Windows.Resources.LanguageResource.GetResource(null).MainWindow_MmsFault_Title, new string[] { e.Exception });
    }

    /// <summary>
    /// Stops the running process once per burst of faults: _is_fault_stopt blocks further Stop
    /// calls until the Stop callback clears it. The dialog is then skipped when the parent is not
    /// loaded or when a message box with the same title is already open.
    /// </summary>
    private void OnFaultEvent(string title, IList<string> faultStrings)
    {
      if (!_is_fault_stopt)
      {
        _is_fault_stopt = true;
        Stop(() =>
        { _is_fault_stopt = false; });
        OnProcessStoped();
      }
      // If the parent control is not loaded, the method returns without a dialog; the stop above
      // has already been requested.
      if (Parent is ContentControl && !(Parent as ContentControl).IsLoaded) { return; }
      // With no parent, the main window's owned windows are searched, so a second box with the
      // same caption is not stacked on an open one.
      if (Parent == null && Application.Current != null && Application.Current.MainWindow != null)
      {
        foreach (Window w in Application.Current.MainWindow.OwnedWindows)
        {
          if (w is Core.MessageBox && (w as Core.MessageBox).Caption == title)
          {
            return;
          }
        }
      }

      // A null list means stop only, with no dialog.
      if (faultStrings != null)
      {
        // The dialog is shown through Invoke; any exception raised while showing it is logged
        // instead of passed to the caller.
        Invoke((Action)delegate
        {
          try
          {
            // A missing or non-Style resource yields null through the "as" cast, and that value is
            // passed on as the style.
            Style style = XamlResourceHelper.TryGetResource("MessageBoxExtendedStyle") as Style;
            System.Windows.MessageBoxResult result = Core.MessageBox.Show((Window)Parent, string.Join("\n", faultStrings), title, MessageBoxButton.OK, MessageBoxImage.Hand, style);
          }
          catch (Exception ex)
          {
            Logging.LogWriteException<MainWindowViewModel>(ex);
          }
        });
      }
    }

    /// <summary>
    /// A start clears the test-complete flag before marking the device as running.
    /// </summary>
    protected virtual void OnStartRetomEvent(object sender, RetomStartStopEventArgs e)
    {
      _is_test_complite_resive = false;
      IsRetomRunning = true;
    }

    /// <summary>
    /// The test-complete flag is set under _lockObject; IsRetomRunning is cleared only when no wait
    /// for test completion is pending.
    /// </summary>
    protected virtual void OnStopRetomEvent(object sender, RetomStartStopEventArgs e)
    {
      lock (_lockObject)
      {
        _is_test_complite_resive = true;
        bool testRetoms = _is_in_test;
      }
      if (!_is_wait_test_complete)
        IsRetomRunning = false;
    }

    protected virtual void OnMmsStateChanged(object sender, MmsStateEventArgs e) { }

    /// <summary>
    /// Only Exception sync states produce a dialog, scheduled through _uiFactory; if Data is not a
    /// string, the line passed is null.
    /// </summary>
    protected virtual void OnSyncStateEvent(SyncStateEventArgs e)
    {
      SyncStateStructure syncState = e.Data;
      if (syncState.Type == SyncStateEnum.Exception)
      {
        _uiFactory.StartNew(() =>
        {
          OnFaultEvent(DranoVan.Windows.Resources.LanguageResource.GetResource(null).MainWindow_SyncFault_Title, new[] { syncState.Data as string });
        });
      }
    }

    protected virtual void OnInfoChanged(object sender, InfoEventArgs e)
    { }

    protected virtual void OnOscilloscopeTriggerFire(Retom sender, string oscill_path)
    { }

    /// <summary>
    /// Add and Remove start or stop checks for the changed items only, Reset restarts checks for
    /// the whole current WorkingRetoms, and Replace and Move are ignored.
    /// </summary>
    protected virtual void OnWorkingRetomCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
          StartRetomCollectionCheckAccess(e.NewItems.OfType<Retom>());
          break;
        case NotifyCollectionChangedAction.Remove:
          StopRetomCollectionCheckAccess(e.OldItems.OfType<Retom>());
          break;
        case NotifyCollectionChangedAction.Reset:
          StartRetomCollectionCheckAccess(_retomInfo.WorkingRetoms);
          break;
        case NotifyCollectionChangedAction.Replace:
        case NotifyCollectionChangedAction.Move:
        default:
          break;
      }
    }

    /// <summary>
    /// Asks every finder plugin to check every device. In design mode or without plugins, it
    /// instead sets each device's find and IP status to Unknown and its association to null.
    /// </summary>
    private void StartRetomCollectionCheckAccess(IEnumerable<Retom> retomCollection)
    {
      if (retomCollection != null)
      {
        if (!CalvaZa.Tools.DesignMode.IsInDesignMode && FinderPlugins != null)
        {
          foreach (Retom retom in retomCollection)
          {
            foreach (IRetomFinderClient plugin in FinderPlugins)
              plugin.StartCheckAccessRetom(retom);
          }
        }
        else
        {
          foreach (Retom retom in retomCollection)
          {
            retom.Communication.NET_RetomFindStatus = RetDriver.Info.Find.RetomStatusEnum.Unknown;
            retom.Communication.NET_IPStatus = System.Net.NetworkInformation.IPStatus.Unknown;
            retom.Communication.IsAssociated = null;
          }
        }
      }
    }

    /// <summary>
    /// Stops checks only outside design mode and with plugins present; the devices' network status
    /// fields are left unchanged here.
    /// </summary>
    private void StopRetomCollectionCheckAccess(IEnumerable<Retom> retomCollection)
    {
      if (retomCollection != null && !CalvaZa.Tools.DesignMode.IsInDesignMode && FinderPlugins != null)
      {
        foreach (Retom retom in retomCollection)
        {
          foreach (IRetomFinderClient plugin in FinderPlugins)
            plugin.StopCheckAccessRetom(retom);
        }
      }
    }

    protected virtual void OnRetomChanged(Retom sender, InfoEventArgs e)
    {
    }

    protected virtual void OnAnalogInputsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    { }

    protected virtual void OnAnalogInputsChanged(object sender, InfoEventArgs e)
    {
    }

    protected virtual void OnAnalogOutputsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    { }

    protected virtual void OnAnalogOutputsChanged(object sender, InfoEventArgs e)
    {
    }

    protected virtual void OnDigitalInputsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    { }

    protected virtual void OnDigitalInputsChanged(object sender, InfoEventArgs e)
    { }

    protected virtual void OnDigitalOutputsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    { }

    protected virtual void OnDigitalOutputsChanged(object sender, InfoEventArgs e)
    { }

    /// <summary>
    /// Maps driver status signals onto view model state; events already marked Handled are ignored.
    /// </summary>
    protected virtual void OnRetomEvent(object sender, RetomEventArgs e)
    {
      if (e.Handled) { return; } // Событие отменено

      switch (e.Signal)
      {
        // Connected enables power control and marks the thread stopped; Disconnected reverses this
        // and also clears the stop-in-progress flag.
        case RetomStatusEnum.Connected:
          IsConnected = true;
          CanPower = true;
          ThreadStatus = MainThreadStatus.Stoped;
          break;

        case RetomStatusEnum.Disconnected:
          IsConnected = false;
          CanPower = false;
          ThreadStatus = MainThreadStatus.Stoped;
          _is_in_stop_process = false;
          break;

        case RetomStatusEnum.PowerOn:
          // IsPowerOn is not assigned here; only its change notification is raised, so bindings
          // read its value again.
          RaisePropertyChanged(() => IsPowerOn);
          IsRetomRunning = false;
          _is_in_stop_process = false;
          break;

        case RetomStatusEnum.PowerOff:
          RaisePropertyChanged(() => IsPowerOn);
          IsRetomRunning = false;
          ThreadStatus = MainThreadStatus.Stoped;
          _is_in_stop_process = false;
          break;

        case RetomStatusEnum.ConnectOK:
          ThreadStatus = MainThreadStatus.Runing;
          break;

        case RetomStatusEnum.ConnectError:
          break;

        case RetomStatusEnum.Test_Complite:
          // e.Value is cast to bool, and the thread is marked stopped only when the test reports
          // true.
          if ((bool)e.Value)
          {
            ThreadStatus = MainThreadStatus.Stoped;
          }
          break;

        case RetomStatusEnum.AddWatchDogEvent:
          // For the seven commands listed below, a watch-dog event adds a waiting-popup entry for
          // the sending device; other commands, and senders that are not Retom, add nothing.
          lock (_lockWaiteEvent)
          {
            if (e.Value is WatchDogEvent)
            {
              WatchDogEvent watch_dog_event = e.Value as WatchDogEvent;
              if (!(sender is Retom retom))
              { break; }
              // Добавление окна ожидания в список ожидания для определенных комманд.
              switch (watch_dog_event.Command)
              {
                case DriverCommandsEnum.RANGE_SET:

                case DriverCommandsEnum.CALIBRATION:

                case DriverCommandsEnum.START_TEST:

                case DriverCommandsEnum.STOP_TEST:

                case DriverCommandsEnum.STOP:

                case DriverCommandsEnum.NODE_RESET:

                case DriverCommandsEnum.FACTORY_SHUTDOWN:
                  //Добавление комманды в диспетчер окон ожидания.
                  AddWaitPopUpStatus(retom, watch_dog_event.Command);
                  break;
                default:
                  break;
              }
            }
          }
          break;

        case RetomStatusEnum.RemoveWatchDogCommandEvent:
        // Both normal completion and timeout remove the entry for the same seven commands, so a
        // popup does not stay open after a command times out.
        case RetomStatusEnum.RemoveWatchDogCommandTimeOutEvent:
          lock (_lockWaiteEvent)
          {
            if (e.Value is WatchDogEvent)
            {
              WatchDogEvent watch_dog_event = e.Value as WatchDogEvent;
              if (!(sender is Retom retom))
              { break; }

              switch (watch_dog_event.Command)
              {
                case DriverCommandsEnum.RANGE_SET:

                case DriverCommandsEnum.CALIBRATION:

                case DriverCommandsEnum.START_TEST:

                case DriverCommandsEnum.STOP_TEST:

                case DriverCommandsEnum.STOP:

                case DriverCommandsEnum.NODE_RESET:

                case DriverCommandsEnum.FACTORY_SHUTDOWN:
                  // Удаление комманды из диспетчера окон ожидания.
                  RemoveWaitPopUpStatus(retom, watch_dog_event.Command);
                  break;
                default:
                  break;
              }
            }
          }
          break;

        // An automatic reset adds an AUTO_RESET entry directly, without a watch-dog event.
        case RetomStatusEnum.AutoReset:
          lock (_lockWaiteEvent)
          {
            if (!(sender is Retom retom))
            { break; }
            AddWaitPopUpStatus(retom, DriverCommandsEnum.AUTO_RESET);
          }
          break;

        case RetomStatusEnum.AutoResetCompleted:
          // Removal of AUTO_RESET waits one second on a thread-pool task, then runs through Invoke
          // under the lock, so the popup stays visible for at least that second after completion.
          new TaskFactory(TaskScheduler.Default).StartNew(() =>// с задержкой используем UI Dispatcher, чтобы обновить выполнение команды.
          {
            System.Threading.Thread.Sleep(1000);
            Invoke(() =>
            {
              lock (_lockWaiteEvent)
              {
                if (!(sender is Retom retom))
                { return; }
                RemoveWaitPopUpStatus(retom, DriverCommandsEnum.AUTO_RESET);
              }
            });
          });

          break;

        default:
          break;
      }
    }

    /// <summary>
    /// Empty hooks for asynchronous changes to the maximum, minimum and K-ratio data of analog
    /// outputs; derived view models override them.
    /// </summary>
    protected virtual void OnAnalogOutputsMaximumDataAssyncChanged(object sender, InfoEventArgs e)
    {
    }

    protected virtual void OnAnalogOutputsMinimumDataAssyncChanged(object sender, InfoEventArgs e)
    {
    }

    protected virtual void OnAnalogOutputsKRatioDataAssyncChanged(object sender, InfoEventArgs e)
    {
    }
    #endregion
    #endregion
  }
}
