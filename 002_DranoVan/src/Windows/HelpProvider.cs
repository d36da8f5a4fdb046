/*
 * Attached properties let any WPF element name a help topic or a help file, and a class-wide
 * binding of ApplicationCommands.Help on FrameworkElement turns that command into a help lookup.
 * The CanExecute handler enables the command only on elements that have a topic or the
 * IsHelpProvider flag. The Executed handler passes the element's file source and topic to
 * ShowHelpTopic. ShowHelpTopic resolves a file path: either the given source, or a cleaned-up
 * topic under Resources\<language> beside the entry executable. ShowHelpForm then checks that the
 * file exists and opens it in the Windows Forms help viewer or a HelpWindow. GetHelpServerAddress
 * reads one string from a local named pipe.
 */
using CalvaZa.Helper;
using CalvaZa.Log;
using CalvaZa.Tools;
using DranoVan.Windows.Core;
using DranoVan.Windows.Resources;
using System;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Security.Principal;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

namespace DranoVan.Windows
{
    public class HelpProvider
    {
        public static readonly DependencyProperty HelpTopicProperty;
        public static readonly DependencyProperty HelpFileSourceProperty;
        public static readonly DependencyProperty HelpFileExtensionProperty;
        public static readonly DependencyProperty IsHelpProviderProperty;

        static HelpProvider()
        {
            // The registered names (HelpString, HelpPath) differ from the field and accessor
            // names; code here reaches the values only through these fields.
            HelpTopicProperty = DependencyProperty.RegisterAttached("HelpString", typeof(string), typeof(HelpProvider), new PropertyMetadata((PropertyChangedCallback)null));
            HelpFileSourceProperty = DependencyProperty.RegisterAttached("HelpPath", typeof(string), typeof(HelpProvider));
            HelpFileExtensionProperty = DependencyProperty.RegisterAttached("HelpFileExtension", typeof(string), typeof(HelpProvider), new PropertyMetadata((object)".mht"));
            // Defaults to false, so an element without a topic offers help only when this flag is
            // set.
            IsHelpProviderProperty = DependencyProperty.RegisterAttached("IsHelpProvider", typeof(bool), typeof(HelpProvider), new PropertyMetadata((object)false));

            // Runs once, in the static constructor, so every FrameworkElement handles Help (F1 by
            // default) once any member of this class has been touched.
            CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement), new CommandBinding(ApplicationCommands.Help, new ExecutedRoutedEventHandler(ShowHelpExecuted), new CanExecuteRoutedEventHandler(ShowHelpCanExecute)));
        }

        public static string GetHelpTopic(DependencyObject obj) => (string)obj.GetValue(HelpTopicProperty);

        public static void SetHelpTopic(DependencyObject obj, string value) => obj.SetValue(HelpTopicProperty, (object)value);

        public static string GetHelpFileSource(DependencyObject obj) => (string)obj.GetValue(HelpFileSourceProperty);

        public static void SetHelpFileSource(DependencyObject obj, string value) => obj.SetValue(HelpFileSourceProperty, (object)value);

        public static string GetHelpFileExtension(DependencyObject obj) => (string)obj.GetValue(HelpFileExtensionProperty);

        public static void SetHelpFileExtension(DependencyObject obj, string value) => obj.SetValue(HelpFileExtensionProperty, (object)value);

        public static bool GetIsHelpProvider(DependencyObject obj) => (bool)obj.GetValue(IsHelpProviderProperty);

        public static void SetIsHelpProvider(DependencyObject obj, bool value) => obj.SetValue(IsHelpProviderProperty, (object)value);

        /// <summary>
        /// A non-empty path wins, and helpTopic is then ignored; otherwise the topic becomes a file
        /// name relative to the Resources folder beside the entry executable.
        /// </summary>
        public static void ShowHelpTopic(string path, string helpTopic)
        {
            if (!string.IsNullOrEmpty(path))
            {
                ShowHelpForm(Path.GetDirectoryName(path), Path.GetFileName(path));
            }
            else
            {
                string str = Assembly.GetEntryAssembly().Location;

                if (helpTopic == null)
                {
                    // With no topic, the default is the executable's base name plus .mht; for
                    // example, C:\App\Drano.exe with language en-US gives en-US\Drano.mht.
                    string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(str);
                    helpTopic = Path.Combine(LocalizationClassBase.Language, string.Format("{0}.mht", fileNameWithoutExtension));
                }

                else
                {
                    helpTopic = Path.Combine(LocalizationClassBase.Language, helpTopic);
                }

                str = Path.GetDirectoryName(str);
                str = Path.Combine(str, "Resources");
                // Drops a trailing dot only when it is the first dot in the string, e.g.
                // "Settings." becomes "Settings", so the .html suffix below is then added.
                if (helpTopic.IndexOf(".") == helpTopic.Length-1) helpTopic=helpTopic.Substring(0, helpTopic.Length - 1);
                // Characters that are invalid in file names become underscores, while the
                // separator from Path.Combine is kept. A topic with no dot gets .html: "Main
                // window: setup" under en-US gives en-US\Main_window__setup.html.
                helpTopic = helpTopic.Replace(" ", "_").Replace(":", "_")
                    .Replace("*", "_").Replace("?", "_").Replace("\"", "_").Replace(">", "_")
                    .Replace("<", "_").Replace("|", "_") + (helpTopic.IndexOf(".")==-1 ? ".html" : "");
                ShowHelpForm(str, helpTopic);
            }
        }

        private static void ShowHelpForm(string localpath, string helpTopic)
        {
            try
            {
                // A '#' anchor and its text are stripped only to test the file and build the path;
                // the full topic still goes to Help.ShowHelp.
                string str = Path.Combine(localpath, helpTopic.Split('#')[0]);
                if (!File.Exists(str))
                {
                    string helpNotFound = LanguageResource.GetResource(null).Help_NotFound;
                    string errorTitle = LanguageResource.GetResource(null).Error_Title;
                    DranoVan.Windows.Core.MessageBox.Show((object)string.Format(helpNotFound, (object)str), errorTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    // .chm or .html anywhere in the path, not only at its end, selects
                    // Help.ShowHelp with the full topic, anchor included; other files, such as
                    // .mht, open in a HelpWindow.
                    if (str.IndexOf(".chm") != -1 || str.IndexOf(".html") != -1)
                    {
                        Help.ShowHelp((Control)null, str, HelpNavigator.Topic, (object)helpTopic);
                    }
                    else
                    {
                        var window = new HelpWindow(str);
                        window.Show();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from the viewers, is only logged; the caller gets no
                // signal.
                Logging.LogWriteException<HelpProvider>(ex);
            }
        }

        private static void ShowHelpCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            FrameworkElement frameworkElement = sender as FrameworkElement;
            // CanExecute is set only when true. Left false, the routed query goes on to ancestors,
            // which carry the same class binding, so the nearest element with a topic or the flag
            // answers.
            if (GetHelpTopic(frameworkElement) != null || GetIsHelpProvider(frameworkElement))
                e.CanExecute = true;

        }

        private static void ShowHelpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // With IsHelpProvider set but no topic, helpTopic is null and the executable-name
            // default applies; a set file source makes the topic unused.
            HelpProvider.ShowHelpTopic(HelpProvider.GetHelpFileSource(sender as FrameworkElement), HelpProvider.GetHelpTopic(sender as FrameworkElement));
            
        }

        private static string GetHelpServerAddress()
        {

            // Connects to a pipe on the local machine with a one-second timeout, reads one string,
            // answers OK and closes; a failed connection is logged and yields null.
            NamedPipeClientStream stream = new NamedPipeClientStream(".", HelperConstants.PipeServiceName,
                PipeDirection.InOut, PipeOptions.Asynchronous, TokenImpersonationLevel.Impersonation);
            Console.WriteLine("Connecting to server...\n");
            try
            {
                stream.Connect(1000);
            }
            catch (Exception ex)
            {
                Logging.LogWriteException(ex);
                return null;   
            }

            if (!stream.IsConnected) return null;
            StreamString streamString = new StreamString((Stream)stream);
            string helpServerAddress = streamString.ReadString();
            streamString.WriteString("OK");
            try
            {
                // Waits until the OK reply has been read; drain errors are ignored, so the string
                // read is still returned.
                stream.WaitForPipeDrain();
            }
            catch {}
            stream.Close();
            return helpServerAddress;
        }
    }
}
