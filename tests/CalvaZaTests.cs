/*
 * Unit tests for standalone helpers: the options string, XML settings split into global and local
 * scopes, localized strings, weak event handlers, the notifying collection, culture-independent
 * conversion and the INI storage when its file is locked. Each test builds its own objects. The
 * Write and Read helpers serve the settings test only. The culture test and the INI test undo
 * their changes in finally blocks so that later tests on the same thread see neither.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using CalvaZa.NotifyPropertyChanged;
using CalvaZa.Programms;
using CalvaZa.Resources;
using CalvaZa.Tools;
using CalvaZa.Tools.SettingsProvider;
using Dynamics.Frameworks.Relay;
using Dynamics.Frameworks.Relay.IO;
using Xunit;

namespace Tests
{
    public class CalvaZaTests
    {
        [Fact]
        public void OptionsBuiltAreParsedBack()
        {
            // The serialized options sit between a "[Options]" prefix and extra key=value pairs,
            // and the pipe value carries a space and an equals sign. Parsing must therefore keep
            // that value whole and still pick up the trailing RetomType and ConnectionType pairs.
            string text = "[Options]" + Options.Serialize("pipe one=2", new[] { 1, 4 }, "77") + "RetomType=RETOM_61 ConnectionType=IP;127.0.0.1";

            Options options = Options.Deserialize(text);

            Assert.Equal("pipe one=2", options.ServerPipeGUID);
            Assert.Equal(new[] { 1, 4 }, options.WorkingDevicesType);
            Assert.Equal(77, options.OwnerArgID);
            // OwnerID is never passed to Serialize, so the test expects the round trip to fill it
            // with the current program's uid.
            Assert.Equal(ProgrammUID.GetProgramUid(), options.OwnerID);
            Assert.Equal("RETOM_61", options.DeviceTypeString);
            Assert.Equal("IP;127.0.0.1", options.DeviceCommunicationString);
        }

        /// <summary>
        /// Theme is marked global, Width is marked not global, and Zoom and Ratio carry no
        /// attribute. The test expects Theme only in the global output and Width only outside it.
        /// </summary>
        public class WindowNode : SettingsProviderNode
        {
            [GlobalSettings]
            public string Theme { get; set; }
            [GlobalSettings(false)]
            public int Width { get; set; }
            public float Zoom { get; set; }
            public double Ratio { get; set; }
        }

        /// <summary>
        /// The node's output is wrapped in a single "settings" root so the string is well-formed
        /// XML with no declaration. Disposing the writer before ToString flushes what it has
        /// buffered.
        /// </summary>
        static string Write(SettingsProviderNode node, bool isGlobal)
        {
            var text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("settings");
                node.XSerialize(writer, isGlobal);
                writer.WriteEndElement();
            }
            return text.ToString();
        }

        static void Read(SettingsProviderNode node, string xml)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                reader.MoveToContent();
                // The reader goes to the node's own tag wherever it lies under the root, and the
                // assert fails if the tag is absent.
                Assert.True(reader.ReadToFollowing(node.GetTagName()));
                // ReadSubtree limits ReadXml to that element, so it cannot read past the node's
                // end tag.
                node.ReadXml(reader.ReadSubtree());
            }
        }

        [Fact]
        public void SettingsNodeWritesEachScopeToItsFileAndReadsItBack()
        {
            var saved = new WindowNode { Theme = "Blue", Width = 640, Zoom = 1.25f, Ratio = 0.5 };
            string global = Write(saved, true);
            string local = Write(saved, false);

            Assert.Contains("<Theme>Blue</Theme>", global);
            Assert.DoesNotContain("Width", global);
            Assert.DoesNotContain("Theme", local);

            // Both scopes are read into the same object, so the second Read is expected to keep
            // what the first one set.
            var loaded = new WindowNode();
            Read(loaded, global);
            Read(loaded, local);

            Assert.Equal("Blue", loaded.Theme);
            Assert.Equal(640, loaded.Width);
            Assert.Equal(1.25f, loaded.Zoom);
            Assert.Equal(0.5, loaded.Ratio);
        }

        [Fact]
        public void LocalizationStringGivesTheTextOfEachCulture()
        {
            LocalizationString text = CalvaZaLogLocalization.Pool.Channel_broken;

            Assert.Equal("Канал нарушен.", text.GetValue("ru-RU"));
            Assert.Equal("Channel broken.", text.GetValue("en-US"));
            // An empty culture name is expected to give the Russian text.
            Assert.Equal("Канал нарушен.", text.GetValue(""));
            // A string made from a single text returns that text whatever culture is asked for.
            Assert.Equal("only", LocalizationString.Create("only").GetValue("ru-RU"));
        }

        class Source { public event EventHandler Changed; public void Raise() => Changed?.Invoke(this, EventArgs.Empty); }

        [Fact]
        public void WeakEventHandlerStopsAfterDeregister()
        {
            var source = new Source();
            var listener = new List<object>();
            // Register takes the source, lambdas to attach and detach the handler, the listener,
            // and a callback that receives that listener. The list gets one entry from the Raise
            // before Deregister and none from the Raise after it.
            IWeakEventHandler handler = WeakEventHandler.Register(source,
                (s, h) => s.Changed += h, (s, h) => s.Changed -= h, listener, (l, sender, e) => l.Add(sender));

            source.Raise();
            handler.Deregister();
            source.Raise();

            Assert.Single(listener);
        }

        class Item : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            public void Raise() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
        }

        [Fact]
        public void NotifyObservableCollectionForwardsItemChangesAfterAMove()
        {
            var first = new Item();
            var collection = new NotifyObservableCollection<Item> { first, new Item() };
            var changed = new List<object>();
            ((INotifyPropertyChanged)collection).PropertyChanged += (s, e) => { if (e is NotifyObservableChangedEventArgs item) changed.Add(item.ItemChanged); };

            collection.Move(0, 1);
            first.Raise();

            // Exactly one entry is expected: after Move the item's subscription still forwards,
            // and it does not forward twice.
            Assert.Equal(new object[] { first }, changed);
        }

        [Fact]
        public void ConvertionHelperUsesTheInvariantCulture()
        {
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            // ru-RU writes decimals with a comma, so "1.5" below proves the helpers ignore the
            // thread culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            try
            {
                Assert.Equal("1.5", 1.5.ConvertToString());
                Assert.Equal(2.25, "2.25".ConvertTo<double>());
                // Surrounding spaces and an exponent are accepted.
                Assert.True(" -1.5e3 ".TryConvertToDouble(out double value));
                Assert.Equal(-1500, value);
                // Without throwOnError a failed parse gives the type's default, here 0.
                Assert.Equal(0, "x".ConvertTo<int>());
                Assert.Throws<ArgumentException>(() => "x".ConvertTo<int>(throwOnError: true));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = old;
            }
        }

        [Fact]
        public void IniStorageReadWhileLockedKeepsTheFileWhenAValueIsSaved()
        {
            // A fresh GUID name keeps runs from sharing one file.
            string storage = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ini");
            File.WriteAllLines(storage, new[] { "Kept=1" });
            try
            {
                // another process holds the file: the read fails
                using (new FileStream(storage, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    Assert.Null(InitializationFilesStorage.GetValue(storage, "Kept"));

                // The read above returned null. The save must still keep the existing line and
                // append the new key after it, not rewrite the file from the failed read.
                InitializationFilesStorage.SetValue(storage, "Added", "2", saveToFile: true);

                Assert.Equal(new[] { "Kept=1", "Added=2" }, File.ReadAllLines(storage));
            }
            finally
            {
                // The cache is cleared so entries for this deleted path do not carry over into
                // other tests.
                InitializationFilesStorage.ClearCache();
                File.Delete(storage);
            }
        }
    }
}
