/*
 * Holds twenty-one optional colors for menu backgrounds, borders, text and glyphs, plus two
 * main-window background colors. Each setter raises a change notification only when the value
 * actually changes. The whole set converts to and from XML. ToXElement runs an XmlSerializer for
 * the runtime type, which calls WriteXml to emit one child element per color, and loads the result
 * as an XElement. FromXElement writes an XElement back to a stream and drives ReadXml, which walks
 * the children and hands each element to ParseXmlElement to match by name and set the property. A
 * null color is written as an empty element and read back as null, so unset slots survive a round
 * trip; Reset clears every color.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Media;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.Xml.Schema;
using System.Diagnostics;
using CalvaZa.NotifyPropertyChanged;

namespace DranoVan.Themes
{
    /// <summary>
    /// Implementing IXmlSerializable makes XmlSerializer hand the element content to WriteXml and
    /// ReadXml instead of reflecting over the public properties. The base class supplies
    /// RaisePropertyChanged, which every color setter calls with its own property name.
    /// </summary>
    public class ColorResourceKeys : PropertyChangedBase, IXmlSerializable
    {
        /// <summary>
        /// Filled once by the static constructor and readonly afterwards, so Instance hands out the
        /// same object for the life of the program.
        /// </summary>
        private static readonly ColorResourceKeys _instance = null;
        /// <summary>
        /// Runs before the type is first used. The class still has its implicit public
        /// parameterless constructor, which XmlSerializer needs, so more instances than this shared
        /// one can be created.
        /// </summary>
        static ColorResourceKeys()
        {
            _instance = new ColorResourceKeys();
        }
        /// <summary>
        /// Returns the object built by the static constructor; it is not null by the time any
        /// caller reaches this getter, because that constructor has already run.
        /// </summary>
        public static ColorResourceKeys Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Used only by WriteXml to produce each element's text. ParseXmlElement reads the text
        /// back with the static ColorConverter.ConvertFromString instead of this instance.
        /// </summary>
        private readonly ColorConverter _color_converter = new ColorConverter();
        /// <summary>
        /// Per-instance handle to the serializer for this object's runtime type. XSerialize fills
        /// it lazily, either from s_aSerializerDictionary or by building a new serializer.
        /// </summary>
        private XmlSerializer m_pSerializer = null;
        /// <summary>
        /// Shared by all instances and keyed by runtime type, so a subclass gets its own serializer
        /// rather than the one built for ColorResourceKeys. Entries are added and never removed.
        /// </summary>
        private static readonly Dictionary<Type, XmlSerializer> s_aSerializerDictionary = new Dictionary<Type, XmlSerializer>();

        /// <summary>
        /// Every backing field is hidden from the debugger's variable windows, so only the public
        /// properties show there. Each field starts as null, meaning that color is unset.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color? _menu_normal_background_color = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color? _menu_mouse_over_background_color = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color? _menu_pressed_background_color = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color? _menu_focused_background_color = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color? _menu_disabled_background_color = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color? _menu_normal_border_color = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color? _menu_mouse_over_border_color = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color? _menu_pressed_border_color = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color? _menu_focused_border_color = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color? _menu_disabled_border_color = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color? _menu_foreground_normal_color = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color? _menu_foreground_mouse_over_color = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color? _menu_foreground_pressed_color = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color? _menu_foreground_focused_color = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color? _menu_foreground_disabled_color = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color? _glyph_normal_menu_color = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color? _glyph_pressed_menu_color = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color? _glyph_mouse_over_menu_color = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color? _glyph_disabled_menu_color = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color? _main_window_background_color1 = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color? _main_window_background_color2 = null;
        /// <summary>
        /// Every color property follows this pattern: the getter returns the backing field, and the
        /// setter stores a new value and raises a notification only when the value differs.
        /// </summary>
        public Color? MenuNormalBackgroundColor
        {
            get => _menu_normal_background_color;
            set
            {
                // The lifted nullable comparison treats null as equal to null. Setting null over
                // null, or the same color again, therefore raises nothing, so Reset and repeated
                // loads send no events for values that did not change.
                if (_menu_normal_background_color != value)
                {
                    _menu_normal_background_color = value;
                    // nameof keeps the notified name in step with the property's identifier.
                    RaisePropertyChanged(nameof(MenuNormalBackgroundColor));
                }
            }
        }
        public Color? MenuMouseOverBackgroundColor
        {
            get => _menu_mouse_over_background_color;
            set
            {
                if (_menu_mouse_over_background_color != value)
                {
                    _menu_mouse_over_background_color = value;
                    RaisePropertyChanged(nameof(MenuMouseOverBackgroundColor));
                }
            }
        }
        public Color? MenuPressedBackgroundColor
        {
            get => _menu_pressed_background_color;
            set
            {
                if (_menu_pressed_background_color != value)
                {
                    _menu_pressed_background_color = value;
                    RaisePropertyChanged(nameof(MenuPressedBackgroundColor));
                }
            }
        }
        public Color? MenuFocusedBackgroundColor
        {
            get => _menu_focused_background_color;
            set
            {
                if (_menu_focused_background_color != value)
                {
                    _menu_focused_background_color = value;
                    RaisePropertyChanged(nameof(MenuFocusedBackgroundColor));
                }
            }
        }
        public Color? MenuDisabledBackgroundColor
        {
            get => _menu_disabled_background_color;
            set
            {
                if (_menu_disabled_background_color != value)
                {
                    _menu_disabled_background_color = value;
                    RaisePropertyChanged(nameof(MenuDisabledBackgroundColor));
                }
            }
        }
        /// <summary>
        /// The border group repeats the background group's five states: normal, mouse over,
        /// pressed, focused and disabled.
        /// </summary>
        public Color? MenuNormalBorderColor
        {
            get => _menu_normal_border_color;
            set
            {
                if (_menu_normal_border_color != value)
                {
                    _menu_normal_border_color = value;
                    RaisePropertyChanged(nameof(MenuNormalBorderColor));
                }
            }
        }
        public Color? MenuMouseOverBorderColor
        {
            get => _menu_mouse_over_border_color;
            set
            {
                if (_menu_mouse_over_border_color != value)
                {
                    _menu_mouse_over_border_color = value;
                    RaisePropertyChanged(nameof(MenuMouseOverBorderColor));
                }
            }
        }
        public Color? MenuPressedBorderColor
        {
            get => _menu_pressed_border_color;
            set
            {
                if (_menu_pressed_border_color != value)
                {
                    _menu_pressed_border_color = value;
                    RaisePropertyChanged(nameof(MenuPressedBorderColor));
                }
            }
        }
        public Color? MenuFocusedBorderColor
        {
            get => _menu_focused_border_color;
            set
            {
                if (_menu_focused_border_color != value)
                {
                    _menu_focused_border_color = value;
                    RaisePropertyChanged(nameof(MenuFocusedBorderColor));
                }
            }
        }
        public Color? MenuDisabledBorderColor
        {
            get => _menu_disabled_border_color; 
            set
            {
                if (_menu_disabled_border_color != value)
                {
                    _menu_disabled_border_color = value;
                    RaisePropertyChanged(nameof(MenuDisabledBorderColor));
                }
            }
        }
        /// <summary>
        /// The foreground group covers the same five states as the background and border groups.
        /// </summary>
        public Color? MenuForegroundNormalColor
        {
            get => _menu_foreground_normal_color;
            set
            {
                if (_menu_foreground_normal_color != value)
                {
                    _menu_foreground_normal_color = value;
                    RaisePropertyChanged(nameof(MenuForegroundNormalColor));
                }
            }
        }
        public Color? MenuForegroundMouseOverColor
        {
            get => _menu_foreground_mouse_over_color;
            set
            {
                if (_menu_foreground_mouse_over_color != value)
                {
                    _menu_foreground_mouse_over_color = value;
                    RaisePropertyChanged(nameof(MenuForegroundMouseOverColor));
                }
            }
        }
        public Color? MenuForegroundPressedColor
        {
            get => _menu_foreground_pressed_color;
            set
            {
                if (_menu_foreground_pressed_color != value)
                {
                    _menu_foreground_pressed_color = value;
                    RaisePropertyChanged(nameof(MenuForegroundPressedColor));
                }
            }
        }
        public Color? MenuForegroundFocusedColor
        {
            get => _menu_foreground_focused_color;
            set
            {
                if (_menu_foreground_focused_color != value)
                {
                    _menu_foreground_focused_color = value;
                    RaisePropertyChanged(nameof(MenuForegroundFocusedColor));
                }
            }
        }
        public Color? MenuForegroundDisabledColor
        {
            get => _menu_foreground_disabled_color;
            set
            {
                if (_menu_foreground_disabled_color != value)
                {
                    _menu_foreground_disabled_color = value;
                    RaisePropertyChanged(nameof(MenuForegroundDisabledColor));
                }
            }
        }

        /// <summary>
        /// The glyph group has four states; unlike the other menu groups it has no focused color.
        /// </summary>
        public Color? GlyphNormalMenuColor
        {
            get => _glyph_normal_menu_color; 
            set
            {
                if (_glyph_normal_menu_color != value)
                {
                    _glyph_normal_menu_color = value;
                    RaisePropertyChanged(nameof(GlyphNormalMenuColor));
                }
            }
        }
        public Color? GlyphPressedMenuColor
        {
            get => _glyph_pressed_menu_color;
            set
            {
                if (_glyph_pressed_menu_color != value)
                {
                    _glyph_pressed_menu_color = value;
                    RaisePropertyChanged(nameof(GlyphPressedMenuColor));
                }
            }
        }
        public Color? GlyphMouseOverMenuColor
        {
            get => _glyph_mouse_over_menu_color;
            set
            {
                if (_glyph_mouse_over_menu_color != value)
                {
                    _glyph_mouse_over_menu_color = value;
                    RaisePropertyChanged(nameof(GlyphMouseOverMenuColor));
                }
            }
        }
        public Color? GlyphDisabledMenuColor
        {
            get => _glyph_disabled_menu_color; 
            set
            {
                if (_glyph_disabled_menu_color != value)
                {
                    _glyph_disabled_menu_color = value;
                    RaisePropertyChanged(nameof(GlyphDisabledMenuColor));
                }
            }
        }

        /// <summary>
        /// The main window's two background colors come after all the menu and glyph colors in
        /// WriteXml, ParseXmlElement and Reset.
        /// </summary>
        public Color? MainWindowBackgroundColor1
        {
            get => _main_window_background_color1; 
            set
            {
                if (_main_window_background_color1 != value)
                {
                    _main_window_background_color1 = value;
                    RaisePropertyChanged(nameof(MainWindowBackgroundColor1));
                }
            }
        }
        public Color? MainWindowBackgroundColor2
        {
            get => _main_window_background_color2; 
            set
            {
                if (_main_window_background_color2 != value)
                {
                    _main_window_background_color2 = value;
                    RaisePropertyChanged(nameof(MainWindowBackgroundColor2));
                }
            }
        }
        /// <summary>
        /// Returning null supplies no schema, so XmlSerializer relies on ReadXml and WriteXml alone
        /// for the element's content.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }
        /// <summary>
        /// Expects the reader on or before the wrapper element that holds the color elements, and
        /// leaves it after that wrapper's end tag. Colors whose elements are absent keep their
        /// current values, so call Reset first to load a set from scratch. If a color's text fails
        /// to convert, the exception propagates and the colors set before it stay changed.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            // Skips whitespace, comments and declarations so the reader sits on the wrapper
            // element. Its name and emptiness are captured here, before any Read moves the reader
            // off it.
            reader.MoveToContent();
            var local_name_prop = reader.LocalName;
            // A self-closing wrapper has no children and no end tag, so this flag ends the loop
            // after its first pass.
            var is_empty_element = reader.IsEmptyElement;

            // On the first pass the reader is still on the wrapper itself. As long as the
            // wrapper's name is not one of the color names, ParseXmlElement's fallback Read steps
            // into the first child, so no separate step is needed to enter the wrapper.
            bool to_continue = true;
            while (to_continue)
            {
                // A matched color element is consumed whole by ParseXmlElement, end tag included.
                // Any other element gets a single Read that steps into it, so its children are
                // visited and matched by name too. Text and end tags are passed over one node at a
                // time.
                if (reader.NodeType == XmlNodeType.Element)
                {
                    ParseXmlElement(reader);
                }
                else
                    reader.Read();

                // The loop stops on an end tag with the wrapper's name, at end of input where
                // NodeType becomes None, or after one pass for an empty wrapper. Example: a
                // wrapper with two self-closing color children takes three passes (the wrapper,
                // the first child, the second child) and stops when the reader lands on the
                // wrapper's end tag.
                to_continue = !(reader.NodeType == XmlNodeType.EndElement && reader.LocalName.Equals(local_name_prop)) && !is_empty_element && reader.NodeType != XmlNodeType.None;
            }

            // Consumes the wrapper's end tag so the caller, such as XmlSerializer, continues at
            // the following node. For an empty wrapper the first pass's Read has already moved
            // past it.
            if (reader.NodeType == XmlNodeType.EndElement)
                reader.Read();
        }
        /// <summary>
        /// Writes only the children; the wrapper element is written by the caller, which for
        /// XSerialize is XmlSerializer. All twenty-one colors are written in a fixed order, each as
        /// its own element, so the output has the same shape whatever values are set.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            // The element name comes from GetName given a lambda selecting the property.
            // ParseXmlElement uses the same lambdas, so each pair must stay in step for that color
            // to be read back.
            writer.WriteStartElement(GetName(() => this.MenuNormalBackgroundColor));
            // A null color gets no content, so the start and end calls produce a self-closing
            // element, which ParseXmlElement maps back to null.
            if (MenuNormalBackgroundColor != null)
                writer.WriteValue(_color_converter.ConvertToString(MenuNormalBackgroundColor.ToString()));
            writer.WriteEndElement();

            writer.WriteStartElement(GetName(() => this.MenuMouseOverBackgroundColor));
            if (MenuMouseOverBackgroundColor != null)
                writer.WriteValue(_color_converter.ConvertToString(MenuMouseOverBackgroundColor.ToString()));
            writer.WriteEndElement();

            writer.WriteStartElement(GetName(() => this.MenuPressedBackgroundColor));
            if (MenuPressedBackgroundColor != null)
                writer.WriteValue(_color_converter.ConvertToString(MenuPressedBackgroundColor.ToString()));
            writer.WriteEndElement();

            writer.WriteStartElement(GetName(() => this.MenuFocusedBackgroundColor));
            if (MenuFocusedBackgroundColor != null)
                writer.WriteValue(_color_converter.ConvertToString(MenuFocusedBackgroundColor.ToString()));
            writer.WriteEndElement();

            writer.WriteStartElement(GetName(() => this.MenuDisabledBackgroundColor));
            if (MenuDisabledBackgroundColor != null)
                writer.WriteValue(_color_converter.ConvertToString(MenuDisabledBackgroundColor.ToString()));
            writer.WriteEndElement();

            writer.WriteStartElement(GetName(() => this.MenuNormalBorderColor));
            if (MenuNormalBorderColor != null)
                writer.WriteValue(_color_converter.ConvertToString(MenuNormalBorderColor.ToString()));
            writer.WriteEndElement();

            writer.WriteStartElement(GetName(() => this.MenuMouseOverBorderColor));
            if (MenuMouseOverBorderColor != null)
                writer.WriteValue(_color_converter.ConvertToString(MenuMouseOverBorderColor.ToString()));
            writer.WriteEndElement();

            writer.WriteStartElement(GetName(() => this.MenuPressedBorderColor));
            if (MenuPressedBorderColor != null)
                writer.WriteValue(_color_converter.ConvertToString(MenuPressedBorderColor.ToString()));
            writer.WriteEndElement();

            writer.WriteStartElement(GetName(() => this.MenuFocusedBorderColor));
            if (MenuFocusedBorderColor != null)
                writer.WriteValue(_color_converter.ConvertToString(MenuFocusedBorderColor.ToString()));
            writer.WriteEndElement();

            writer.WriteStartElement(GetName(() => this.MenuDisabledBorderColor));
            if (MenuDisabledBorderColor != null)
                writer.WriteValue(_color_converter.ConvertToString(MenuDisabledBorderColor.ToString()));
            writer.WriteEndElement();

            writer.WriteStartElement(GetName(() => this.MenuForegroundNormalColor));
            if (MenuForegroundNormalColor != null)
                writer.WriteValue(_color_converter.ConvertToString(MenuForegroundNormalColor.ToString()));
            writer.WriteEndElement();

            writer.WriteStartElement(GetName(() => this.MenuForegroundMouseOverColor));
            if (MenuForegroundMouseOverColor != null)
                writer.WriteValue(_color_converter.ConvertToString(MenuForegroundMouseOverColor.ToString()));
            writer.WriteEndElement();

            writer.WriteStartElement(GetName(() => this.MenuForegroundPressedColor));
            if (MenuForegroundPressedColor != null)
                writer.WriteValue(_color_converter.ConvertToString(MenuForegroundPressedColor.ToString()));
            writer.WriteEndElement();

            writer.WriteStartElement(GetName(() => this.MenuForegroundFocusedColor));
            if (MenuForegroundFocusedColor != null)
                writer.WriteValue(_color_converter.ConvertToString(MenuForegroundFocusedColor.ToString()));
            writer.WriteEndElement();

            writer.WriteStartElement(GetName(() => this.MenuForegroundDisabledColor));
            if (MenuForegroundDisabledColor != null)
                writer.WriteValue(_color_converter.ConvertToString(MenuForegroundDisabledColor.ToString()));
            writer.WriteEndElement();

            writer.WriteStartElement(GetName(() => this.GlyphNormalMenuColor));
            if (GlyphNormalMenuColor != null)
                writer.WriteValue(_color_converter.ConvertToString(GlyphNormalMenuColor.ToString()));
            writer.WriteEndElement();

            writer.WriteStartElement(GetName(() => this.GlyphPressedMenuColor));
            if (GlyphPressedMenuColor != null)
                writer.WriteValue(_color_converter.ConvertToString(GlyphPressedMenuColor.ToString()));
            writer.WriteEndElement();

            writer.WriteStartElement(GetName(() => this.GlyphMouseOverMenuColor));
            if (GlyphMouseOverMenuColor != null)
                writer.WriteValue(_color_converter.ConvertToString(GlyphMouseOverMenuColor.ToString()));
            writer.WriteEndElement();

            writer.WriteStartElement(GetName(() => this.GlyphDisabledMenuColor));
            if (GlyphDisabledMenuColor != null)
                writer.WriteValue(_color_converter.ConvertToString(GlyphDisabledMenuColor.ToString()));
            writer.WriteEndElement();

            // The order of writing has no effect on reading, since ParseXmlElement matches each
            // element by name and not by position.
            writer.WriteStartElement(GetName(() => this.MainWindowBackgroundColor1));
            if (MainWindowBackgroundColor1 != null)
                writer.WriteValue(_color_converter.ConvertToString(MainWindowBackgroundColor1.ToString()));
            writer.WriteEndElement();

            writer.WriteStartElement(GetName(() => this.MainWindowBackgroundColor2));
            if (MainWindowBackgroundColor2 != null)
                writer.WriteValue(_color_converter.ConvertToString(MainWindowBackgroundColor2.ToString()));
            writer.WriteEndElement();
        }
        /// <summary>
        /// Called by ReadXml with the reader on an element start. A recognised name sets the
        /// matching property through its setter, so listeners are notified for each value that
        /// differs. An unrecognised name gets a single Read, which moves into that element rather
        /// than skipping it. If the same color appears twice, the later element wins.
        /// </summary>
        protected void ParseXmlElement(XmlReader reader)
        {
            // The branches compare the reader's local name with each property's element name, in
            // the same order as WriteXml. Prefixes and namespaces play no part in the match.
            if (GetName(() => this.MenuNormalBackgroundColor).Equals(reader.LocalName))
            {
                // Only a self-closing element means null. Read moves past it because there is no
                // content or end tag to consume.
                if (reader.IsEmptyElement == true)
                {
                    reader.Read();
                    MenuNormalBackgroundColor = null;
                }
                else
                {
                    // ReadElementContentAsString returns the text and moves past the end tag. The
                    // static converter then parses it; for example, #FF336699 becomes a color with
                    // alpha 255, red 0x33, green 0x66 and blue 0x99. The boxed result is then
                    // unboxed into the nullable.
                    MenuNormalBackgroundColor = (Color?)ColorConverter.ConvertFromString(reader.ReadElementContentAsString());
                }
            }
            else if (GetName(() => this.MenuMouseOverBackgroundColor).Equals(reader.LocalName))
            {
                if (reader.IsEmptyElement == true)
                {
                    reader.Read();
                    MenuMouseOverBackgroundColor = null;
                }
                else
                {
                    MenuMouseOverBackgroundColor = (Color?)ColorConverter.ConvertFromString(reader.ReadElementContentAsString());
                }
            }
            else if (GetName(() => this.MenuPressedBackgroundColor).Equals(reader.LocalName))
            {
                if (reader.IsEmptyElement == true)
                {
                    reader.Read();
                    MenuPressedBackgroundColor = null;
                }
                else
                {
                    MenuPressedBackgroundColor = (Color?)ColorConverter.ConvertFromString(reader.ReadElementContentAsString());
                }
            }
            else if (GetName(() => this.MenuFocusedBackgroundColor).Equals(reader.LocalName))
            {
                if (reader.IsEmptyElement == true)
                {
                    reader.Read();
                    MenuFocusedBackgroundColor = null;
                }
                else
                {
                    MenuFocusedBackgroundColor = (Color?)ColorConverter.ConvertFromString(reader.ReadElementContentAsString());
                }
            }
            else if (GetName(() => this.MenuDisabledBackgroundColor).Equals(reader.LocalName))
            {
                if (reader.IsEmptyElement == true)
                {
                    reader.Read();
                    MenuDisabledBackgroundColor = null;
                }
                else
                {
                    MenuDisabledBackgroundColor = (Color?)ColorConverter.ConvertFromString(reader.ReadElementContentAsString());
                }
            }
            else if (GetName(() => this.MenuNormalBorderColor).Equals(reader.LocalName))
            {
                if (reader.IsEmptyElement == true)
                {
                    reader.Read();
                    MenuNormalBorderColor = null;
                }
                else
                {
                    MenuNormalBorderColor = (Color?)ColorConverter.ConvertFromString(reader.ReadElementContentAsString());
                }
            }
            else if (GetName(() => this.MenuMouseOverBorderColor).Equals(reader.LocalName))
            {
                if (reader.IsEmptyElement == true)
                {
                    reader.Read();
                    MenuMouseOverBorderColor = null;
                }
                else
                {
                    MenuMouseOverBorderColor = (Color?)ColorConverter.ConvertFromString(reader.ReadElementContentAsString());
                }
            }
            else if (GetName(() => this.MenuPressedBorderColor).Equals(reader.LocalName))
            {
                if (reader.IsEmptyElement == true)
                {
                    reader.Read();
                    MenuPressedBorderColor = null;
                }
                else
                {
                    MenuPressedBorderColor = (Color?)ColorConverter.ConvertFromString(reader.ReadElementContentAsString());
                }
            }
            else if (GetName(() => this.MenuFocusedBorderColor).Equals(reader.LocalName))
            {
                if (reader.IsEmptyElement == true)
                {
                    reader.Read();
                    MenuFocusedBorderColor = null;
                }
                else
                {
                    MenuFocusedBorderColor = (Color?)ColorConverter.ConvertFromString(reader.ReadElementContentAsString());
                }
            }
            else if (GetName(() => this.MenuDisabledBorderColor).Equals(reader.LocalName))
            {
                if (reader.IsEmptyElement == true)
                {
                    reader.Read();
                    MenuDisabledBorderColor = null;
                }
                else
                {
                    MenuDisabledBorderColor = (Color?)ColorConverter.ConvertFromString(reader.ReadElementContentAsString());
                }
            }
            else if (GetName(() => this.MenuForegroundNormalColor).Equals(reader.LocalName))
            {
                if (reader.IsEmptyElement == true)
                {
                    reader.Read();
                    MenuForegroundNormalColor = null;
                }
                else
                {
                    MenuForegroundNormalColor = (Color?)ColorConverter.ConvertFromString(reader.ReadElementContentAsString());
                }
            }
            else if (GetName(() => this.MenuForegroundMouseOverColor).Equals(reader.LocalName))
            {
                if (reader.IsEmptyElement == true)
                {
                    reader.Read();
                    MenuForegroundMouseOverColor = null;
                }
                else
                {
                    MenuForegroundMouseOverColor = (Color?)ColorConverter.ConvertFromString(reader.ReadElementContentAsString());
                }
            }
            else if (GetName(() => this.MenuForegroundPressedColor).Equals(reader.LocalName))
            {
                if (reader.IsEmptyElement == true)
                {
                    reader.Read();
                    MenuForegroundPressedColor = null;
                }
                else
                {
                    MenuForegroundPressedColor = (Color?)ColorConverter.ConvertFromString(reader.ReadElementContentAsString());
                }
            }
            else if (GetName(() => this.MenuForegroundFocusedColor).Equals(reader.LocalName))
            {
                if (reader.IsEmptyElement == true)
                {
                    reader.Read();
                    MenuForegroundFocusedColor = null;
                }
                else
                {
                    MenuForegroundFocusedColor = (Color?)ColorConverter.ConvertFromString(reader.ReadElementContentAsString());
                }
            }
            else if (GetName(() => this.MenuForegroundDisabledColor).Equals(reader.LocalName))
            {
                if (reader.IsEmptyElement == true)
                {
                    reader.Read();
                    MenuForegroundDisabledColor = null;
                }
                else
                {
                    MenuForegroundDisabledColor = (Color?)ColorConverter.ConvertFromString(reader.ReadElementContentAsString());
                }
            }
            else if (GetName(() => this.GlyphNormalMenuColor).Equals(reader.LocalName))
            {
                if (reader.IsEmptyElement == true)
                {
                    reader.Read();
                    GlyphNormalMenuColor = null;
                }
                else
                {
                    GlyphNormalMenuColor = (Color?)ColorConverter.ConvertFromString(reader.ReadElementContentAsString());
                }
            }
            else if (GetName(() => this.GlyphPressedMenuColor).Equals(reader.LocalName))
            {
                if (reader.IsEmptyElement == true)
                {
                    reader.Read();
                    GlyphPressedMenuColor = null;
                }
                else
                {
                    GlyphPressedMenuColor = (Color?)ColorConverter.ConvertFromString(reader.ReadElementContentAsString());
                }
            }
            else if (GetName(() => this.GlyphMouseOverMenuColor).Equals(reader.LocalName))
            {
                if (reader.IsEmptyElement == true)
                {
                    reader.Read();
                    GlyphMouseOverMenuColor = null;
                }
                else
                {
                    GlyphMouseOverMenuColor = (Color?)ColorConverter.ConvertFromString(reader.ReadElementContentAsString());
                }
            }
            else if (GetName(() => this.GlyphDisabledMenuColor).Equals(reader.LocalName))
            {
                if (reader.IsEmptyElement == true)
                {
                    reader.Read();
                    GlyphDisabledMenuColor = null;
                }
                else
                {
                    GlyphDisabledMenuColor = (Color?)ColorConverter.ConvertFromString(reader.ReadElementContentAsString());
                }
            }

            else if (GetName(() => this.MainWindowBackgroundColor1).Equals(reader.LocalName))
            {
                if (reader.IsEmptyElement == true)
                {
                    reader.Read();
                    MainWindowBackgroundColor1 = null;
                }
                else
                {
                    MainWindowBackgroundColor1 = (Color?)ColorConverter.ConvertFromString(reader.ReadElementContentAsString());
                }
            }
            else if (GetName(() => this.MainWindowBackgroundColor2).Equals(reader.LocalName))
            {
                // This is the last recognised name; any other element falls through to the single
                // Read that steps into it.
                if (reader.IsEmptyElement == true)
                {
                    reader.Read();
                    MainWindowBackgroundColor2 = null;
                }
                else
                {
                    MainWindowBackgroundColor2 = (Color?)ColorConverter.ConvertFromString(reader.ReadElementContentAsString());
                }
            }
            else
                reader.Read();
        }
        /// <summary>
        /// Runs XmlSerializer rather than calling WriteXml directly, so the result includes the
        /// wrapper element the serializer writes around WriteXml's children, returned as an
        /// XElement. This class has no XmlRoot attribute, so the root is named after the runtime
        /// type.
        /// </summary>
        public XElement XSerialize()
        {
            XElement result = null;
            using (MemoryStream mem_stream = new MemoryStream())
            {
                // Checks the instance field first, then the shared dictionary, and builds a
                // serializer only if both miss. When TryGetValue succeeds, its out parameter fills
                // m_pSerializer directly.
                if ((m_pSerializer == null) && (!s_aSerializerDictionary.TryGetValue(GetType(), out m_pSerializer)))
                {
                    // FromTypes returns one serializer per type passed, so index 0 belongs to this
                    // runtime type. Storing it lets later calls on any instance of the same type
                    // reuse it instead of building another.
                    m_pSerializer = XmlSerializer.FromTypes(new Type[] { GetType() })[0];
                    s_aSerializerDictionary.Add(GetType(), m_pSerializer);
                }
                // The serializer writes the root element and calls WriteXml for its content, all
                // into the memory stream.
                m_pSerializer.Serialize(mem_stream, this);
                // Rewinds the stream so the reader starts at the beginning of what was just
                // written; left at the end, the reader would find nothing to load.
                mem_stream.Position = 0;
                using (XmlReader reader = XmlReader.Create(mem_stream))
                {
                    // Loads the root element and its children into an in-memory tree before the
                    // reader and stream are disposed.
                    result = XElement.Load(reader);
                }
            }
            return result;
        }
        /// <summary>
        /// Loads colors from an XElement shaped like ToXElement's output, where the element is the
        /// wrapper and its children are the color elements. The element is written to a stream and
        /// read back with an XmlReader because ReadXml works on a reader, not on the tree.
        /// </summary>
        public void FromXElement(XElement xml)
        {
            MemoryStream mem_stream = new MemoryStream();
            // No declaration and no indentation, so the stream holds only the element's markup.
            XmlWriterSettings writer_settings = new XmlWriterSettings() { OmitXmlDeclaration = true, Indent = false, Encoding = Encoding.UTF8 };

            // Disposing the writer flushes it, so the stream is complete before it is rewound and
            // read.
            using (XmlWriter writer = XmlWriter.Create(mem_stream, writer_settings))
            {
                xml.WriteTo(writer);
            }
            mem_stream.Position = 0;
            // Whitespace nodes are dropped, so ReadXml's loop meets only elements and end tags
            // between the color elements.
            var set = new XmlReaderSettings() { IgnoreWhitespace = true };
            using (XmlReader reader = XmlReader.Create(mem_stream, set))
            {
                // Positions the reader on the root element. ReadXml repeats this call, which does
                // nothing once the reader is already on content.
                reader.MoveToContent();
                ReadXml(reader);
            }
        }
        /// <summary>
        /// Returns a new XElement on each call, so changing the returned tree does not change this
        /// object.
        /// </summary>
        public XElement ToXElement()
        {
            return XSerialize();
        }
        /// <summary>
        /// Sets all twenty-one colors to null through their setters, so a notification is raised
        /// only for colors that were set; on an already empty set it raises none.
        /// </summary>
        public void Reset()
        {
            MenuNormalBackgroundColor = null;
            MenuMouseOverBackgroundColor = null;
            MenuPressedBackgroundColor = null;
            MenuFocusedBackgroundColor = null;
            MenuDisabledBackgroundColor = null;
            MenuNormalBorderColor = null;
            MenuMouseOverBorderColor = null;
            MenuPressedBorderColor = null;
            MenuFocusedBorderColor = null;
            MenuDisabledBorderColor = null;
            MenuForegroundNormalColor = null;
            MenuForegroundMouseOverColor = null;
            MenuForegroundPressedColor = null;
            MenuForegroundFocusedColor = null;
            MenuForegroundDisabledColor = null;
            GlyphNormalMenuColor = null;
            GlyphPressedMenuColor = null;
            GlyphMouseOverMenuColor = null;
            GlyphDisabledMenuColor = null;

            // After Reset, ToXElement writes every color, these two included, as a self-closing
            // element.
            MainWindowBackgroundColor1 = null;
            MainWindowBackgroundColor2 = null;
        }
    }
}
