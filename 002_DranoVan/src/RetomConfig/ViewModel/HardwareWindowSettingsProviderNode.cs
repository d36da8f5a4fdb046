/*
 * Keeps a hardware window's size, position, state and selected tab as global settings under one
 * XML element, and reads them back from XML. Properties marked with the GlobalSettings attribute
 * are left to the base settings node. ParseXmlElement handles the window state and selected tab
 * elements itself and passes every other element to the base parser. The size and position fields
 * start as NaN, not 0.
 */
using System;
using System.Xml;
using System.Reflection;
using System.Linq.Expressions;
using System.Windows;

namespace DranoVan.RetomConfig.ViewModel
{
    [System.Reflection.Obfuscation( Exclude = false, Feature = "-rename" )]
    class HardwareWindowSettingsProviderNode : CalvaZa.Tools.SettingsProvider.SettingsProviderNode
    {
        /// <summary>
        /// A size or position that is never loaded from XML or set reads as NaN, not as 0.
        /// </summary>
        private double _window_width = double.NaN;
        private double _window_height = double.NaN;
        private double _window_top = double.NaN;
        private double _window_left = double.NaN;

        [CalvaZa.Tools.SettingsProvider.GlobalSettings]
        public View.RetomConfigTabContent SelectedTab { get; set; }
        [CalvaZa.Tools.SettingsProvider.GlobalSettings]
        public double WindowWidth { get => _window_width; set => _window_width = value; }
        [CalvaZa.Tools.SettingsProvider.GlobalSettings]
        public double WindowHeight { get => _window_height; set => _window_height = value; }
        [CalvaZa.Tools.SettingsProvider.GlobalSettings]
        public double WindowTop { get => _window_top; set => _window_top = value; }
        [CalvaZa.Tools.SettingsProvider.GlobalSettings]
        public double WindowLeft { get => _window_left; set => _window_left = value; }
        [CalvaZa.Tools.SettingsProvider.GlobalSettings]
        public WindowState WindowState { get; set; }


        /// <summary>
        /// The fixed element name for this node's settings.
        /// </summary>
        public override string GetTagName()
        {
            return "HardwareWindow";
        }

        protected override void WriteProperty( XmlWriter writer, PropertyInfo prop )
        {
            string name = prop.Name;
            base.WriteProperty( writer, prop );
        }

        protected override void ParseXmlElement( XmlReader reader )
        {
            // Lowercasing the name makes the match ignore case, so "WindowState" and "windowstate"
            // both reach the first case.
            switch( reader.Name.ToLower() )
            {
                case "windowstate":
                    // An empty element such as <WindowState/> has no content to parse. The reader
                    // is moved past it and the state falls back to Normal.
                    if( reader.IsEmptyElement )
                    {
                        reader.Read();
                        WindowState = WindowState.Normal;
                    }
                    else
                    {
                        WindowState state;
                        // The content is read up to the end tag either way. Text such as
                        // "Maximized" sets the state. Text that does not parse leaves the previous
                        // value unchanged.
                        if( Enum.TryParse<WindowState>( reader.ReadElementContentAsString(), out state ) )
                            WindowState = state;
                    }
                    break;
                case "selectedtab":
                    // As in the window state case, the empty element is read past here, so the
                    // reader does not stay on it when control returns to the caller.
                    if( reader.IsEmptyElement )
                    {
                        reader.Read();
                        // An empty selected tab element falls back to the RetomFinder tab.
                        SelectedTab = View.RetomConfigTabContent.RetomFinder;
                    }
                    else
                    {
                        View.RetomConfigTabContent t;
                        if( Enum.TryParse<View.RetomConfigTabContent>( reader.ReadElementContentAsString(), out t ) )
                            SelectedTab = t;
                    }
                    break;
                default:
                    base.ParseXmlElement( reader );
                    break;
            }
        }
    }
}
