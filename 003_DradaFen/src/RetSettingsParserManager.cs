/*
 * Exported through MEF under a string contract name, this class asks the user for input files
 * through open-file dialogs, converts them with DcfToXElementConverter and returns the result as
 * an XML string. The converter is built from the selector, and its XmlSettings flag picks the
 * path: either one XML settings file, or a configuration file (.dcf/.cfg) followed by a text
 * settings file. Cancelling a dialog returns an empty string. Exceptions are shown in a message
 * box instead of being thrown.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Forms;

namespace DradaFen
{
    [Export("RetSettingsParserManager")]
    public class RetSettingsParserManager
    {
        public string GetName()
        {
            return "SybenorSettingsParser";
        }

        public object Execute(string selector)
        {
            string returnXmlString = string.Empty;
            // A null selector becomes an empty one before it reaches the converter constructor.
            if (string.IsNullOrEmpty(selector))
                selector = string.Empty;
            try
            {
                DcfToXElementConverter converter = new DcfToXElementConverter(selector);
                if (converter.XmlSettings)
                {

                    var openSettingsFileDialog = new Microsoft.Win32.OpenFileDialog()
                    {
                        Title = "Открытие файла уставок",
                        Filter = "Файлы уставок (*.xml)|*.xml",
                        CheckFileExists = true,
                        Multiselect = false
                    };
                    if (openSettingsFileDialog.ShowDialog() == true)
                    {
                        converter.SettingsFileName = openSettingsFileDialog.FileName;
                        converter.ConvertXmlSettingsToXElement();
                        returnXmlString = converter.ConvertXElementToString();
                    }
                }
                else
                {
                    var openConfigFileDialog = new Microsoft.Win32.OpenFileDialog()
                    {
                        Title = "Открытие файла конфигурации",
                        Filter = "Файлы конфигурации (*.dcf, *.cfg)|*.dcf;*.cfg",
                        CheckFileExists = true,
                        Multiselect = false
                    };

                    // The settings dialog appears only after a configuration file is chosen. Both
                    // file names are set before ConvertToXElement, and UpdateXElement runs on the
                    // converted tree before it is serialised.
                    if (openConfigFileDialog.ShowDialog() == true)
                    {
                        var openSettingsFileDialog = new Microsoft.Win32.OpenFileDialog()
                        {
                            Title = "Открытие файла уставок",
                            Filter = "Файлы уставок (*.txt)|*.txt",
                            CheckFileExists = true,
                            Multiselect = false
                        };

                        if (openSettingsFileDialog.ShowDialog() == true)
                        {

                            converter.DcfFileName = openConfigFileDialog.FileName;
                            converter.SettingsFileName = openSettingsFileDialog.FileName;
                            converter.ConvertToXElement();
                            converter.UpdateXElement();
                            returnXmlString = converter.ConvertXElementToString();
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // The message box uses the exception type as its caption. The result is assigned
                // only as the last step of each path, so any exception makes the method return an
                // empty string.
                MessageBoxButtons buttons = MessageBoxButtons.OK;
                MessageBox.Show(err.Message, err.GetType().ToString(), buttons);
            }

            return returnXmlString;
        }
    }
}
