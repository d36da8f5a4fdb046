// Stand-in for the outside oscilloscope program RetOscilloscope.exe. The framework's main window
// view model starts it (MainWindowCommands.ExecuteOscilloscope) with Options.Serialize(pipe of
// its client, types of the working devices), brings its window to the front and waits for it to
// exit. This stand-in reads its command line as the programs do (Options.Deserialize), prints
// what it got and shows it in a window; it records and displays no signals.
using System;
using System.Windows;
using System.Windows.Controls;
using CalvaZa.Programms;

namespace RetOscilloscope
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Options options = Options.Deserialize(string.Join(" ", Environment.GetCommandLineArgs()));
            string text = options == null ? "No options." :
                "Server pipe: " + options.ServerPipeGUID + Environment.NewLine +
                "Device types: " + string.Join(",", options.WorkingDevicesType ?? new int[0]) + Environment.NewLine +
                "Started by program: " + options.OwnerID;
            Console.WriteLine(text);
            new Application().Run(new Window
            {
                Title = "RetOscilloscope",
                SizeToContent = SizeToContent.WidthAndHeight,
                Content = new TextBlock { Text = text, Margin = new Thickness(10) },
            });
        }
    }
}
