using System.IO;
using System.Xml.Linq;
using System.Xml.XPath;
using Microsoft.Win32;
using DranoVan.Windows;

namespace RetomApp
{
    /// <summary>
    /// The view model: File New/Open/Save/Save As keep the device configuration (RetDriver's Info)
    /// in a .retx file as the hardware settings window does: root retx, whose RetomsSettings
    /// element holds the serialized Info.
    /// </summary>
    public class MainViewModel : MainWindowViewModel
    {
        private const string Filter = "Settings File (.retx)|*.retx";

        public override void FileNew()
        {
            _retomInfo.FromXElementWithValue(new XElement("Info"));
            FileName = null;
        }

        public override void FileOpen()
        {
            var dlg = new OpenFileDialog { DefaultExt = ".retx", Filter = Filter };
            if (dlg.ShowDialog() != true)
                return;
            var xml = XDocument.Load(dlg.FileName).XPathSelectElement("/*/RetomsSettings");
            if (xml == null || !(xml.FirstNode is XElement info))
                return;
            // The set values of the channels are read too, as when the hardware settings open a file.
            _retomInfo.FromXElementWithValue(info);
            FileName = dlg.FileName;
        }

        public override void FileSave()
        {
            if (string.IsNullOrEmpty(FileName))
                FileSaveAs();
            else
                Save(FileName);
        }

        public override void FileSaveAs()
        {
            var dlg = new SaveFileDialog { DefaultExt = ".retx", Filter = Filter, FileName = FileName ?? "NewSettings" };
            if (dlg.ShowDialog() != true)
                return;
            Save(dlg.FileName);
            FileName = dlg.FileName;
        }

        /// <summary>
        /// An existing file keeps its other sections; only its RetomsSettings content is replaced.
        /// </summary>
        private void Save(string path)
        {
            var xdoc = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("retx"));
            var xml = xdoc.XPathSelectElement("/*/RetomsSettings");
            if (xml == null)
                xdoc.Root.Add(xml = new XElement("RetomsSettings"));
            xml.RemoveNodes();
            xml.Add(_retomInfo.XSerialize());
            xdoc.Save(path);
        }
    }
}
