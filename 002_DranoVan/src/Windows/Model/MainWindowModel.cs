/*
 * Holds the main window's size, position, state, display options and settings-file paths, exposing
 * each as a property that reads and writes one private settings node. The constructor gives every
 * instance a sequential window index from a static list. It then picks settings paths under the
 * user's application-data folder from that index and the assembly name passed in, and registers
 * the node with the shared SettingsProvider. The nested node class overrides XML reading and
 * writing for the window state and the nested hardware-window node, and leaves every other
 * property to the base class.
 */
using CalvaZa.Log;
using CalvaZa.Tools;
using CalvaZa.Tools.SettingsProvider;
using DranoVan.RetomConfig.ViewModel;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Xml;

namespace DranoVan.Windows.Model
{
    internal class MainWindowModel
    {
        #region Properties
        #region Window properties
        /// <summary>
        /// The window geometry, state and index properties below pass values straight to the node
        /// with no range checks, so whatever is stored in the settings file comes back unchanged.
        /// </summary>
        public double WindowWidth
        {
            get { return _setings.WindowWidth; }
            set { _setings.WindowWidth = value; }
        }

        public double WindowHeight
        {
            get { return _setings.WindowHeight; }
            set { _setings.WindowHeight = value; }
        }

        public double WindowTop
        {
            get { return _setings.WindowTop; }
            set { _setings.WindowTop = value; }
        }

        public double WindowLeft
        {
            get { return _setings.WindowLeft; }
            set { _setings.WindowLeft = value; }
        }

        public WindowState WindowState
        {
            get { return _setings.WindowState; }
            set { _setings.WindowState = value; }
        }

        /// <summary>
        /// Assigned once by the constructor from the static index list and stored in the node
        /// together with the other local settings.
        /// </summary>
        public int WindowIndex
        {
            get { return _setings.WindowIndex; }
            set { _setings.WindowIndex = value; }
        }
        #endregion
        #region Settings data

        /// <summary>
        /// This path and the next one are computed by each constructor run and are not kept in the
        /// settings node, unlike AppUserSettingsPath on the following line.
        /// </summary>
        public string AppGlobalSettingsPath { get; private set; }
        public string AppSystemSettingsPath { get; private set; }
        public string AppUserSettingsPath { get { return _setings.AppUserSettingsPath; } set { _setings.AppUserSettingsPath = value; } }

        public bool IsAdvancedMode
        {
            get { return _setings.IsAdvancedMode; }
            set { _setings.IsAdvancedMode = value; }
        }

        /// <summary>
        /// Reads and writes the static LocalizationClassBase.Language, so it is shared by every
        /// window instance and is separate from the node's own Language property.
        /// </summary>
        public string Language
        {
            get { return LocalizationClassBase.Language; }
            set { LocalizationClassBase.Language = value; }
        }

        public string Template
        {
            get { return _setings.Template; }
            set { _setings.Template = value; }
        }

        public double ScaleTransform
        {
            get { return _setings.ScaleTransform; }
            set { _setings.ScaleTransform = value; }
        }

        /// <summary>
        /// The getter creates an empty node when none exists, so callers never receive null, even
        /// after null has been assigned through the setter.
        /// </summary>
        public HardwareWindowSettingsProviderNode HardwareWindow
        {
            get
            {
                if (_setings.HardwareWindow == null)
                    _setings.HardwareWindow = new HardwareWindowSettingsProviderNode();
                return _setings.HardwareWindow;
            }
            set
            {
                if (_setings.HardwareWindow == null)
                    _setings.HardwareWindow = new HardwareWindowSettingsProviderNode();
                _setings.HardwareWindow = value;
            }
        }

        public bool IsShowTableHeaders
        {
            get { return _setings.IsShowTableHeaders; }
            set { _setings.IsShowTableHeaders = value; }
        }
        public bool IsGroupingItems
        {
            get { return _setings.IsGroupingItems; }
            set { _setings.IsGroupingItems = value; }
        }
        public bool IsSmallHeaders
        {
            get { return _setings.IsSmallHeaders; }
            set { _setings.IsSmallHeaders = value; }
        }
        #endregion
        #endregion

        #region Private fields
        /// <summary>
        /// Static, so one list serves every instance for the life of the process; entries are only
        /// added, so indices keep rising even after earlier windows are closed.
        /// </summary>
        private static readonly List<int> _indexList = new List<int>();
        /// <summary>
        /// Backing store for almost every property above; the same instance is handed to
        /// SettingsProvider in the constructor.
        /// </summary>
        private readonly WindowsSettingsProviderNode _setings = new WindowsSettingsProviderNode();
        #endregion

        #region Constructors
        public MainWindowModel(string assemblyName)
        {
            // The index is the count before adding: the first instance gets 0, the second 1, and
            // so on.
            WindowIndex = _indexList.Count;
            _indexList.Add(WindowIndex);
            string asspath = assemblyName;
            // Эти настройки одинаковые для всех РЕТОМов.
            AppGlobalSettingsPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "ExampleVendor", "Retom_Programm", "Settings.xml");

            // Logging gets the folder that holds the shared settings file, without a file name.
            Logging.AppGlobalSettingsPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "ExampleVendor", "Retom_Programm");
            // эти настройки индивидуальные под конкретный прибор.
            if (WindowIndex == 0)
            {
                // Only the first window uses the plain Settings.xml inside the per-assembly
                // folder.
                AppSystemSettingsPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "ExampleVendor", "Retom_Programm", asspath, "Settings.xml");
                // Only window 0 publishes its path globally, so later windows leave
                // GlobalConstants pointing at the first window's file.
                GlobalConstants.AppSystemSettingsPath = AppSystemSettingsPath;
            }
            else
            {
                // For example, index 2 gives "Settings2.xml" in the same per-assembly folder.
                AppSystemSettingsPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "ExampleVendor", "Retom_Programm", asspath, "Settings" + WindowIndex + ".xml");
                // If that numbered file does not exist yet, the window falls back to the first
                // window's Settings.xml, so a new extra window starts from those settings.
                if (!File.Exists(AppSystemSettingsPath))
                {
                    AppSystemSettingsPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "ExampleVendor", "Retom_Programm", asspath, "Settings.xml");
                }
            }
            // Registration comes last, after the index and paths have been set on the node and the
            // model.
            SettingsProvider.Instance.AddSettingsNode(_setings);
        }
        #endregion

        #region private class
        /// <summary>
        /// Settings node for this window: properties marked [GlobalSettings] are kept apart from
        /// the unmarked ones, which the region names call local.
        /// </summary>
        private class WindowsSettingsProviderNode : SettingsProviderNode
        {
            #region Global Settings
            [GlobalSettings]
            public string Language { get; set; }
            [GlobalSettings]
            public string Template { get; set; }
            [GlobalSettings]
            public bool IsAdvancedMode { get; set; }


            #endregion
            #region LocalSettings
            public double WindowWidth { get; set; }
            public double WindowHeight { get; set; }
            public double WindowTop { get; set; }
            public double WindowLeft { get; set; }
            public WindowState WindowState { get; set; }
            public int WindowIndex { get; set; }
            public string AppUserSettingsPath { get; set; }
            /// <summary>
            /// Defaults to 1.0 through its backing field, so no scaling is applied until a stored
            /// value replaces it.
            /// </summary>
            public double ScaleTransform
            {
                get { return _scale_transform; }
                set { _scale_transform = value; }
            }
            /// <summary>
            /// Marked global even though it sits in the local region; its reading and writing are
            /// handled by the overrides below.
            /// </summary>
            [GlobalSettings]
            public HardwareWindowSettingsProviderNode HardwareWindow { get; set; }


            /// <summary>
            /// This property and IsGroupingItems default to true through their fields, while
            /// IsSmallHeaders defaults to false.
            /// </summary>
            public bool IsShowTableHeaders
            {
                get { return _is_show_table_headers; }
                set { _is_show_table_headers = value; }
            }
            public bool IsGroupingItems
            {
                get { return _is_grouping_items; }
                set { _is_grouping_items = value; }
            }
            public bool IsSmallHeaders { get; set; }
            #endregion

            #region Private Field
            private double _scale_transform = 1.0;
            private bool _is_show_table_headers = true;
            private bool _is_grouping_items = true;
            #endregion

            #region Methods
            /// <summary>
            /// Element names are lower-cased first, so matching ignores case: "WindowState" and
            /// "windowstate" reach the same branch.
            /// </summary>
            protected override void ParseXmlElement(XmlReader reader)
            {
                switch (reader.Name.ToLower())
                {
                    case "windowstate":
                        // An empty element such as <WindowState/> has no content to parse; Read
                        // moves past it and the state resets to Normal.
                        if (reader.IsEmptyElement)
                        {
                            reader.Read();
                            WindowState = WindowState.Normal;
                        }
                        else
                        {
                            WindowState wstate;
                            // ReadElementContentAsString consumes the element. "Maximized" is
                            // kept, "Minimized" becomes Normal so the window never opens
                            // minimized, and text that fails to parse leaves the previous value.
                            if (System.Enum.TryParse<WindowState>(reader.ReadElementContentAsString(), out wstate))
                                WindowState = wstate == WindowState.Minimized ? WindowState.Normal : wstate;
                        }
                        break;
                    // The nested node is created when missing and then reads its own subtree from
                    // the reader.
                    case "hardwarewindow":
                        if (HardwareWindow == null)
                            HardwareWindow = new HardwareWindowSettingsProviderNode();
                        HardwareWindow.ReadXml(reader);
                        break;
                    default:
                        // Any other element is handled by the base class.
                        base.ParseXmlElement(reader);
                        break;
                }
            }

            /// <summary>
            /// The hardware node is written through its own XSerialize, passing on whether this
            /// writer is the global one; a null node writes nothing.
            /// </summary>
            protected override void WriteProperty(XmlWriter writer, PropertyInfo prop)
            {
                switch (prop.Name)
                {
                    case "HardwareWindow":
                        if (HardwareWindow != null)
                            HardwareWindow.XSerialize(writer, IsGlobalWriter());
                        break;
                    default:
                        // Any other property is written by the base class.
                        base.WriteProperty(writer, prop);
                        break;
                }
            }
            /// <summary>
            /// Returns the same constant string on every call.
            /// </summary>
            public override string GetTagName()
            {
                return "WinowSettings";
            }
            #endregion
        }
        #endregion
    }
}
