/*
 * Builds a Word report by driving Word through COM interop, treating hyperlinks whose addresses
 * start with '#' or '$' as placeholders that are replaced with text, images, settings tables or
 * earlier-built sub-documents taken from an XML source and a results dictionary. A caller sets the
 * templates, either directly or through GetTemplatesFromXElement reading ProtocolParameters
 * attributes, along with the data sources and ReportFileName, then calls MakeReport. MakeReport
 * starts a hidden Word, first turns each relative template into a temporary sub-document, then
 * processes the main template, whose Insertion links can pull those sub-documents in. The result
 * is written as a Word document or printed to a file. Temporary file names are kept in fields and
 * deleted after the run and on disposal, and optional logging writes an indented enter/exit trace
 * to a file in the temp directory.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.XPath;
using System.Xml.Linq;
using System.Net;
using System.Printing;

namespace DradaFen
{
    internal partial class WordReportFormatter : IDisposable
    {
        /// <summary>
        /// The one Word instance used by every document method. _WordStart sets it, and _LoadDoc,
        /// _AddDoc and _SaveDocAsPdf depend on it, so Word must be started before any of them run.
        /// </summary>
        private Microsoft.Office.Interop.Word.Application _appWord = null;
        /// <summary>
        /// Placeholder texts that replace a link when it is malformed, when the test element is
        /// absent, when the test exists but its result does not, or when no image is found.
        /// _errorLink is also a marker: a Settings link with no path carries it as content, and
        /// _CreateSettingsTreeFromXElement then uses the whole XML source.
        /// </summary>
        private const string _errorLink = "<ошибка>";
        private const string _noTest = "<нет_теста>";
        private const string _noResult = "<нет_результата>";
        private const string _noImage = "<нет_изображения>";
        private string _logFile = string.Empty;
        private bool _logging = false;
        /// <summary>
        /// Every assignment, even of the same value, resets the indent level, and setting it to
        /// true picks a new log file name, so turning logging on mid-run starts a fresh file.
        /// Setting it to false leaves _logFile empty, and _LogMessages returns before using it.
        /// </summary>
        public bool Logging
        {
            get { return _logging; }
            set
            {
                _logging = value;
                _level = 0;
                _logFile = string.Empty;
                if (_logging == true)
                {
                    _logFile = _CreateLogFile();
                }
            }
        }
        /// <summary>
        /// GetTempFileName is used only to learn the temp directory, and the zero-byte file it
        /// creates is deleted at once. The name is built from DateTime.Now in the current culture's
        /// format, with spaces, colons and slashes replaced so it is a legal file name; a time part
        /// 14:05:09 becomes 14-05-09. The log file itself is created by the first write.
        /// </summary>
        private string _CreateLogFile()
        {
            string path = Path.GetTempFileName();
            File.Delete(path);
            return (Path.GetDirectoryName(path) + @"\report_" + DateTime.Now.ToString().Replace(' ', '_').Replace(':', '-').Replace('/', '.') + ".log");
        }
        /// <summary>
        /// Nesting depth of the trace. It is raised after an Enter line is written and lowered
        /// before an Exit line is written, so a method's Enter and Exit lines share one indent.
        /// </summary>
        private int _level = 0;
        private enum LogEntryType
        {
            Enter = 0,
            Continue = 1,
            Exit = 2
        }
        /// <summary>
        /// At depth 0 an Enter line gets one tab plus "&gt; " and the depth becomes 1. Continue
        /// lines inside that call get two tabs and no marker. The matching Exit first drops the
        /// depth back to 0, so it gets one tab plus "&lt; ". Each method that logs Enter must log
        /// exactly one Exit on every path, or later lines drift in indent.
        /// </summary>
        private void _LogMessages(LogEntryType type, params string[] strings_to_log)
        {
            if (_logging == false) return;
            if (type == LogEntryType.Exit) _level--;
            string padding = string.Empty;
            for (int i = 0; i <= _level; i++) padding += "\t";
            switch (type)
            {
                case LogEntryType.Enter:
                    padding += "> ";
                    break;
                case LogEntryType.Exit:
                    padding += "< ";
                    break;
            }
            string time = DateTime.Now.ToString();
            string line = string.Join(" ", strings_to_log);
            // The timestamp is followed directly by the tabs, the marker and the space-joined
            // strings.
            string message = time + padding + line;
            var sync = new object();
            lock (sync)
            {
                // OpenOrCreate plus a seek to the end appends to the file and creates it on the
                // first message. The writer and stream are disposed after each line, so every
                // message is on disk before the next step runs.
                using (FileStream stream = new FileStream(_logFile, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    using (StreamWriter file = new StreamWriter(stream, Encoding.Default))
                    {
                        file.BaseStream.Seek(0, SeekOrigin.End);
                        file.WriteLine(message);
                    }
                }
            }
            if (type == LogEntryType.Enter) _level++;
        }

        private string _mainTemplate = string.Empty;
        private string _settingsTemplate = string.Empty;
        /// <summary>
        /// Pairs of template path and prefix XPath. An empty prefix leaves link paths as written;
        /// otherwise _FixContent roots Description, Result and Image paths under the prefix.
        /// </summary>
        private List<Tuple<string, string>> _templatesRelative = null;
        private string _reportFileName = string.Empty;
        /// <summary>
        /// Paths of the sub-documents built from the relative templates, in build order. Insertion
        /// links paste each of them, and _ClearTempFiles deletes them. The list stays null until
        /// the first MakeReport.
        /// </summary>
        private List<string> _temporaryFiles = null;
        /// <summary>
        /// Path of the working copy of the main template. It is set on construction and whenever
        /// ReportFileName changes, emptied after a run by _ClearMainTempFile, and set again by
        /// _MakeReport if empty.
        /// </summary>
        private string _temporaryMainFile = string.Empty;
        /// <summary>
        /// The XPath target for all Description, Result, Image and Settings links, and the place
        /// GetTemplatesFromXElement reads template names from.
        /// </summary>
        private XElement _xElementDataSource = null;
        /// <summary>
        /// Keys are attribute values taken from the XML. Image links cast the stored object to
        /// BitmapSource.
        /// </summary>
        private IDictionary<string, object> _resultsDataSource = null;
        /// <summary>
        /// When true, the final report is printed to a file through PrinterName instead of saved as
        /// a Word document. PrinterName must then be non-empty, or the final write reports false.
        /// </summary>
        public bool SaveAsPdf { get; set; } = false;
        public string PrinterName { get; set; } = string.Empty;
        /// <summary>
        /// The template sequence is copied into a new list, so later changes to the caller's
        /// sequence do not reach this object. Every argument may be omitted and set later through
        /// the properties.
        /// </summary>
        public WordReportFormatter(string mainTemplate = "", string settingsTemplate = "", IEnumerable<Tuple<string, string>> templates = null, string reportFileName = "")
        {
            _mainTemplate = mainTemplate;
            _settingsTemplate = settingsTemplate;
            _reportFileName = reportFileName;
            _temporaryMainFile = _GetTempDocFileName();
            if (templates != null)
            {
                _templatesRelative = new List<Tuple<string, string>>();
                _templatesRelative.AddRange(templates);
            }
        }
        public XElement XElementDataSource { set { _xElementDataSource = value; } }
        /// <summary>
        /// A path that does not exist clears the source instead of throwing. An existing but
        /// malformed file makes XElement.Load throw to the caller.
        /// </summary>
        public string XmlDataSourceFile
        {
            set
            {
                string xmlfile = value;
                if (File.Exists(xmlfile) == false)
                {
                    _xElementDataSource = null;
                }
                else _xElementDataSource = XElement.Load(xmlfile);
            }
        }
        public IDictionary<string, object> ResultsDataSource { set { _resultsDataSource = value; } }

        /// <summary>
        /// Each new report file name gets a fresh temporary working file name to go with it.
        /// </summary>
        public string ReportFileName
        {
            get { return _reportFileName; }
            set
            {
                _reportFileName = value;
                _temporaryMainFile = _GetTempDocFileName();
            }
        }
        public string MainTemplate
        {
            get { return _mainTemplate; }
            set { _mainTemplate = value; }
        }
        public string SettingsTemplate
        {
            get { return _settingsTemplate; }
            set { _settingsTemplate = value; }
        }
        /// <summary>
        /// Pairs are not checked for duplicates, so a template added twice is built twice.
        /// </summary>
        public void AddRelativeTemplate(string template, string prefix)
        {
            if (_templatesRelative == null) _templatesRelative = new List<Tuple<string, string>>();
            Tuple<string, string> tupl = new Tuple<string, string>(template, prefix);
            _templatesRelative.Add(tupl);
        }
        /// <summary>
        /// Leaves an empty, non-null list even when none existed before.
        /// </summary>
        public void ClearRelativeTemplates()
        {
            if (_templatesRelative == null) _templatesRelative = new List<Tuple<string, string>>();
            _templatesRelative.Clear();
        }
        /// <summary>
        /// Returns false without touching any template field when there is no XML source or the
        /// root has no TemplateFilePath attribute. If that file exists, its directory becomes the
        /// base; otherwise the directory of the running assembly is used.
        /// </summary>
        public bool GetTemplatesFromXElementFixedPath()
        {
            _LogMessages(LogEntryType.Enter, "GetTemplatesFromXElementFixedPath");
            if (_xElementDataSource == null || _xElementDataSource.Attribute("TemplateFilePath") == null)
            {
                _LogMessages(LogEntryType.Exit, "GetTemplatesFromXElementFixedPath", false.ToString());
                return false;
            }
            string path = string.Empty;
            bool result = false;
            string templateFile = _xElementDataSource.Attribute("TemplateFilePath").Value;
            if (File.Exists(templateFile))
            {
                path = Path.GetDirectoryName(templateFile);
            }
            else
            {
                path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
            _LogMessages(LogEntryType.Continue, "Protocols path:", path);
            // GetDirectoryName returns the directory without a trailing separator, and
            // GetTemplatesFromXElement joins paths by plain concatenation. Each ProtocolParameters
            // entry must therefore begin with a separator.
            result = GetTemplatesFromXElement(path);
            _LogMessages(LogEntryType.Exit, "GetTemplatesFromXElementFixedPath", result.ToString());
            return result;
        }
        /// <summary>
        /// The root's ProtocolParameters attribute is a ';'-separated list read by position: entry
        /// 0 is the main template, entry 1 the settings template, and each later entry a relative
        /// template with an empty prefix. For example, "\m.doc;\s.doc;\a.doc" sets main to
        /// path+"\m.doc" and settings to path+"\s.doc", and adds (path+"\a.doc", ""). The method
        /// returns true once the root list has at least one entry, whether or not any file exists.
        /// </summary>
        public bool GetTemplatesFromXElement(string path)
        {
            _LogMessages(LogEntryType.Enter, "GetTemplatesFromXElement");
            if (_xElementDataSource == null || _xElementDataSource.Attribute("ProtocolParameters") == null)
            {
                _LogMessages(LogEntryType.Exit, "GetTemplatesFromXElement", false.ToString());
                return false;
            }
            char[] split = new char[] { ';' };
            string templateFile = string.Empty;
            string[] parms = _xElementDataSource.Attribute("ProtocolParameters").Value.Split(split, StringSplitOptions.RemoveEmptyEntries);
            _LogMessages(LogEntryType.Continue, "ProtocolParameters:", string.Join(" ", parms));
            if (parms.Length < 1)
            {
                _LogMessages(LogEntryType.Exit, "GetTemplatesFromXElement", false.ToString());
                return false;
            }
            // A missing file is skipped but still takes up its position. If entry 0 is missing,
            // entry 1 is still read as the settings template, and the earlier main template value
            // stays.
            for (int i = 0; i < parms.Length; i++)
            {
                // Leading and trailing '&' are trimmed here, so on the root the marker has no
                // effect.
                templateFile = path + parms[i].Trim().Trim(new char[] { '&' });
                if (File.Exists(templateFile) == false) continue;
                switch (i)
                {
                    case 0:
                        _mainTemplate = templateFile;
                        break;
                    case 1:
                        _settingsTemplate = templateFile;
                        break;
                    default:
                        var emptyXpath = string.Empty;
                        AddRelativeTemplate(templateFile, emptyXpath);
                        break;
                }
            }
            // Descendants does not include the root, so the root's list is not read twice.
            // Templates from nested ProtocolParameters are added in document order, after the
            // root's.
            var nodes = _xElementDataSource.Descendants().Where(node => node.Attribute("ProtocolParameters") != null);
            foreach (var node in nodes)
            {
                parms = node.Attribute("ProtocolParameters").Value.Split(split, StringSplitOptions.RemoveEmptyEntries);
                _LogMessages(LogEntryType.Continue, "ProtocolParameters:", string.Join(" ", parms));
                foreach (var parm in parms)
                {
                    string nodeXpath = string.Empty;
                    string currentParm = parm;
                    // Only an entry whose very first character is '&' is bound to its node. The
                    // path from GetXPathFromRoot becomes its prefix, so that template's links
                    // resolve under the node; every other entry gets an empty prefix.
                    if (currentParm.StartsWith("&"))
                    {
                        currentParm = currentParm.Trim().Trim(new char[] { '&' });
                        nodeXpath = node.GetXPathFromRoot();
                    }
                    templateFile = path + currentParm.Trim();
                    if (File.Exists(templateFile) == false) continue;
                    AddRelativeTemplate(templateFile, nodeXpath);
                }
            }
            _LogMessages(LogEntryType.Exit, "GetTemplatesFromXElement", true.ToString());
            return true;
        }
        /// <summary>
        /// A failed delete is only logged. The field is emptied either way, so _MakeReport picks a
        /// new name on the next run.
        /// </summary>
        private void _ClearMainTempFile()
        {
            _LogMessages(LogEntryType.Enter, "_ClearMainTempFile");
            if (_temporaryMainFile != null)
            {
                try
                {
                    if (File.Exists(_temporaryMainFile)) File.Delete(_temporaryMainFile);
                }
                catch (Exception ex)
                {
                    _LogMessages(LogEntryType.Continue, "Exception", ex.Message);
                }
                _temporaryMainFile = string.Empty;
            }
            _LogMessages(LogEntryType.Exit, "_ClearMainTempFile");
        }
        /// <summary>
        /// The list is emptied even when a delete fails; such a failure is only logged.
        /// </summary>
        private void _ClearTempFiles()
        {
            _LogMessages(LogEntryType.Enter, "_ClearTempFiles");
            if (_temporaryFiles != null)
            {
                foreach (var file in _temporaryFiles)
                {
                    try
                    {
                        if (File.Exists(file)) File.Delete(file);
                    }
                    catch (Exception ex)
                    {
                        _LogMessages(LogEntryType.Continue, "Exception", ex.Message);
                    }
                }
                _temporaryFiles.Clear();
            }
            _LogMessages(LogEntryType.Exit, "_ClearTempFiles");
        }
        /// <summary>
        /// GetTempFileName creates a zero-byte file to reserve a unique name. Deleting it leaves
        /// only the name, which Word's SaveAs later creates as a real document.
        /// </summary>
        private string _GetTempDocFileName()
        {
            _LogMessages(LogEntryType.Enter, "_GetTempDocFileName");
            string path = Path.GetTempFileName();
            File.Delete(path);
            _LogMessages(LogEntryType.Exit, "_GetTempDocFileName", path);
            return path;
        }
        private bool _WordStart()
        {
            _LogMessages(LogEntryType.Enter, "_WordStart");
            // With the Word interop assembly this creates Word's class (CLSID
            // 000209FF-0000-0000-C000-000000000046), as the COM activation by that CLSID did; it
            // also takes the stand-in that this build references.
            _appWord = new Microsoft.Office.Interop.Word.Application();
            if (_appWord == null)
            {
                _LogMessages(LogEntryType.Exit, "_WordStart", false.ToString());
                return false;
            }
            // Word runs hidden for the whole report.
            _appWord.Visible = false;
            _LogMessages(LogEntryType.Exit, "_WordStart", true.ToString());
            return true;
        }
        /// <summary>
        /// Returns null without calling Word for an empty name, a missing file, or before
        /// _WordStart has run. Documents are opened read-only, so template files are never changed;
        /// results are written elsewhere with _SaveDoc.
        /// </summary>
        private Microsoft.Office.Interop.Word.Document _LoadDoc(string fileName)
        {
            _LogMessages(LogEntryType.Enter, "_LoadDoc", fileName);
            if (_appWord == null || fileName == null || fileName == string.Empty)
            {
                _LogMessages(LogEntryType.Exit, "_LoadDoc", "null");
                return null;
            }
            if (File.Exists(fileName) == false)
            {
                _LogMessages(LogEntryType.Exit, "_LoadDoc", "null");
                return null;
            }
            // In the positional arguments of Documents.Open, the shared objects set ReadOnly,
            // Revert, Visible and NoEncodingDialog to true, and ConfirmConversions,
            // AddToRecentFiles and OpenAndRepair to false. Format and encoding are detected
            // automatically.
            object file = fileName;
            object missing = System.Reflection.Missing.Value;
            object ConfirmConversions = false;
            object ReadOnly = true;
            object OpenFormat = Microsoft.Office.Interop.Word.WdOpenFormat.wdOpenFormatAuto;
            object wordDoc = Microsoft.Office.Interop.Word.WdDocumentDirection.wdLeftToRight;
            object encoding = Microsoft.Office.Core.MsoEncoding.msoEncodingAutoDetect;
            var document = _appWord.Documents.Open(ref file,
                                                       ref ConfirmConversions,
                                                       ref ReadOnly,
                                                       ref ConfirmConversions,
                                                       ref missing,
                                                       ref missing,
                                                       ref ReadOnly,
                                                       ref missing,
                                                       ref missing,
                                                       ref OpenFormat,
                                                       ref encoding,
                                                       ref ReadOnly,
                                                       ref ConfirmConversions,
                                                       ref wordDoc,
                                                       ref ReadOnly,
                                                       ref missing);
            var result = document == null ? "null" : "document";
            _LogMessages(LogEntryType.Exit, "_LoadDoc", result);
            return document;
        }
        /// <summary>
        /// Creates a blank, visible document in the hidden Word. _MakePartialReport pastes a
        /// template's content into it, which gives a document that is not bound to the read-only
        /// template file.
        /// </summary>
        private Microsoft.Office.Interop.Word.Document _AddDoc()
        {
            _LogMessages(LogEntryType.Enter, "_AddDoc");
            if (_appWord == null)
            {
                _LogMessages(LogEntryType.Exit, "_AddDoc", "null");
                return null;
            }
            object missing = System.Reflection.Missing.Value;
            object @visible = true;
            object newTempate = Microsoft.Office.Interop.Word.WdNewDocumentType.wdNewBlankDocument;
            var document = _appWord.Documents.Add(
                                       ref missing,
                                       ref missing,
                                       ref newTempate,
                                       ref visible);
            var result = document == null ? "null" : "document";
            _LogMessages(LogEntryType.Exit, "_AddDoc", result);
            return document;
        }
        /// <summary>
        /// Closes without saving, so anything not already written by _SaveDoc is discarded. This is
        /// how the settings template and relative templates stay unchanged on disk after being
        /// edited. It returns false only for a null document.
        /// </summary>
        private bool _CloseDoc(Microsoft.Office.Interop.Word.Document wordDoc)
        {
            _LogMessages(LogEntryType.Enter, "_CloseDoc");
            if (wordDoc == null)
            {
                _LogMessages(LogEntryType.Exit, "_CloseDoc", false.ToString());
                return false;
            }
            object wAseChanges = Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges;
            object originalFormat = Microsoft.Office.Interop.Word.WdOriginalFormat.wdOriginalDocumentFormat;
            object routeDocument = false;
            wordDoc.Close(ref wAseChanges, ref originalFormat, ref routeDocument);
            _LogMessages(LogEntryType.Exit, "_CloseDoc", true.ToString());
            return true;
        }
        /// <summary>
        /// Calls SaveAs in the Word 97-2003 document format, with Cyrillic encoding, CRLF line ends
        /// and native picture format on. After SaveAs the open document refers to the new file, so
        /// later saves under the same name update it. It returns true whenever it was given a
        /// document and a name; a failing SaveAs throws to the caller.
        /// </summary>
        private bool _SaveDoc(Microsoft.Office.Interop.Word.Document wordDoc, string fileName)
        {
            _LogMessages(LogEntryType.Enter, "_SaveDoc", fileName);
            if (wordDoc == null || fileName == null || fileName == string.Empty)
            {
                _LogMessages(LogEntryType.Exit, "_SaveDoc", false.ToString());
                return false;
            }
            object file = fileName;
            object missing = System.Type.Missing;
            object falseValue = false;
            object trueValue = true;
            object format = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatDocument;
            object encoding = Microsoft.Office.Core.MsoEncoding.msoEncodingCyrillic;
            object lineend = Microsoft.Office.Interop.Word.WdLineEndingType.wdCRLF;
#pragma warning disable CS0618 // Тип или член устарел
            wordDoc.SaveAs(ref file,
                              ref format,
                              ref falseValue,
                              ref missing,
                              ref falseValue,
                              ref missing,
                              ref falseValue,
                              ref falseValue,
                              ref trueValue,
                              ref falseValue,
                              ref falseValue,
                              ref encoding,
                              ref falseValue,
                              ref falseValue,
                              ref lineend,
                              ref falseValue);
#pragma warning restore CS0618 // Тип или член устарел
            _LogMessages(LogEntryType.Exit, "_SaveDoc", true.ToString());
            return true;
        }
        /// <summary>
        /// Prints the document to fileName through the printer named PrinterName, which first
        /// becomes Word's active printer. The result is true once printing was started, not once
        /// the file exists.
        /// </summary>
        private bool _SaveDocAsPdf(Microsoft.Office.Interop.Word.Document wordDoc, string fileName)
        {
            _LogMessages(LogEntryType.Enter, "_SaveDocAsPdf", fileName);
            if (wordDoc == null || fileName == null || fileName == string.Empty || PrinterName == null || PrinterName == string.Empty)
            {
                _LogMessages(LogEntryType.Exit, "_SaveDocAsPdf", false.ToString());
                return false;
            }
            _LogMessages(LogEntryType.Continue, "PrinterName = " + PrinterName);
            _appWord.ActivePrinter = PrinterName;

            // With PrintToFile set, the printer output goes to OutputFileName instead of to the
            // device.
            wordDoc.PrintOut(OutputFileName: fileName, PrintToFile: true);

            // The local queue is found by comparing its full name with PrinterName. If none
            // matches, the method returns without waiting for the job.
            LocalPrintServer localPrintServer = new LocalPrintServer();
            var printQueues = localPrintServer.GetPrintQueues();
            PrintQueue printQueue = null;
            foreach (var pq in printQueues)
            {
                if (pq.FullName == PrinterName)
                {
                    printQueue = pq;
                    break;
                }
            }
            if (printQueue != null)
                while (printQueue.NumberOfJobs > 0) printQueue.Refresh();
            _LogMessages(LogEntryType.Exit, "_SaveDocAsPdf", true.ToString());
            return true;
        }
        /// <summary>
        /// Only addresses that start with '#' or '$' are placeholders; others are left alone. The
        /// address is URL-decoded, any "mailto:" is removed, and it is split on '#' with empty
        /// parts dropped. "#Result#/Root/Test/Results@Value" gives type Result with content
        /// "/Root/Test/Results@Value". "#Settings" alone gives Settings with _errorLink as content,
        /// and three or more parts give Unknown. Exceptions are only logged.
        /// </summary>
        private void _ParseHyperlink(Microsoft.Office.Interop.Word.Document wordDoc, Microsoft.Office.Interop.Word.Hyperlink hyperlink, string pathPrefix)
        {
            try
            {
                if (hyperlink == null) return;
                char[] split = new char[] { '#' };
                HyperlinkType hltype = HyperlinkType.Unknown;
                string content = string.Empty;
                string text = string.Empty;
                // UrlDecode turns percent-escapes back into characters, for example "%40" into
                // '@', which the handlers split on.
                string line = WebUtility.UrlDecode(hyperlink.Address);
                line = line.Replace("mailto:", "").Trim();
                _LogMessages(LogEntryType.Continue, "hyperlink.Address =", line);
                if (line.StartsWith("#") == false && line.StartsWith("$") == false) return;
                string[] tokens = line.Split(split, StringSplitOptions.RemoveEmptyEntries);
                if (tokens == null || tokens.Length == 0 || tokens.Length > 2)
                {
                    hltype = HyperlinkType.Unknown;
                    text = _errorLink;
                }
                else
                {
                    string token = tokens[0];
                    // TryParse ignores case, so "#result#..." also works. It also accepts numbers:
                    // "3" gives Settings, while a number with no named member gives a value that
                    // no case in _ReplaceHyperlink handles, so the link is left untouched.
                    if (Enum.TryParse<HyperlinkType>(token, true, out hltype) == false) hltype = HyperlinkType.Unknown;
                    if (tokens.Length == 2) text = tokens[1];
                    else text = _errorLink;
                }
                _LogMessages(LogEntryType.Continue, "HyperlinkType = " + hltype.ToString(), ";", "Value = " + text, ";", "Prefix = " + pathPrefix);
                _ReplaceHyperlink(wordDoc, hyperlink, hltype, text, pathPrefix);
            }
            catch (Exception e)
            {
                _LogMessages(LogEntryType.Continue, "Exception", e.Message);
            }
        }
        /// <summary>
        /// Link kinds, named by the first part of the address. Unknown is also the value used when
        /// parsing fails.
        /// </summary>
        private enum HyperlinkType
        {
            Unknown,
            Description,
            Insertion,
            Settings,
            Result,
            Image
        }
        /// <summary>
        /// Description and Result are both written as text by _HandleResult. Description, Result
        /// and Image paths are rooted under a non-empty prefix first; Settings content and
        /// Insertion links are used without the prefix.
        /// </summary>
        private void _ReplaceHyperlink(Microsoft.Office.Interop.Word.Document wordDoc, Microsoft.Office.Interop.Word.Hyperlink hyperlink, HyperlinkType hltype, string content, string pathPrefix)
        {
            switch (hltype)
            {
                case HyperlinkType.Description:
                    if (pathPrefix != "") content = _FixContent(content, pathPrefix);
                    _HandleResult(hyperlink, content);
                    break;
                case HyperlinkType.Insertion:
                    _HandleInsertion(wordDoc, hyperlink);
                    break;
                case HyperlinkType.Settings:
                    _HandleSettings(wordDoc, hyperlink, content);
                    break;
                case HyperlinkType.Result:
                    if (pathPrefix != "") content = _FixContent(content, pathPrefix);
                    _HandleResult(hyperlink, content);
                    break;
                case HyperlinkType.Image:
                    if (pathPrefix != "") content = _FixContent(content, pathPrefix);
                    _HandleImage(wordDoc, hyperlink, content);
                    break;
                case HyperlinkType.Unknown:
                    _HandleUnknown(hyperlink);
                    break;
            }
        }
        /// <summary>
        /// Joins prefix and content with a single '/' at the seam and drops leading dots. With
        /// prefix "/R/T[2]", each of "./Results@V", "Results@V" and "/Results@V" becomes
        /// "/R/T[2]/Results@V". "../x" loses both dots and becomes prefix+"/x".
        /// </summary>
        private string _FixContent(string content, string prefix)
        {
            string _content = "";
            if (content.StartsWith("."))
            {
                content = content.TrimStart(new char[] { '.' });
                if (content.StartsWith("/")) _content = prefix + content;
                else _content = prefix + "/" + content;
            }
            else if (content.StartsWith("/") == false)
            {
                _content = prefix + "/" + content;
            }
            else _content = prefix + content;
            _LogMessages(LogEntryType.Continue, "Content = " + _content);
            return _content;
        }
        /// <summary>
        /// Replaces the link's whole range with _errorLink, which removes the hyperlink. The
        /// content from the address is not used.
        /// </summary>
        private void _HandleUnknown(Microsoft.Office.Interop.Word.Hyperlink hyperlink)
        {
            try
            {
                hyperlink.Range.Text = _errorLink;
            }
            catch (Exception ex)
            {
                _LogMessages(LogEntryType.Continue, "Exception", ex.Message);
            }
        }
        /// <summary>
        /// Content has the form "xpath@attribute". The value of that attribute at that XPath is the
        /// key into the results dictionary, and the object stored there must be a BitmapSource. The
        /// image goes through the WPF clipboard, which needs an STA thread. The link range is
        /// selected and the paste replaces it. Each lookup that fails writes _noImage, while
        /// exceptions, such as a failed cast, are only logged.
        /// </summary>
        private void _HandleImage(Microsoft.Office.Interop.Word.Document wordDoc, Microsoft.Office.Interop.Word.Hyperlink hyperlink, string content)
        {
            object img = null;
            BitmapSource rightImage = null;
            try
            {
                if (_resultsDataSource == null)
                {
                    hyperlink.Range.Text = _noImage;
                    return;
                }
                char[] splitter = new char[] { '@' };
                string[] parts = content.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
                // Without '@' there is only one part, so no attribute is named and the link gets
                // _noImage.
                XElement xelement = _xElementDataSource.XPathSelectElement(parts[0]);
                if (xelement != null && parts.Length > 1 && xelement.Attribute(parts[1]) != null)
                {
                    content = xelement.Attribute(parts[1]).Value;
                }
                else
                {
                    hyperlink.Range.Text = _noImage;
                    return;
                }
                if (_resultsDataSource.TryGetValue(content, out img))
                {
                    if (img == null)
                    {
                        hyperlink.Range.Text = _noImage;
                        return;
                    }
                    rightImage = (BitmapSource)img;
                    Clipboard.SetImage(rightImage);
                    hyperlink.Range.Select();
                    wordDoc.ActiveWindow.Selection.Paste();
                }
                else
                {
                    hyperlink.Range.Text = _noImage;
                }
            }
            catch (Exception ex)
            {
                _LogMessages(LogEntryType.Continue, "Exception", ex.Message);
            }
        }
        /// <summary>
        /// Content has the form "xpath" or "xpath@attribute". The element's text, or the named
        /// attribute's value, replaces the link. When the element is missing, the path is cut
        /// before its last "Results" or "Parameters" step to tell a missing result from a missing
        /// test.
        /// </summary>
        private void _HandleResult(Microsoft.Office.Interop.Word.Hyperlink hyperlink, string content)
        {
            string text = _noTest;
            char[] split = new char[] { '@' };
            string[] parms = content.Split(split, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                try
                {
                    // A missing data source, empty content or a missing attribute throw here. The
                    // finally still writes the current text, which is _noTest when nothing was
                    // found, and the outer catch then logs the exception.
                    XElement element = _xElementDataSource.XPathSelectElement(parms[0]);
                    if (element != null)
                    {
                        if (parms.Length > 1) text = element.Attribute(parms[1]).Value;
                        else text = element.Value;
                    }
                    else
                    {
                        string path = parms[0];
                        // For "/Root/Test/Results/R1", "Results" starts at 11, minus 1 gives 10,
                        // and Remove(10) leaves "/Root/Test". If that element exists the text is
                        // _noResult; otherwise it stays _noTest.
                        int resultIndex = path.LastIndexOf("Results") - 1;
                        int parameterIndex = path.LastIndexOf("Parameters") - 1;
                        // An index of 0 or less means the keyword is absent or at the very start,
                        // so no shorter path is tried. "Results" is checked first, so "Parameters"
                        // applies only to paths without "Results".
                        if (resultIndex > 0)
                        {
                            path = path.Remove(resultIndex);
                            var element_par = _xElementDataSource.XPathSelectElement(path);
                            if (element_par != null)
                            {
                                text = _noResult;
                            }
                        }
                        else if (parameterIndex > 0)
                        {
                            path = path.Remove(parameterIndex);
                            var element_par = _xElementDataSource.XPathSelectElement(path);
                            if (element_par != null)
                            {
                                text = _noResult;
                            }
                        }
                    }
                }
                finally
                {
                    hyperlink.Range.Text = text;
                }
            }
            catch (Exception ex)
            {
                _LogMessages(LogEntryType.Continue, "Exception", ex.Message);
            }
            _LogMessages(LogEntryType.Continue, "hyperlink.Range.Text =", text);
        }
        /// <summary>
        /// Builds a map from test name to table, where a table maps row titles to (value
        /// description → value). It starts at the element at content, or at the whole source when
        /// content is _errorLink, and returns null when there is no source or no such element. Each
        /// element in that subtree with Mode="Settings" whose parent is not Mode="Parameters"
        /// becomes one test, unless it is marked IsHidden="True".
        /// </summary>
        private Dictionary<string, Dictionary<string, Dictionary<string, string>>> _CreateSettingsTreeFromXElement(string content)
        {
            if (_xElementDataSource == null) return null;
            var res = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
            XElement xelement = null;
            if(content != _errorLink)
            {
                xelement = _xElementDataSource.XPathSelectElement(content);
            }
            else
            {
                xelement = _xElementDataSource;
            }
            if (xelement == null) return null;

            var nodes = xelement.DescendantsAndSelf().Where(node => node.Attribute("Mode") != null && node.Attribute("Mode").Value == "Settings" &&
            (node.Parent.Attribute("Mode") == null || !Equals(node.Parent.Attribute("Mode").Value, "Parameters")));
            foreach (var testnode in nodes)
            {
                if (testnode.Attribute("IsHidden") != null && testnode.Attribute("IsHidden").Value == "True") continue;
                Dictionary<string, Dictionary<string, string>> table = new Dictionary<string, Dictionary<string, string>>();
                Dictionary<string, string> row = null;
                string rowname = string.Empty;
                string parm = string.Empty;
                string valuedsc = string.Empty;
                string value = string.Empty;
                // Children are read in order. A Mode="Header" child stores the current row, but
                // only if it is non-empty, and opens a new row titled by its Description. Each
                // Mode="Value" child adds its Description, else DescriptionExtended, else "-",
                // mapped to its text, opening an untitled row if none is open. For example, Header
                // Power, Value Voltage=5, Value Current=2, Header Timing, Value Delay=10 gives
                // {Power:{Voltage:5, Current:2}, Timing:{Delay:10}}.
                foreach (var property in testnode.Elements())
                {
                    if (property.Attribute("IsHidden") != null && property.Attribute("IsHidden").Value == "True") continue;
                    try
                    {
                        if (property.Attribute("Mode") != null)
                        {
                            if (property.Attribute("Mode").Value == "Header" &&
                                (property.Attribute("IsHidden") == null || !Equals(property.Attribute("IsHidden").Value, "True")))
                            {
                                // A header followed directly by another header adds nothing, since
                                // its row is still empty.
                                if (row != null && row.Count > 0)
                                {
                                    table.Add(rowname, row);
                                }
                                row = new Dictionary<string, string>();
                                if (property.Attribute("Description") != null)
                                {
                                    rowname = property.Attribute("Description").Value;
                                }
                                else rowname = string.Empty;
                            }
                            if (property.Attribute("Mode").Value == "Value" &&
                                (property.Attribute("IsHidden") == null || !Equals(property.Attribute("IsHidden").Value, "True")))
                            {
                                if (row != null)
                                {
                                    if (property.Attribute("Description") != null)
                                    {
                                        valuedsc = property.Attribute("Description").Value;
                                    }
                                    else if (property.Attribute("DescriptionExtended") != null)
                                    {
                                        valuedsc = property.Attribute("DescriptionExtended").Value;
                                    }
                                    else valuedsc = "-";
                                    value = property.Value;
                                    // A duplicate value description makes Dictionary.Add throw.
                                    // The catch below logs it, and only that child is lost.
                                    row.Add(valuedsc, value);
                                }
                                else
                                {
                                    row = new Dictionary<string, string>();
                                    if (property.Attribute("Description") != null)
                                    {
                                        valuedsc = property.Attribute("Description").Value;
                                    }
                                    else if (property.Attribute("DescriptionExtended") != null)
                                    {
                                        valuedsc = property.Attribute("DescriptionExtended").Value;
                                    }
                                    else valuedsc = "-";
                                    value = property.Value;
                                    row.Add(valuedsc, value);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _LogMessages(LogEntryType.Continue, "Exception", ex.Message);
                    }
                }
                try
                {
                    // The last row is stored even when it is empty, unlike rows closed by a
                    // header.
                    if (row != null)
                    {
                        table.Add(rowname, row);
                        row = null;
                    }
                    string test = string.Empty;
                    // With a specific path, every Settings node is named after that one element's
                    // Description, or an empty string if it has none. A second node therefore
                    // repeats the key, res.Add throws and its table is dropped. With the whole
                    // source, each node is named after its parent's Description, and a parent
                    // without one also drops the table.
                    if (content != _errorLink)
                    {
                        if (xelement.Attribute("Description") != null)
                        {
                            test = xelement.Attribute("Description").Value;
                        }
                    }
                    else
                    {
                        test = testnode.Parent.Attribute("Description").Value;
                    }
                    res.Add(test, table);
                    table = null;
                }
                catch (Exception ex)
                {
                    row = null;
                    table = null;
                    _LogMessages(LogEntryType.Continue, "Exception", ex.Message);
                }

            }
            return res;
        }
        /// <summary>
        /// Appends to the end of wordDoc. For each test it writes the test name, then for each row
        /// the row title followed by a two-column table with a header row and one row per value.
        /// The "__TS_Table" styles are looked up by name in wordDoc, so the settings template must
        /// define them.
        /// </summary>
        private void _AddSettingsTable(Microsoft.Office.Interop.Word.Document wordDoc, string content)
        {
            Microsoft.Office.Interop.Word.Range wordRange = null;
            Microsoft.Office.Interop.Word.Table wrdTable = null;
            object start = Microsoft.Office.Interop.Word.WdCollapseDirection.wdCollapseEnd;
            object wrdFormat = Microsoft.Office.Interop.Word.WdDefaultTableBehavior.wdWord8TableBehavior;
            object wrdFitText = Microsoft.Office.Interop.Word.WdAutoFitBehavior.wdAutoFitContent;
            // -1 is the COM value for true. Assigned to KeepWithNext, it keeps the header row and
            // every data row except the last with the row after it, so Word avoids splitting the
            // table across pages.
            int wrdLineFalse = -1;
            object wrdStyleTable = "__TS_Table1";
            object wrdStyleTest = "__TS_Table2";
            object wrdStyleText = "__TS_Table3";
            object wrdStyleHead = "__TS_Table4";
            var tree = _CreateSettingsTreeFromXElement(content);
            if (tree == null) return;
            var testList = tree.ToList();
            foreach (var test in testList)
            {
                wordRange = wordDoc.Content;
                // range1 is the same COM object as wordRange, so collapsing it moves wordRange to
                // the end of the document and InsertAfter appends there. The pattern repeats
                // before each insertion because wordDoc.Content is read again each time.
                Microsoft.Office.Interop.Word.Range range1 = wordRange;
                object arg1 = start;
                range1.Collapse(ref arg1);
                wordRange.InsertAfter(test.Key);
                wordRange.InsertParagraphAfter();
                Microsoft.Office.Interop.Word.Range range = wordRange;
                object arg2 = wrdStyleTest;
                range.set_Style(ref arg2);
                var tableList = test.Value.ToList();
                foreach (var table in tableList)
                {
                    wordRange = wordDoc.Content;
                    Microsoft.Office.Interop.Word.Range range2 = wordRange;
                    object arg3 = start;
                    range2.Collapse(ref arg3);
                    wordRange.InsertAfter(table.Key);
                    Microsoft.Office.Interop.Word.Range range3 = wordRange;
                    object arg4 = wrdStyleTest;
                    range3.set_Style(ref arg4);
                    wordRange = wordDoc.Content;
                    Microsoft.Office.Interop.Word.Range range4 = wordRange;
                    object arg5 = start;
                    range4.Collapse(ref arg5);
                    wordRange.ParagraphFormat.Reset();
                    int nrows = table.Value.Count;
                    Microsoft.Office.Interop.Word.Tables tables = wordRange.Tables;
                    Microsoft.Office.Interop.Word.Range range5 = wordRange;
                    // One row per value plus the header row: a row with 3 values gives a 4×2 table
                    // whose data rows are 2 to 4.
                    int num = nrows + 1;
                    int numColumns = 2;
                    object num2 = wrdFormat;
                    object arg6 = wrdFitText;
                    wrdTable = tables.Add(
                         range5,
                         num,
                         numColumns,
                         ref num2,
                         ref arg6);
                    wrdTable.PreferredWidthType = Microsoft.Office.Interop.Word.WdPreferredWidthType.wdPreferredWidthPercent;
                    wrdTable.PreferredWidth = 100;
                    wrdTable.Range.Cells.VerticalAlignment = Microsoft.Office.Interop.Word.WdCellVerticalAlignment.wdCellAlignVerticalCenter;
                    Microsoft.Office.Interop.Word.Table table1 = wrdTable;
                    object arg21 = wrdStyleTable;
                    table1.set_Style(ref arg21);
                    // заголовок таблицы
                    wrdTable.Cell(1, 1).Range.InsertAfter("Наименование");
                    Microsoft.Office.Interop.Word.Range range6 = wrdTable.Cell(1, 1).Range;
                    object arg7 = wrdStyleHead;
                    range6.set_Style(ref arg7);
                    wrdTable.Cell(1, 1).Range.ParagraphFormat.KeepWithNext = wrdLineFalse;
                    wrdTable.Cell(1, 2).Range.InsertAfter("Значение");
                    Microsoft.Office.Interop.Word.Range range7 = wrdTable.Cell(1, 2).Range;
                    object arg8 = wrdStyleHead;
                    range7.set_Style(ref arg8);
                    wrdTable.Cell(1, 2).Range.ParagraphFormat.KeepWithNext = wrdLineFalse;
                    // конец заголовка
                    int row = 2;
                    nrows = table.Value.Count;
                    foreach (var item in table.Value)
                    {
                        wrdTable.Cell(row, 1).Range.InsertAfter(item.Key);
                        Microsoft.Office.Interop.Word.Range range8 = wrdTable.Cell(row, 1).Range;
                        object arg9 = wrdStyleText;
                        range8.set_Style(ref arg9);
                        // The test row < nrows + 1 leaves out only the last data row: with 3
                        // values, rows 2 and 3 keep with next and row 4 does not.
                        if (row < (nrows + 1)) wrdTable.Cell(row, 1).Range.ParagraphFormat.KeepWithNext = wrdLineFalse;
                        wrdTable.Cell(row, 1).Range.ParagraphFormat.SpaceBefore = 3;
                        wrdTable.Cell(row, 1).Range.ParagraphFormat.SpaceAfter = 3;
                        wrdTable.Cell(row, 2).Range.InsertAfter(item.Value);
                        Microsoft.Office.Interop.Word.Range range9 = wrdTable.Cell(row, 2).Range;
                        object arg10 = wrdStyleText;
                        range9.set_Style(ref arg10);
                        if (row < (nrows + 1)) wrdTable.Cell(row, 2).Range.ParagraphFormat.KeepWithNext = wrdLineFalse;
                        wrdTable.Cell(row, 2).Range.ParagraphFormat.SpaceBefore = 3;
                        wrdTable.Cell(row, 2).Range.ParagraphFormat.SpaceAfter = 3;
                        wrdTable.Cell(row, 2).Range.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphCenter;
                        row++;
                    }
                    // After filling, the value column is narrowed to 20% of the full-width table,
                    // which leaves the rest to the names.
                    wrdTable.Columns[2].PreferredWidthType = Microsoft.Office.Interop.Word.WdPreferredWidthType.wdPreferredWidthPercent;
                    wrdTable.Columns[2].PreferredWidth = 20;
                }
            }
            tree.Clear();
        }
        /// <summary>
        /// Does nothing when no settings template is set or it cannot be opened. Builds the tables
        /// inside the opened settings template, copies all of it, and pastes it as a collapsed
        /// range at the link's start, so the tables land just before the link. The link itself is
        /// not changed here. The template is closed without saving, so its file never keeps the
        /// tables.
        /// </summary>
        private void _HandleSettings(Microsoft.Office.Interop.Word.Document wordDoc, Microsoft.Office.Interop.Word.Hyperlink hyperlink, string content)
        {
            _LogMessages(LogEntryType.Enter, "_HandleSettings");
            if (_settingsTemplate == null || _settingsTemplate == string.Empty)
            {
                _LogMessages(LogEntryType.Exit, "_HandleSettings");
                return;
            }
            var doc = _LoadDoc(_settingsTemplate);
            if (doc == null)
            {
                _LogMessages(LogEntryType.Exit, "_HandleSettings");
                return;
            }
            try
            {

                _AddSettingsTable(doc, content);
                doc.Activate();
                doc.Select();
                _appWord.Selection.Copy();
                wordDoc.Activate();
                object start = hyperlink.Range.Start;
                object end = start;
                wordDoc.Range(ref start, ref end).Paste();
            }
            catch (Exception ex)
            {
                _LogMessages(LogEntryType.Continue, "Exception", ex.Message);
            }
            _CloseDoc(doc);
            doc = null;
            _LogMessages(LogEntryType.Exit, "_HandleSettings");
        }
        /// <summary>
        /// Pastes every sub-document in _temporaryFiles at the link's current start, reading the
        /// start again for each one, and skips files that cannot be opened. _MakeReport creates the
        /// list and fills it through _MakePartialReport before the main template is processed.
        /// </summary>
        private void _HandleInsertion(Microsoft.Office.Interop.Word.Document wordDoc, Microsoft.Office.Interop.Word.Hyperlink hyperlink)
        {
            _LogMessages(LogEntryType.Enter, "_HandleInsertion");
            if (wordDoc == null)
            {
                _LogMessages(LogEntryType.Exit, "_HandleInsertion");
                return;
            }
            Microsoft.Office.Interop.Word.Document doc = null;
            foreach (var template in _temporaryFiles)
            {
                doc = _LoadDoc(template);
                if (doc == null) continue;
                try
                {
                    doc.Activate();
                    doc.Select();
                    _appWord.Selection.Copy();
                    wordDoc.Activate();
                    object start = hyperlink.Range.Start;
                    object end = start;
                    wordDoc.Range(ref start, ref end).Paste();
                }
                catch (Exception ex)
                {
                    _LogMessages(LogEntryType.Continue, "Exception", ex.Message);
                }
                _CloseDoc(doc);
                doc = null;
            }
            _LogMessages(LogEntryType.Exit, "_HandleInsertion");
        }
        /// <summary>
        /// Walks the (template, prefix) pairs in reverse order. For each one it opens the template
        /// and a blank document, records a temp name in _temporaryFiles before the first save so
        /// cleanup finds it even after a failure, and saves the blank document under that name. It
        /// then pastes the whole template at position 0, closes the template, resolves links with
        /// the pair's prefix, and saves again.
        /// </summary>
        private bool _MakePartialReport(IEnumerable<Tuple<string, string>> templates)
        {
            _LogMessages(LogEntryType.Enter, "_MakePartialReport", string.Join(" ; ", templates));
            bool returnValue = false;
            // The boxed 0 used as both start and end gives an empty range at the very start of the
            // new document.
            object missingObj = 0;
            var templates2 = templates.Reverse();
            foreach (var template in templates2)
            {
                Microsoft.Office.Interop.Word.Document templateDoc = _LoadDoc(template.Item1);
                if (templateDoc == null)
                {
                    _LogMessages(LogEntryType.Continue, "_LoadDoc error: " + template.Item1);
                    continue;
                }
                var curDoc = _AddDoc();
                if (curDoc == null)
                {
                    _LogMessages(LogEntryType.Exit, "_MakePartialReport", returnValue.ToString());
                    return returnValue;
                }
                var filename = _GetTempDocFileName();
                // The result is set again for each template, so it reflects the last one
                // processed. Templates that fail to open are skipped without changing it, so if
                // none open the result stays false.
                returnValue = (filename != null && filename != string.Empty);
                if (returnValue == false)
                {
                    _CloseDoc(templateDoc);
                    templateDoc = null;
                    _CloseDoc(curDoc);
                    curDoc = null;
                    _LogMessages(LogEntryType.Exit, "_MakePartialReport", returnValue.ToString());
                    return returnValue;
                }
                _temporaryFiles.Add(filename);
                returnValue = returnValue & _SaveDoc(curDoc, filename);
                if (returnValue == false)
                {
                    _CloseDoc(templateDoc);
                    templateDoc = null;
                    _CloseDoc(curDoc);
                    curDoc = null;
                    _LogMessages(LogEntryType.Exit, "_MakePartialReport", returnValue.ToString());
                    return returnValue;
                }
                templateDoc.Activate();
                templateDoc.Select();
                _appWord.Selection.Copy();
                curDoc.Activate();
                curDoc.Range(ref missingObj, ref missingObj).Paste();
                _CloseDoc(templateDoc);
                templateDoc = null;
                _ProcessHyperlinks(curDoc, template.Item2);
                returnValue = returnValue & _SaveDoc(curDoc, filename);
                returnValue = returnValue & _CloseDoc(curDoc);
                curDoc = null;
            }
            _LogMessages(LogEntryType.Exit, "_MakePartialReport", returnValue.ToString());
            return returnValue;
        }
        /// <summary>
        /// Opens the main template read-only and saves it at once to _temporaryMainFile, so later
        /// saves go to that copy. It resolves links with no prefix, which lets Insertion links pull
        /// in the sub-documents, then saves again and updates the layout. After
        /// _PostProcessHyperlinks it writes the final file. The result is the AND of the saves, the
        /// final write and the close, and any exception makes it false.
        /// </summary>
        private bool _MakeMainPartialReport(string template)
        {
            _LogMessages(LogEntryType.Enter, "_MakeMainPartialReport", template);
            bool returnValue = false;
            try
            {
                if (template == null || template == string.Empty)
                {
                    _LogMessages(LogEntryType.Exit, "_MakeMainPartialReport", returnValue.ToString());
                    return returnValue;
                }
                Microsoft.Office.Interop.Word.Document doc = _LoadDoc(template);
                returnValue = (doc != null);
                if (returnValue == false)
                {
                    _LogMessages(LogEntryType.Exit, "_MakeMainPartialReport", returnValue.ToString());
                    return returnValue;
                }
                returnValue = returnValue & _SaveDoc(doc, _temporaryMainFile);
                if (returnValue == false)
                {
                    _CloseDoc(doc);
                    doc = null;
                    _LogMessages(LogEntryType.Exit, "_MakeMainPartialReport", returnValue.ToString());
                    return returnValue;
                }
                _ProcessHyperlinks(doc, "");
                returnValue = returnValue & _SaveDoc(doc, _temporaryMainFile);
                try
                {
                    // Repaginating before updating each table of contents lets the page numbers
                    // account for the inserted content. A failure here is only logged, and the
                    // report is still written.
                    doc.Repaginate();
                    if (doc.TablesOfContents != null)
                    {
                        foreach (Microsoft.Office.Interop.Word.TableOfContents toc in doc.TablesOfContents)
                        {
                            toc.Update();
                        }
                    }
                }
                catch (Exception ex)
                {
                    _LogMessages(LogEntryType.Continue, "Exception", ex.Message);
                }
                _PostProcessHyperlinks(doc);
                // Either branch writes to _reportFileName: through the printer when SaveAsPdf is
                // set, otherwise as a Word document.
                if (SaveAsPdf)
                {
                    returnValue = returnValue & _SaveDocAsPdf(doc, _reportFileName);
                }
                else
                {
                    returnValue = returnValue & _SaveDoc(doc, _reportFileName);
                }
                returnValue = returnValue & _CloseDoc(doc);
                doc = null;
            }
            catch (Exception ex)
            {
                _LogMessages(LogEntryType.Continue, "Exception", ex.Message);
                returnValue = false;
            }

            _LogMessages(LogEntryType.Exit, "_MakeMainPartialReport", returnValue.ToString());
            return returnValue;
        }
        /// <summary>
        /// Needs both a main template and a report file name, and returns false otherwise. If an
        /// exception is thrown, it is logged and the value set so far is returned.
        /// </summary>
        private bool _MakeReport()
        {
            _LogMessages(LogEntryType.Enter, "_MakeReport");
            bool returnValue = false;
            try
            {
                if (_mainTemplate == null || _mainTemplate == string.Empty || _reportFileName == null || _reportFileName == string.Empty)
                {
                    _LogMessages(LogEntryType.Exit, "_MakeReport", returnValue.ToString());
                    return returnValue;
                }
                if (_WordStart() == false)
                {
                    _LogMessages(LogEntryType.Exit, "_MakeReport", returnValue.ToString());
                    return returnValue;
                }
                // Sub-documents left from an earlier run on this object are deleted before new
                // ones are recorded.
                _ClearTempFiles();
                if (_temporaryFiles == null) _temporaryFiles = new List<string>();
                // The previous run's _ClearMainTempFile emptied the name, so a reused formatter
                // gets a fresh one here.
                if (_temporaryMainFile == null || _temporaryMainFile == string.Empty) _temporaryMainFile = _GetTempDocFileName();
                if (_templatesRelative != null && _templatesRelative.Count > 0)
                {
                    // Sub-documents must exist before the main template is processed, since its
                    // Insertion links paste them. A failure here ends the run with false.
                    returnValue = _MakePartialReport(_templatesRelative);
                    if (returnValue == false)
                    {
                        _LogMessages(LogEntryType.Exit, "_MakeReport", returnValue.ToString());
                        return returnValue;
                    }
                }
                // Without relative templates this is the only step, and its result is the method's
                // result.
                returnValue = _MakeMainPartialReport(_mainTemplate);
                // Word is quit and every temporary file is deleted once the report has been
                // written.
                _WordQuit();
                _ClearTempFiles();
                _ClearMainTempFile();
            }
            catch (Exception ex)
            {
                _LogMessages(LogEntryType.Continue, "Exception", ex.Message);
            }
            _LogMessages(LogEntryType.Exit, "_MakeReport", returnValue.ToString());
            return returnValue;
        }
        /// <summary>
        /// Returns false when a required field is missing, Word cannot start, a sub-document fails,
        /// or the main report step fails.
        /// </summary>
        public bool MakeReport()
        {
            return _MakeReport();
        }
        private bool _disposed = false;
        public void Dispose()
        {
            _InternalDispose();
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Runs only once, guarded by _disposed. It quits Word if an instance is still held,
        /// deletes all temporary files and drops the templates and data sources. Both Dispose and
        /// the finalizer call it, so a formatter that is never disposed still removes its files
        /// when it is collected.
        /// </summary>
        protected virtual void _InternalDispose()
        {
            if (_disposed) return;
            if (_appWord != null)
            {
                _WordQuit();
            }
            _ClearTempFiles();
            _ClearMainTempFile();
            _templatesRelative = null;
            _temporaryFiles = null;
            _resultsDataSource = null;
            _xElementDataSource = null;
            _disposed = true;
        }
        /// <summary>
        /// Dispose suppresses finalization, so this runs only for a formatter that was never
        /// disposed.
        /// </summary>
        ~WordReportFormatter()
        {
            _InternalDispose();
        }
    }
}
