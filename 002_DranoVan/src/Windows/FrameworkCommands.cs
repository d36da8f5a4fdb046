/*
 * Exposes one command, created on first access and then reused, that copies its parameter to the
 * system clipboard. The command reports itself disabled for anything that is not a non-empty
 * string. Clipboard exceptions are written to the console instead of reaching the caller.
 */
using System;
using System.Windows.Input;
using DranoVan.Windows.Base;
using System.Windows;

namespace DranoVan.Windows
{
    public static class FrameworkCommands
    {
        static ICommand _CopyClipboardCommand;
        public static ICommand CopyClipboardCommand
        {
            get
            {
                if (_CopyClipboardCommand == null) _CopyClipboardCommand = new RelayCommand(param => CopyClipboardCommandEval(param), param => CopyClipboardCommandEvalEnabled(param));
                return _CopyClipboardCommand;
            }
        }
        static void CopyClipboardCommandEval(object data)
        {
            try
            {
                // A non-string parameter becomes null here, so only non-empty strings reach the
                // clipboard even if the command is run without checking its enabled state.
                String str = data as String;
                if (!String.IsNullOrEmpty(str))
                {
                        Clipboard.SetText(str);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("CopyClipboardCommand exception" + ex);
            }
        }
        static bool CopyClipboardCommandEvalEnabled(object data)
        {
            return (!String.IsNullOrEmpty(data as String));
        }
    }
}
