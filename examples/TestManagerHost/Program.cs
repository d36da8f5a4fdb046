// Example host: does with DradaFen's three MEF parts what the outside test manager does. It composes
// DradaFen.exe by path, finds the parts by their contract names and calls their methods by name.
//   TestManagerHost <path to DradaFen.exe> [protocol.xml]
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Xml.Linq;

namespace TestManagerHost
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("TestManagerHost <path to DradaFen.exe> [protocol.xml]");
                return 1;
            }
            Console.OutputEncoding = Encoding.UTF8;

            // The parts need a WPF Application.Current: it runs on its own STA thread until the end.
            var ready = new ManualResetEvent(false);
            var uiThread = new Thread(() =>
            {
                var app = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
                ready.Set();
                app.Run();
            });
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.IsBackground = true;
            uiThread.Start();
            ready.WaitOne();

            using (var container = new CompositionContainer(new AssemblyCatalog(Path.GetFullPath(args[0]))))
            {
                object parser = container.GetExportedValues<object>("RetSettingsParserManager").First();
                object action = container.GetExportedValues<object>("RetActionManager").First();
                object protocol = container.GetExportedValues<object>("RetProtocolGeneratorManager").First();

                // Settings: a .dcf/.cfg and a settings .txt picked in dialogs become <Settings> XML.
                Console.WriteLine(Call(parser, "GetName"));
                Console.WriteLine(OnUi(() => Call(parser, "Execute", "")));

                // A test step: the parameter editor gives the string, Execute runs it on the device.
                Console.WriteLine(Call(action, "GetName"));
                string parameters = (string)OnUi(() => Call(action, "Edit", ""));
                Console.WriteLine(parameters);
                // Execute waits for the status window, so it is called off the UI thread.
                Console.WriteLine(Call(action, "Execute", parameters));

                // The protocol: templates beside the protocol file, filled from its XML.
                if (args.Length > 1)
                {
                    XElement xml = XElement.Load(args[1]);
                    if (xml.Attribute("TemplateFilePath") == null)
                        xml.SetAttributeValue("TemplateFilePath", Path.GetFullPath(args[1]));
                    var images = new Dictionary<string, object>();
                    string report = Path.Combine(Path.GetTempPath(), "Протокол.doc");
                    Console.WriteLine(Call(protocol, "GetName"));
                    Console.WriteLine(OnUi(() => Call(protocol, "Export", report, xml.ToString(), images)));
                    Console.WriteLine(OnUi(() => Call(protocol, "ExecutePath", xml.ToString(), images)));
                }
            }
            Application.Current.Dispatcher.Invoke(() => Application.Current.Shutdown());
            uiThread.Join();
            return 0;
        }

        static object Call(object part, string method, params object[] arguments)
        {
            return part.GetType().GetMethod(method).Invoke(part, arguments);
        }

        static object OnUi(Func<object> call)
        {
            return Application.Current.Dispatcher.Invoke(call);
        }
    }
}
