using System;
using System.Text;
using CalvaZa.Programms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The start of a program on the framework: the main window's static constructor joins the
    /// command line with spaces, executable path first, and reads it with Options. The rest of
    /// that constructor (device type and "IP;addr" / "USB" / "COM" applied to the working device)
    /// and the whole view model are WPF code, which Mono cannot run.
    /// </summary>
    public class MainWindowTests
    {
        [Fact]
        public void MainWindowCommandLineIsRead()
        {
            string[] args =
            {
                @"C:\Program Files\Retom App\RetomApp.exe",
                "ServerID=" + Convert.ToBase64String(Encoding.UTF8.GetBytes("host pipe")),
                "RetomType=Retom61",
                "ConnectionType=IP;127.0.0.1",
            };

            Options options = Options.Deserialize(string.Join(" ", args));

            Assert.Equal("host pipe", options.ServerPipeGUID);
            Assert.Equal("Retom61", options.DeviceTypeString);
            Assert.Equal("IP;127.0.0.1", options.DeviceCommunicationString);
            Assert.Null(options.WorkingDevicesType);
            Assert.Equal(-1, options.OwnerArgID);
        }
    }
}
