/*
 * View model exposing a single reset command, created on first access, that calls Reset on the
 * shared ColorResourceKeys instance. The command has no enabled condition and ignores its
 * parameter.
 */
using DranoVan.Windows.Base;
using System.Windows;
using System.Windows.Input;
using DranoVan.Themes;

namespace DranoVan.Windows.ViewConfig
{
    public class ViewModelConfig : ViewModelBase
    {
        RelayCommand _reset_command;
        public ICommand ResetCommand
        {
            get
            {
                if (_reset_command == null)
                    _reset_command = new RelayCommand(param => DoResetCommand());
                return _reset_command;
            }
        }
        void DoResetCommand()
        {
            ColorResourceKeys.Instance.Reset();
        }
    }
}
