using System;
using System.Windows;

namespace DranoVan.Windows
{
    /// <summary>
    /// Base of the framework's dialogs. A dialog is used in a using block: disposing it closes it
    /// if it is still open and disposes its view model.
    /// </summary>
    public class RetWindow : Window, IDisposable
    {
        private bool _isClosed;

        public RetWindow()
        {
            ShowInTaskbar = false;
            Closed += (s, e) => _isClosed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            if (!_isClosed && IsLoaded)
                Close();
            if (DataContext is IDisposable viewModel)
                viewModel.Dispose();
            DataContext = null;
        }
    }
}
