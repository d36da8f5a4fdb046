/*
 * Keeps a window in front. Activate starts a background thread that, while the window is visible,
 * posts a check to the UI thread every 100 ms. The check reactivates the window, after any visible
 * MessageBox, when another ordinary window has taken focus. Windows of type MessageBox or
 * implementing ITopWindowExtension may keep focus. Disactivate, also run on Closing, stops the
 * thread and unhooks the events.
 */
using System.Threading;
using System.Windows;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using CalvaZa.NotifyPropertyChanged;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Automation.Peers;

namespace DranoVan.Windows.Core
{
  public class TopWindowExtension
  {
    private TaskScheduler _ui;
    public bool Activate(Window window)
    {
      _parent = window;
      // Must run on the UI thread, because the checks reach window objects through this captured
      // scheduler, and it throws if there is no synchronization context.
      _ui = TaskScheduler.FromCurrentSynchronizationContext();
      _checkActiveWindowThread = new Thread(this.CheckActiveState);
      _checkActiveWindowThread.Start();
      window.IsVisibleChanged += this.Window_IsVisibleChanged;
      window.Closing += this.Window_Closing;
      return true;
    }

    private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (_disactivatedEvent != null)
      {
        if ((bool)e.NewValue)
          _disactivatedEvent.Set();
        else
          _disactivatedEvent.Reset();
      }
    }
    private void Window_Closing(object sender, CancelEventArgs e)
    {
      Disactivate();
    }
    public void Disactivate()
    {
      _stopCheckingActiveWindow.Set();
      // Wakes the thread if it is blocked on a hidden window, so it can see the stop signal.
      _disactivatedEvent.Set();
      if (!_checkActiveWindowThread.Join(500))
        _checkActiveWindowThread.Abort();
      _parent.Closing -= this.Window_Closing;
      _parent.IsVisibleChanged -= this.Window_IsVisibleChanged;
      _parent = null;
    }
    private void CheckActiveState()
    {
      while (!_stopCheckingActiveWindow.WaitOne(100))
      {
        // Blocks while the window is hidden, since the visibility handler resets this event.
        _disactivatedEvent.WaitOne();
        Task.Factory.StartNew(() =>
        {
          // This is null once Disactivate has run, so a check queued just before stopping does
          // nothing.
          if (_parent == null || _parent.IsActive)
            return;
          Window active_window = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
          if (active_window != null && !(active_window is MessageBox) && !(active_window is ITopWindowExtension))
          {
            Window window = Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x is MessageBox && x.IsVisible);
            if (window != null)
              window.Activate();
            _parent.Activate();
          }
        }, CancellationToken.None, TaskCreationOptions.None, _ui);
      }
    }
    private Thread _checkActiveWindowThread = null;
    private readonly ManualResetEvent _disactivatedEvent = new ManualResetEvent(true);
    private readonly AutoResetEvent _stopCheckingActiveWindow = new AutoResetEvent(false);
    private Window _parent = null;
  }
}
