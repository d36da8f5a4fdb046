/*
 * Produces a protocol report as a Word or PDF file through WordReportFormatter, exported to MEF
 * under the contract name RetProtocolGeneratorManager. Execute and ExecutePath ask for the target
 * file in a save dialog, while Export takes it as a path. All three parse the XML string, hand it
 * and the image dictionary to the formatter, and choose PDF output from the selected filter or the
 * extension. Errors are shown in a message box rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;

namespace DradaFen
{
    [Export("RetProtocolGeneratorManager")]
    public class RetProtocolGeneratorManager
    {
        /// <summary>
        /// Fixed display name of this generator.
        /// </summary>
        public string GetName()
        {
            return "Протокол MS Word";
        }

        /// <summary>
        /// Returns true only when MakeReport reports success, and false when the dialog is
        /// cancelled. If an exception occurs after MakeReport has succeeded, for example while
        /// opening the file, the message is shown and true is still returned, because result keeps
        /// its value.
        /// </summary>
        public bool Execute(string xelement, Dictionary<string, object> dictimages)
        {
            bool result = false;
            try
            {
                Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                saveFileDialog.Title = "Сохранение файла протокола";
                saveFileDialog.FileName = "Протокол";
                saveFileDialog.DefaultExt = ".doc";
                saveFileDialog.Filter = "Документы Microsoft Office Word|*.doc|Документы PDF|*.pdf";
                saveFileDialog.AddExtension = true;
                //открываем диалоговое окно
                bool? dialogResult = saveFileDialog.ShowDialog();
                //если пользователь указал имя файла и нажал "ОК"
                if  (dialogResult == true)
                {
                    //получаем имя файла из диалогового окна
                    string saveFileName = saveFileDialog.FileName;
                    bool saveAsPdf = false;
                    // FilterIndex is 1-based, so 2 is the second filter entry, the PDF one.
                    if (saveFileDialog.FilterIndex == 2) saveAsPdf = true;
                    // The formatter is disposed at the end of the using block even if MakeReport
                    // throws.
                    using (WordReportFormatter wordFormatter = new WordReportFormatter(String.Empty, String.Empty, null, String.Empty))
                    {
                        wordFormatter.Logging = true;
                        wordFormatter.PrinterName = @"Microsoft Print to PDF";
                        // XElement.Parse throws on malformed XML; the exception reaches the catch
                        // below and is shown to the user.
                        wordFormatter.XElementDataSource = XElement.Parse(xelement);
                        wordFormatter.GetTemplatesFromXElementFixedPath();
                        wordFormatter.ReportFileName = saveFileName;
                        wordFormatter.SaveAsPdf = saveAsPdf;
                        wordFormatter.ResultsDataSource = dictimages;
                        result = wordFormatter.MakeReport();
                    }
                    if (result)
                    {
                        // Process.Start on a document path opens it with the application
                        // registered for its extension.
                        Process.Start(saveFileName);
                    }
                    return result;
                }
                else return false;
            }
            catch (Exception error)
            {
                MessageBoxButtons buttons = MessageBoxButtons.OK;
                System.Windows.Forms.MessageBox.Show(error.Message, error.GetType().ToString(), buttons);
            }
            return result;
        }

        /// <summary>
        /// Same steps as Execute, but returns the saved path on success and null on cancel, failure
        /// or any exception.
        /// </summary>
        public string ExecutePath(string xelement, Dictionary<string, object> dictimages)
        {
            bool result = false;
            try
            {
                Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                saveFileDialog.Title = "Сохранение файла протокола";
                saveFileDialog.FileName = "Протокол";
                saveFileDialog.DefaultExt = ".doc";
                saveFileDialog.Filter = "Документы Microsoft Office Word|*.doc|Документы PDF|*.pdf";
                saveFileDialog.AddExtension = true;
                //открываем диалоговое окно
                bool? dialogResult = saveFileDialog.ShowDialog();
                //если пользователь указал имя файла и нажал "ОК"
                if (dialogResult == true)
                {
                    //получаем имя файла из диалогового окна
                    string saveFileName = saveFileDialog.FileName;
                    bool saveAsPdf = false;
                    if (saveFileDialog.FilterIndex == 2) saveAsPdf = true;
                    using (WordReportFormatter wordFormatter = new WordReportFormatter(String.Empty, String.Empty, null, String.Empty))
                    {
                        wordFormatter.Logging = true;
                        wordFormatter.PrinterName = @"Microsoft Print to PDF";
                        wordFormatter.XElementDataSource = XElement.Parse(xelement);
                        wordFormatter.GetTemplatesFromXElementFixedPath();
                        wordFormatter.ReportFileName = saveFileName;
                        wordFormatter.SaveAsPdf = saveAsPdf;
                        wordFormatter.ResultsDataSource = dictimages;
                        result = wordFormatter.MakeReport();
                    }
                    if (result)
                    {
                        Process.Start(saveFileName);
                        return saveFileName;
                    }
                    return null;
                }
                else return null;
            }
            catch (Exception error)
            {
                MessageBoxButtons buttons = MessageBoxButtons.OK;
                System.Windows.Forms.MessageBox.Show(error.Message, error.GetType().ToString(), buttons);
            }
            return null;
        }

        /// <summary>
        /// Extensions are given without the dot, matching how Export trims the extension before
        /// comparing it.
        /// </summary>
        public string[] GetSupportedExtensions()
        {
            return new string[] { "doc", "pdf" };
        }

        /// <summary>
        /// Saves without a dialog and without opening the result; returns the path on success and
        /// null otherwise.
        /// </summary>
        public string Export(string fileFullName, string xelement, Dictionary<string, object> dictimages)
        {
            bool result = false;
            bool saveAsPdf = false;
            string ext = Path.GetExtension(fileFullName);
            // A path without an extension returns null before any report work starts.
            if (String.IsNullOrEmpty(ext)) return null;
            ext = ext.Trim(new char[] { '.' });
            // Only a lowercase pdf extension selects PDF output; any other extension, such as doc,
            // saves in Word format.
            if (ext == "pdf") saveAsPdf = true;
            try
            {
                using (WordReportFormatter wordFormatter = new WordReportFormatter(String.Empty, String.Empty, null, String.Empty))
                {
                    wordFormatter.Logging = true;
                    wordFormatter.PrinterName = @"Microsoft Print to PDF";
                    wordFormatter.XElementDataSource = XElement.Parse(xelement);
                    wordFormatter.GetTemplatesFromXElementFixedPath();
                    wordFormatter.ReportFileName = fileFullName;
                    wordFormatter.SaveAsPdf = saveAsPdf;
                    wordFormatter.ResultsDataSource = dictimages;
                    result = wordFormatter.MakeReport();
                }
                if (result)
                {
                    return fileFullName;
                }
                else return null;
            }
            catch (Exception error)
            {
                MessageBoxButtons buttons = MessageBoxButtons.OK;
                System.Windows.Forms.MessageBox.Show(error.Message, error.GetType().ToString(), buttons);
            }
            return null;
        }
    }
}
