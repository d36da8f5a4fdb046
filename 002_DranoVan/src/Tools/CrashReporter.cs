/*
 * Writes a text report of an unhandled exception, and optionally a PNG of the primary screen, into
 * a "Crash" folder next to the log file, then mails them when an SMTP host and sender are set.
 * ReportCrash writes the files and Send delivers them. Any failure is logged, not thrown.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Windows;
using CalvaZa.Log;

namespace DranoVan.Tools
{
    /// <summary>
    /// Writes a report of an unhandled exception (and a screenshot, if the settings ask for it)
    /// beside the log, and mails it to the support address when an SMTP account is set in
    /// CrashReportSettingsProviderNode.
    /// </summary>
    public static class CrashReporter
    {
        public static void ReportCrash(Exception exception, string prefix)
        {
            try
            {
                var settings = CrashReportSettingsProviderNode.Instance;
                // GetEntryAssembly is null when the process was started from unmanaged code, so
                // the library's own assembly names the report instead.
                Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                string folder = Path.Combine(Path.GetDirectoryName(Logging.LogFilePath), "Crash");
                Directory.CreateDirectory(folder);
                // Common base name, program name plus time to the second; the report and the
                // screenshot add ".txt" and ".png" to it.
                string name = Path.Combine(folder, string.Format("{0}_{1:yyyyMMdd_HHmmss}", assembly.GetName().Name, DateTime.Now));

                // Layout: prefix and time, then program name and version, then OS version, then
                // the exception's full text with its stack trace.
                string report = string.Format("{0} {1}{2}{3} {4}{2}{5}{2}{6}", prefix, DateTime.Now, Environment.NewLine,
                    assembly.GetName().Name, assembly.GetName().Version, Environment.OSVersion, exception);
                File.WriteAllText(name + ".txt", report);

                string screenshot = null;
                if (settings.IncludeScreenshot)
                {
                    screenshot = name + ".png";
                    // Only the primary screen is captured, at its full pixel size.
                    var bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                    using (var bitmap = new Bitmap(bounds.Width, bounds.Height))
                    {
                        using (var graphics = Graphics.FromImage(bitmap))
                            graphics.CopyFromScreen(bounds.Location, System.Drawing.Point.Empty, bounds.Size);
                        bitmap.Save(screenshot, ImageFormat.Png);
                    }
                }

                // Mail needs both the host and the sender; screenshot stays null when none was
                // taken, so Send adds no attachment.
                if (!string.IsNullOrEmpty(settings.SmtpHost) && !string.IsNullOrEmpty(settings.FromEmail))
                    Send(settings, assembly, report, screenshot);
            }
            catch (Exception ex)
            {
                // The report must not hide the crash that is being reported.
                Logging.LogWriteException(typeof(CrashReporter), ex);
            }
        }

        private static void Send(CrashReportSettingsProviderNode settings, Assembly assembly, string report, string screenshot)
        {
            var theme = new ResourceDictionary { Source = new Uri("/DranoVan;component/AboutBox/Resources/DefaultTheme.xaml", UriKind.Relative) };
            // The theme holds the support address as a mailto Uri; removing the scheme leaves a
            // bare address that MailMessage accepts.
            string support = ((Uri)theme["RetAboutBox_email"]).OriginalString.Replace("mailto:", "");

            using (var message = new MailMessage(settings.FromEmail, support, "Crash report: " + assembly.GetName().Name, report))
            using (var client = new SmtpClient(settings.SmtpHost, settings.Port))
            {
                if (screenshot != null)
                    message.Attachments.Add(new Attachment(screenshot));
                // Without a user name the mail is sent with no credentials.
                if (!string.IsNullOrEmpty(settings.UserName))
                    client.Credentials = new NetworkCredential(settings.UserName, settings.Password);
                client.Send(message);
            }
        }
    }
}
