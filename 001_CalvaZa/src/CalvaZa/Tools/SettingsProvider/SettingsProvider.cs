using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using CalvaZa.XML;

namespace CalvaZa.Tools.SettingsProvider {

    /// <summary>
    /// Провайдер настроек для всего приложения
    /// </summary>
    public class SettingsProvider : IXmlSerializable {

        /// <summary>
        /// Имя файла настроек
        /// </summary>
        const string FileName = "Settings.xml";

        /// <summary>
        /// Расширение файла резервного сохранения. Будет добавляться к имени настроек
        /// Если в основном файле настроек обнаружены несоответствия
        /// </summary>
        const string _backup_extension = ".bak";

        /// <summary>
        /// Наблюдатель за файлом глобальных настроек
        /// </summary>
        readonly FileSystemWatcher _globals_file_watcher;

        readonly XmlSerializableCore<SettingsProvider> _xml_serializer;

        /// <summary>
        /// Статус загрузки данных
        /// </summary>
        readonly LoadStatus _load_status;

        /// <summary>
        /// возможные статусы загрузки настроек
        /// </summary>
        enum LoadStatus {
            /// <summary>
            /// все загружено успешно
            /// </summary>
            Normal,
            /// <summary>
            /// Попытка загрузить из из резервной копии
            /// </summary>
            BackUp,
            /// <summary>
            /// При загрузке возникла проблема, более не нужно пробовать загружать настройки,
            /// а при сохранении CalvaZa полностью затирает файл
            /// </summary>
            Error
        }

        /// <summary>
        /// единственный экземпляр объекта
        /// </summary>
        public static SettingsProvider Instance {
            // First access runs the constructor, which reads the settings files and hooks save
            // events; if Application.Current is still null then, hooking waits for a later
            // AddSettingsNode or RemoveSettingsNode call.
            get {
                if (_instance == null)
                    _instance = new SettingsProvider();
                return _instance;
            }
        }

        static SettingsProvider _instance = null;

        /// <summary>
        /// Предоставляет путь к папке глобальных настроек
        /// </summary>
        public string GetGlobalSettingsPath {
            // Shared by every application of the vendor; each application's local folder is a
            // subfolder below it.
            get => Path.Combine(Environment.GetFolderPath(
                Environment.SpecialFolder.ApplicationData), "Examplesoft", "Retom_Programm");
        }

        /// <summary>
        /// Предоставляет путь к папке настроек конкретного приложения
        /// </summary>
        public string GetLocalSettingsPath {
            get {
                // Null when there is no managed entry assembly; callers treat null as no local
                // folder.
                Assembly entry = Assembly.GetEntryAssembly();
                if (entry == null)
                    return null;

                return Path.Combine(Environment.GetFolderPath(
                    Environment.SpecialFolder.ApplicationData),
                    "Examplesoft", "Retom_Programm", entry.GetName().Name);
            }
        }

        /// <summary>
        /// Список объектов SettingsProviderNode
        /// </summary>
        readonly List<SettingsProviderNode> _query_list = new List<SettingsProviderNode>();

        /// <summary>
        /// Настройки XMLReader
        /// </summary>
        readonly XmlReaderSettings _xml_reader_settings = new XmlReaderSettings() {
            IgnoreWhitespace = true,
            ValidationType = ValidationType.DTD
        };

        /// <summary>
        /// указывает был ли подключен к окну приложенияю. для каких событий
        /// завершения работы приложения будет произведено сохранение данных
        /// изначально при подключении используетя MainWindow
        /// </summary>
        bool _IsSaveEventsAttached = false;

        /// <summary>
        /// Указывает подключен ли обработчик завершения приложения 
        /// </summary>
        bool _IsSaveEventsAttachedExit = false;

        /// <summary>
        /// закрытый конструктор
        /// </summary>
        private SettingsProvider() {
            // Created before any loading, because the whole-file load goes through ReadXml, which
            // uses this serializer.
            _xml_serializer = new XmlSerializableCore<SettingsProvider>(this);

            // If MainWindow is still null here, Exit is hooked; later ApplySaveEvent calls can
            // move the save to MainWindow.Closing.
            ApplySaveEvent();

            if (Directory.Exists(GetGlobalSettingsPath)) {            
                _globals_file_watcher = new FileSystemWatcher() {
                    Path = GetGlobalSettingsPath,
                    Filter = FileName,
                    NotifyFilter = NotifyFilters.LastWrite,
                    EnableRaisingEvents = true
                };
                // Raised on a pool thread, also while this process saves the file; a failed read
                // must not end the program, the next change reads the file again.
                _globals_file_watcher.Changed += (s, e) => {
                    try {
                        LoadSettings(null, true);
                    }
                    catch {
                    }
                };
            }

            // Loads the local file, then the global one. If either throws, the status becomes
            // BackUp and the next block reads the .bak copies instead; if that throws too, Error
            // stops all later loads.
            try {
                LoadSettings(null, false);
                LoadSettings(null, true);
            }
            catch {
                _load_status = LoadStatus.BackUp;
            }

            try {
                LoadSettings(null, false);
                LoadSettings(null, true);
            }
            catch {
                _load_status = LoadStatus.Error;
            }
            
        }

        /// <summary>
        /// каким способом будет выполняться проверка завершения приложения
        /// если главное окно не задано, то через событие самого приложения
        /// </summary>
        void ApplySaveEvent() {
            // Nothing is hooked in the designer; SaveSettings also returns there, so no file is
            // written.
            if (DesignMode.IsInDesignMode)
                return;

            Application app = Application.Current;
            if (app != null) {
                if (_IsSaveEventsAttached) {
                    // Once a main window exists, the save moves from Application.Exit to its
                    // Closing event.
                    if (_IsSaveEventsAttachedExit && app.MainWindow != null) {
                        app.Exit -= this.ApplicationCurrent_Exit;
                        app.MainWindow.Closing += this.ApplicationMainWindow_Closing;
                    }
                }
                else {
                    if (app.MainWindow != null)
                        app.MainWindow.Closing += this.ApplicationMainWindow_Closing;
                    // если не указано главное окно, подключаем Exit
                    else {
                        app.Exit += this.ApplicationCurrent_Exit;
                        _IsSaveEventsAttachedExit = true;
                    }

                    // Set after either hook, so later calls take the branch above.
                    _IsSaveEventsAttached = true;
                }
            }
        }

        private void ApplicationMainWindow_Closing(
            object sender, System.ComponentModel.CancelEventArgs e) => Save();

        private void ApplicationCurrent_Exit(
            object sender, ExitEventArgs e) => Save();

        /// <summary>
        /// производит сохранение данных как глобальных так и локальных
        /// по умолчанию сохранение настроиаемых узлов производит локально
        /// для добавления глобального сохранения применять атрибут <c>GlobalSettingsAttribute</c>
        /// к классу или свойству
        /// </summary>
        public void Save() {
            // Global file first, then local; each file gets only the nodes and properties of its
            // own scope.
            SaveSettings(true);
            SaveSettings(false);
        }

        /// <summary>
        /// Добавляет настраиваемый узел
        /// </summary>
        /// <param name="obj">новый настраиваемый узел</param>
        /// <returns><c>true</c> - если  добавлен узел, в противном случае <c>false</c></returns>
        public bool AddSettingsNode(SettingsProviderNode obj) {
            if (DesignMode.IsInDesignMode)
                return false;

            // Null and already registered nodes are rejected, so each node is in the list at most
            // once.
            if (obj == null || _query_list.Contains(obj))
                return false;

            // The main window may exist by now, so the exit hook is checked again.
            ApplySaveEvent();

            _query_list.Add(obj);
            // Global file first, then local, so local values are applied last; read errors from
            // either file are not caught and reach the caller.
            LoadSettings(obj, true);
            LoadSettings(obj, false);

            return true;
        }

        /// <summary>
        /// Удаляет настраиваемый узел
        /// </summary>
        /// <param name="obj">настраиваемый узел, который необходимо удалить</param>
        /// <param name="withSaveSettings"> необходимо ли произвести сохранение перед удалением <c>true</c></param>
        /// <returns><c>true</c> - если удаление произошло успешно, в противном случае <c>false</c></returns>
        /// <example>
        /// Mediator.Instance.RemoveSettingsNode (_autoscroll_documents_node);
        /// </example>
        public bool RemoveSettingsNode(SettingsProviderNode obj, bool withSaveSettings = false) {
            if (obj == null || !_query_list.Contains(obj))
                return false;

            if (withSaveSettings) {
                // Saved while the node is still registered, so its current values reach the file;
                // each call rewrites the whole file with every registered node of that scope.
                if (obj.HaveGlobalsPropertys()) SaveSettings(true);
                if (obj.HaveLocalPropertys()) SaveSettings(false);
            }

            ApplySaveEvent();

            _query_list.Remove(obj);
            return true;
        }

        /// <summary>
        /// Загружает настройки
        /// </summary>
        /// <param name="obj">указанный настраиваемый узел</param>
        /// <param name="isGlobal"><c>true</c> если настройки имещют глобальное сохранение</param>
        void LoadSettings(SettingsProviderNode obj = null, bool isGlobal = false) {
            if (DesignMode.IsInDesignMode)
                return;

            // Checked for the global file too, so without an entry assembly nothing is loaded at
            // all.
            if (GetLocalSettingsPath == null)
                return;

            string path = isGlobal ? Path.Combine(GetGlobalSettingsPath, FileName) :
                Path.Combine(GetLocalSettingsPath, FileName);

            // BackUp reads the .bak copy that SaveSettings writes before each overwrite; Error
            // skips loading.
            switch (_load_status) {
            case LoadStatus.BackUp:
                path += _backup_extension;
                break;
            case LoadStatus.Error:
                return;
            }

            // A missing file is not an error: nodes keep their current values.
            if (!File.Exists(path))
                return;

            // DTD validation is on; parse errors are not caught here.
            using (XmlReader reader = XmlReader.Create(path, _xml_reader_settings)) {
                reader.MoveToContent();
                if (obj != null) {
                    string settings_tagname = obj.GetTagName();
                    // Finds the first element with the node's tag name at any depth after the
                    // root; the Namespace attribute is not checked on this path.
                    if (reader.ReadToFollowing(settings_tagname)) {
                        // The subtree reader keeps obj from reading past its own element.
                        using (XmlReader subreader = reader.ReadSubtree()) {
                            subreader.MoveToContent();
                            obj.ReadXml(subreader);
                        }
                    }
                }
                else {
                    // An empty settings root has nothing to read.
                    if (reader.IsEmptyElement) return;
                    ReadXml(reader);
                }
            }
        }

        /// <summary>
        /// Сохранение настройек
        /// </summary>
        /// <param name="isGlobal"></param>
        void SaveSettings(bool isGlobal) {
            if (DesignMode.IsInDesignMode)
                return;

            if (!isGlobal &&
                GetLocalSettingsPath == null)
                return;

            // The folder must exist before the backup copy and the FileStream below.
            if (!Directory.Exists(isGlobal ?
                GetGlobalSettingsPath:
                GetLocalSettingsPath))
                Directory.CreateDirectory(isGlobal ?
                    GetGlobalSettingsPath : 
                    GetLocalSettingsPath);

            // New content is built in memory because fstream is still being read for merging; the
            // file is overwritten only after the writer finishes.
            using (MemoryStream stream = new MemoryStream()) {
                string path = Path.Combine(isGlobal ? 
                    GetGlobalSettingsPath : 
                    GetLocalSettingsPath, FileName);

                // The previous file becomes the .bak copy used by LoadStatus.BackUp; it is
                // replaced on every save.
                if (File.Exists(path))
                    File.Copy(path, path + _backup_extension, true);
                
                // OpenOrCreate with ReadWrite: the same stream is first read for merging, then
                // rewritten from position 0.
                using (FileStream fstream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite)) {                            

                    // CloseOutput false keeps the MemoryStream open after the writer is disposed,
                    // for the copy below.
                    using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings() {
                        CloseOutput = false,
                        Indent = true,
                        OmitXmlDeclaration = true,
                    })) {
                        List<SettingsProviderNode> saved_nodes = new List<SettingsProviderNode>();

                        writer.WriteStartDocument();
                        writer.WriteStartElement("settings");
                        // Merges only from a non-empty file in Normal status; in BackUp or Error
                        // the file is rebuilt from registered nodes alone, and elements of
                        // unregistered nodes are dropped.
                        if (fstream.Length > 0 &&
                            _load_status == LoadStatus.Normal) {
                            using (XmlReader reader = XmlReader.Create(fstream, _xml_reader_settings)) {
                                reader.MoveToContent();
                                if (!reader.IsEmptyElement) {
                                    XmlReader sub_reader = reader.ReadSubtree();
                                    sub_reader.MoveToContent();

                                    string str_namespace = null;

                                    // A Namespace attribute on the root limits matching to node
                                    // types from that CLR namespace; without one, any namespace
                                    // matches.
                                    if (sub_reader.HasAttributes)
                                        str_namespace = XmlSerializableCore<SettingsProvider>.GetNameSpace
                                            (sub_reader.GetAttribute("Namespace"));

                                    if (!sub_reader.IsEmptyElement) {
                                        sub_reader.ReadStartElement();

                                        // Each child element is either replaced by the matching
                                        // node's fresh output or copied verbatim with WriteNode,
                                        // so settings of nodes not registered in this process
                                        // survive. Other node types are skipped with Read.
                                        do {
                                            if (sub_reader.NodeType == XmlNodeType.Element) {
                                                SettingsProviderNode node = _query_list.FirstOrDefault(x =>
                                                x.GetTagName().Equals(sub_reader.Name) &&
                                                (string.IsNullOrEmpty(str_namespace)
                                                || x.GetType().Namespace.Equals(str_namespace)));

                                                // A node matches only if it has properties of the
                                                // scope being saved; otherwise the old element is
                                                // kept unchanged.
                                                if (node != null
                                                    && ((node.HaveGlobalsPropertys() & isGlobal)
                                                    || (node.HaveLocalPropertys() && !isGlobal))) {
                                                    node.XSerialize(writer, isGlobal);
                                                    // Consumes the old element; the node's output above
                                                    // takes its place.
                                                    sub_reader.ReadOuterXml();
                                                    saved_nodes.Add(node);
                                                }
                                                else {
                                                    writer.WriteNode(sub_reader, true);
                                                }
                                            }
                                            else {
                                                sub_reader.Read();
                                            }
                                        } while (!sub_reader.EOF);
                                    }
                                    else sub_reader.Read();

                                    if (reader.NodeType == XmlNodeType.EndElement)
                                        reader.Read();
                                }
                            }

                            // Registered nodes of this scope not found in the file are appended
                            // after the kept elements.
                            foreach (SettingsProviderNode snode in _query_list.Except(saved_nodes).Where( x =>
                                    isGlobal ? x.HaveGlobalsPropertys(): x.HaveLocalPropertys()))
                                snode.XSerialize(writer, isGlobal);                            
                        }
                        else {
                            foreach (SettingsProviderNode snode in _query_list.Where(x =>
                                    isGlobal ? x.HaveGlobalsPropertys() : x.HaveLocalPropertys()))
                                snode.XSerialize(writer, isGlobal);
                        }
                        writer.WriteEndElement();
                    }

                    // Copies from the start and truncates when the new content is shorter; with an
                    // old file of 500 bytes and new content of 420, the file ends at 420 bytes
                    // instead of keeping 80 stale bytes.
                    fstream.Seek(0, SeekOrigin.Begin);
                    stream.Position = 0;
                    stream.CopyTo(fstream);
                    if (stream.Length< fstream.Length)
                        fstream.SetLength(stream.Length);
                }
            }
        }

        /// <summary>
        /// Стандартная реализация
        /// </summary>
        public XmlSchema GetSchema() => null;

        /// <summary>
        /// Реализация обеспечивает поддержку IXmlSerializable
        /// </summary>
        /// <param name="reader">чтение XML</param>
        public void ReadXml(XmlReader reader) {
            _xml_serializer.ReadXml(reader, null, ParseXmlElement);
        }

        /// <summary>
        /// Реализация обеспечивает поддержку IXmlSerializable
        /// </summary>
        /// <param name="writer">запись в XML</param>
        public void WriteXml(XmlWriter writer) {
            // Writes every node with both global and local properties, unlike SaveSettings, which
            // splits them by scope.
            writer.WriteStartElement("settings");

            foreach (SettingsProviderNode prop in _query_list) {
                prop.XSerialize(writer);
            }

            writer.WriteEndElement();
        }

        /// производит более тщательную проверку
        /// приведенную к требованиям архитектуры
        /// текущей реализации класса
        /// <param name="reader">вункция чтения</param>
        protected virtual void ParseXmlElement(XmlReader reader) {
            // Matches by tag name and by the node type's CLR namespace, taken from this element's
            // Namespace attribute through GetNameSpace.
            string namespace_value = XmlSerializableCore<SettingsProvider>.GetNameSpace(reader.GetAttribute("Namespace"));
            SettingsProviderNode property = _query_list.FirstOrDefault(x =>
            x.GetTagName().Equals(reader.Name) &&
            x.GetType().Namespace.Equals(namespace_value));

            // Unmatched elements are stepped over with Read so the parse can go on.
            if (property == null)
                reader.Read();
            else
                property.ReadXml(reader);
        }
    }
}
