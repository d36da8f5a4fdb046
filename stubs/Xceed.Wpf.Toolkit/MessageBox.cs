// Stand-in for Xceed.Wpf.Toolkit.MessageBox: the static Show forms the project calls, shown by
// the framework's own message box.
using System.Windows;

namespace Xceed.Wpf.Toolkit
{
    public class MessageBox
    {
        public static MessageBoxResult Show(string messageText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return Show(null, messageText, caption, button, icon);
        }

        public static MessageBoxResult Show(Window owner, string messageText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            if (owner == null)
                return System.Windows.MessageBox.Show(messageText, caption, button, icon);
            return System.Windows.MessageBox.Show(owner, messageText, caption, button, icon);
        }
    }
}
