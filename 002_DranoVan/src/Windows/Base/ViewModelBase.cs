using System;
using System.Linq;
using System.Windows;
using System.Threading;
using System.Reflection;
using System.Diagnostics;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;

using CalvaZa.NotifyPropertyChanged;

namespace DranoVan.Windows.Base
{
    [Magic]
    public abstract class ViewModelBase : Freezable, INotifyPropertyChanged, IDisposable
    {
        #region MVVM

        public virtual object Parent {
            get => _parent;
            set
            {
                if (_parent != value)
                {
                    _parent = value;
                    RaisePropertyChanged(nameof(Parent));
                }
            }
        }
        public static readonly DependencyProperty ParentProperty =
            DependencyProperty.RegisterAttached(nameof(Parent), typeof(object), typeof(ViewModelBase), new UIPropertyMetadata(false, OnParent));

        private static void OnParent(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is ViewModelBase view_model) view_model.Parent = e.NewValue;
        }
        #endregion

        private readonly System.Threading.Thread _createThread = null;
        protected TaskFactory _uiFactory = null;
        /// <summary>
        /// Warning: костыль
        /// </summary>
        private object _parent = null;

        protected ViewModelBase()
        {
            _createThread = Thread.CurrentThread;

            System.Threading.SynchronizationContext context = SynchronizationContext.Current;
            if (context != null)
            {
                TaskScheduler task_scheduler = TaskScheduler.FromCurrentSynchronizationContext();
                _uiFactory = new TaskFactory(task_scheduler);
            }

            ThrowOnInvalidPropertyName = true;
        }

        ~ViewModelBase() => Dispose(false);

        /// <summary>
        /// Returns true if object construct at UI thread
        /// </summary>
        public bool CheckAccess => _createThread == Thread.CurrentThread;

        #region DesignMode

        public bool DesignMode => (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;

        #endregion

        #region Invocation

        public void Invoke(Action action)
        {
            if (CheckAccess)
            {
                action();
                return;
            }

            Thread thread = null;
            ManualResetEvent wait_method_finish = new ManualResetEvent(false);

            if (_uiFactory != null)
            {
                CancellationTokenSource token_cancel = new CancellationTokenSource();
                CancellationToken token = token_cancel.Token;
                using (CancellationTokenRegistration cancel_registration = token.Register(() =>
                {
                    if (thread != null)
                        thread.Abort();
                }))
                {
                    Task ui_task = _uiFactory.StartNew(() => {
                        action();
                    }, token);
                    _uiFactory.ContinueWhenAll(new Task[] { ui_task }, (t) => {
                    });

                    while (!ui_task.Wait(500, token))
                    {
                        if (Application.Current == null || Application.Current.Dispatcher == null || Application.Current.Dispatcher.HasShutdownStarted)
                            return;
                    }
                }
            }
        }

        public void BeginInvoke(Action action)
        {
            // On the UI thread the action is queued to that thread; only a thread without a UI
            // context runs it on the pool.
            if (CheckAccess && _uiFactory == null)
            {
                action.BeginInvoke(action.EndInvoke, null);
                return;
            }

            if (_uiFactory != null)
            {
                _uiFactory.StartNew(action);
                return;
            }
            throw new NotImplementedException("Поток без UI контекста");
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        private string _lastPropertyChanged;

        public string LastPropertyChanged
        {
            get => _lastPropertyChanged;
        }

        public virtual void RaisePropertyChanged(string propertyName = "")
        {
            VerifyPropertyName(propertyName);

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            _lastPropertyChanged = propertyName;
        }

        /// <summary>
        /// Raises a property changed event.
        /// </summary>
        /// <typeparam name="T">The type of the property.</typeparam>
        /// <param name="memberExpression">An expression that returns the (possibly new) property value.</param>
        public virtual void RaisePropertyChanged<T>(Expression<Func<T>> memberExpression)
        {
            RaisePropertyChanged(GetName(memberExpression));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static void Raise()
        {
        }

        /// <summary>
        /// Uses an expression tree to extract
        /// the name of a property or method.
        /// </summary>
        /// <typeparam name="T">The type of the property.</typeparam>
        /// <param name="e">The property expression.</param>
        /// <returns>The extracted name.</returns>
        private static string GetName<T>(Expression<Func<T>> e)
        {
            MemberExpression body = (MemberExpression)e.Body;
            return body.Member.Name;
        }
        #endregion

        #region IDisposable

        /// <summary>
        /// Invoked when this object is being removed from the application
        /// and will be subject to garbage collection.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cleanup code
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
        }

        #endregion

        #region Validate
        protected bool ThrowOnInvalidPropertyName { get; private set; }

        /// <summary>
        /// Warns the developer if this object does not have
        /// a public property with the specified name. This
        /// method does not exist in a Release build.
        /// </summary>
        [DebuggerStepThrough]
        [Conditional("DEBUG")]
        public void VerifyPropertyName(string propertyName)
        {
            // Verify that the property name matches a real,  
            // public, instance property on this object.
            var property = GetType().GetProperties().Where(p => p.Name == propertyName);
            if (!property.Any())
            {
            }
            else
            {
                if (property.Skip(1).Any())
                {
                    Debug.WriteLine(string.Format("Warning: Ambiguous match found on Property='{0}' in {1}", propertyName, GetType().Name));
                }
            }

        }
        #endregion

        #region Freezable

        protected override Freezable CreateInstanceCore()
        {
            return null;
        }

        #endregion
    }
}
