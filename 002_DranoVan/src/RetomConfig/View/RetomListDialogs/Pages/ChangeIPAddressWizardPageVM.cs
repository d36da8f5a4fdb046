/*
 * Runs the IP-address change step of a wizard. Entering the page starts a background thread that
 * asks RetomFind to apply the new address, mask and gateway to Device. The thread then probes for
 * the device at the new address with ARP requests sent from each local IPv4 address. When a probe
 * answers, the device's communication settings are updated on the UI thread and IsOK is set.
 * Leaving the page sets _stop_wait and joins the thread, and _lockObject guards the _ip_thread
 * reference that the UI thread and the worker share. Command runs on the dispatcher after a
 * refusal, an ARP answer or the end of the retry loop, but not when the page is left.
 */
using RetDriver.Info;
using RetDriver.Info.Find;
using DranoVan.Windows.Base;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Windows;

namespace DranoVan.RetomConfig.View.RetomListDialogs.Pages
{
   public class ChangeIPAddressWizardPageVM : ViewModelBase
   {
      /// <summary>
      /// Worker running DoWaitChangeIP, or null when none runs; Enter starts a new worker only
      /// while this is null.
      /// </summary>
      private Thread _ip_thread = null;
      /// <summary>
      /// Manual-reset, so once Leave sets it, every later wait in the worker sees the stop until
      /// Enter resets it.
      /// </summary>
      private readonly ManualResetEvent _stop_wait = new ManualResetEvent(false);
      /// <summary>
      /// Guards the reads of _ip_thread and the worker's clearing of it in its finally block.
      /// </summary>
      private readonly Object _lockObject = new Object();

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private Retom
         _device;
      public Retom Device
      {
         get { return _device; }
         set
         {
            if (_device != value)
            {
               _device = value; RaisePropertyChanged("Device");
            }
         }
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private RelayCommand
         _command;
      public RelayCommand Command
      {
         get { return _command; }
         set
         {
            if (_command != value)
            {
               _command = value; RaisePropertyChanged("Command");
            }
         }
      }


      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private string
         _status;
      public string Progress
      {
         get { return _status; }
         set
         {
            if (_status != value)
            {
               _status = value; RaisePropertyChanged("Progress");
            }
         }
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private IPAddress
         _newIPAddress;
      public IPAddress NewIPAddress
      {
         get { return _newIPAddress; }
         set
         {
            if (_newIPAddress != value)
            {
               _newIPAddress = value; RaisePropertyChanged("NewIPAddress");
            }
         }
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private IPAddress
         _newMask;
      public IPAddress NewMask
      {
         get { return _newMask; }
         set
         {
            if (_newMask != value)
            {
               _newMask = value; RaisePropertyChanged("NewMask");
            }
         }
      }
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private IPAddress
         _newGateway;
      public IPAddress NewGateway
      {
         get { return _newGateway; }
         set
         {
            if (_newGateway != value)
            {
               _newGateway = value; RaisePropertyChanged("NewGateway");
            }
         }
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private bool
         _isOK;
      public bool IsOK
      {
         get { return _isOK; }
         set
         {
            if (_isOK != value)
            {
               _isOK = value; RaisePropertyChanged("IsOK");
            }
         }
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private Exception
         _exception;
      public Exception Exception
      {
         get { return _exception; }
         set
         {
            if (_exception != value)
            {
               _exception = value; RaisePropertyChanged("Exception");
            }
         }
      }


      public void WizzardPage_Enter(object sender, RoutedEventArgs e)
      {
         // Hands this instance to the page so the page can reach it.
         if (Parent is ChangeIPAddressWizardPage) (Parent as ChangeIPAddressWizardPage).ViewModel = this;
         
         Thread _ip_thread_;
         // The reference is copied under the lock because the worker may null the field at the
         // same moment.
         lock (_lockObject)
         {
            _ip_thread_ = _ip_thread;
         }

         if (_ip_thread_ == null)
         {
            // Clears a stop left over from an earlier Leave; otherwise the first WaitAny would
            // return index 1 at once and the new worker would quit.
            _stop_wait.Reset();

            _ip_thread = new Thread(DoWaitChangeIP);
            _ip_thread.Start();
         }
      }

      public void WizzardPage_Leave(object sender, RoutedEventArgs e)
      {
         // Signalled before joining so the worker's WaitAny returns within its current one-second
         // wait.
         _stop_wait.Set();
         Thread _ip_thread_;
         lock (_lockObject)
         {
            _ip_thread_ = _ip_thread;
         }
         if (_ip_thread_ != null)
         {
            // Gives the worker one second to notice the stop before aborting it.
            if (!_ip_thread_.Join(1000))
               _ip_thread_.Abort();
            _ip_thread = null;
         }
      }

      /// <summary>
      /// Stops any running worker before Enter starts a new one.
      /// </summary>
      public void Reload()
      {
         WizzardPage_Leave(null, null);
         WizzardPage_Enter(null, null);
      }

      private void DoWaitChangeIP()
      {
         try
         {
            ChangeIPAddressWizardPage parent = (Parent as ChangeIPAddressWizardPage);
            // Set by whichever ARP pool task gets an answer first; as an auto-reset event it
            // releases a single wait.
            AutoResetEvent retomFindARPRespondeEvent = new AutoResetEvent(false);


            // IsOK is a bound property, so it is changed on the UI thread.
            this.Dispatcher.Invoke(new Action(() => { IsOK = false; }));

            // If the device refuses the change, the page gets the error and Command runs, so the
            // wizard can report it.
            if (!RetomFind.SetIPAddress(Device, NewIPAddress, NewMask, NewGateway))
            {
               this.Dispatcher.Invoke(new Action(() =>
               {
                  Exception = new Exception("Не удалось установить IP-адрес: РЕТОМ недоступен.");
                  IsOK = false;
                  if (parent != null) parent.Expression = Exception;
                  if (Command != null) Command.Execute(Parent);
               }));
               
               return;
            }

            // Runs at most 59 rounds (i from 1 to 59), each waiting up to one second, so probing
            // stops after about a minute.
            for (int i = 1; i < 60; i++)
            {
               // The local IPv4 list is read again each round, so interfaces that appear during
               // the wait are also probed.
               IEnumerable<IPAddress> list = Dns.GetHostAddresses(Dns.GetHostName()).Where(ix => ix.AddressFamily == AddressFamily.InterNetwork);
               if (list == null || list.Count() == 0)
               {
                  Exception = new Exception("Не найдены сетевые интерфейсы.");
                  IsOK = false;
                  return;
               }

               foreach (var localIp in list)
               {
                  // Queues one pool task per local address per round; tasks from earlier rounds
                  // may still be running and can also set the event.
                  ThreadPool.QueueUserWorkItem((a) =>
                  {
                     Byte[] MacAddr = new Byte[6];
                     UInt32 MacAddrLen = (UInt32)MacAddr.Length;
                     Int32 _ip_desire = BitConverter.ToInt32(NewIPAddress.GetAddressBytes(), 0);
                     Int32 _ip_local = BitConverter.ToInt32(localIp.GetAddressBytes(), 0);

                     // An ARP answer for the new address is taken as proof that the device applied
                     // it.
                     if (RetomFind.SendARP(_ip_desire, _ip_local, MacAddr, ref MacAddrLen) == RetomFind.ARPStatusEnum.ERROR_SUCCESS)
                     {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                           {
                              Device.Communication.NET_IPAddress = NewIPAddress;
                              Device.Communication.NET_Netmask = NewMask;
                              Device.Communication.NET_IPGateway = NewGateway;
                              if (Device.Communication is RetDriver.Info.ViewModel.Communication)
                                 (Device.Communication as RetDriver.Info.ViewModel.Communication).BufferData = null;
                           }
                           Exception = null;
                           IsOK = true;
                           if (parent != null) parent.IsOK = true;
                        }));

                        // Wakes the loop's WaitAny with index 0.
                        retomFindARPRespondeEvent.Set();
                     }
                  });
               }


               // Index 0 means an ARP answer and index 1 means the page was left; WaitTimeout lies
               // outside 0..1, so the loop goes on to its next round.
               int idx = WaitHandle.WaitAny(new WaitHandle[] { retomFindARPRespondeEvent, _stop_wait }, 1000);
               if (idx >= 0 && idx < 2)
               {
                  // The page was left: the worker returns without running Command.
                  if (idx == 1)
                     return;

                  break;
               }
            }

            // Reached after an ARP answer or after every round timed out; IsOK shows which of the
            // two happened.
            if (Command != null)
            {
               this.Dispatcher.Invoke(new Action(() =>
               {
                  Command.Execute(Parent);
               }));
            }
         }
         finally
         {
            // Runs on every exit path, so a later Enter can start a new worker.
            lock (_lockObject)
            {
               _ip_thread = null;
            }
         }
      }
   }
}
