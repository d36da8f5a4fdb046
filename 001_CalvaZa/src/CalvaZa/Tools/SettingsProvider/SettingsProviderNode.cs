using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using CalvaZa.XML;

namespace CalvaZa.Tools.SettingsProvider {
    /// <summary>
    /// Предоставляет базовую реализацию для
    /// сохнарения и восстановления настраиваемого
    /// узла в XML формате.
    /// < example >
    /// с помощью атрибута <c>GlobalSettingsAttribute</c> 
    /// возможно добавить указанному свойству или классу
    /// изменяемое значение. в противном слечае свойство и класс
    /// становиться локальным по умолчанию
    /// </example>      
    /// <example>
    /// public class LineBreakingNode : SettingsProviderNode {
    ///private Brush _LineBreaking_BorderBrush;
    ///
    ///[GlobalSettingsAttribute(true)]
    ///public Brush LineBreaking_BorderBrush {
    ///    get { return _LineBreaking_BorderBrush; }
    ///    set { _LineBreaking_BorderBrush = value; }
    ///}
    ///
    ///private double _LineBreaking_BorderThickness;
    ///
    ///[IgnoreSettings]
    ///public double LineBreaking_BorderThickness {
    ///    get { return _LineBreaking_BorderThickness; }
    ///    set { _LineBreaking_BorderThickness = value; }
    ///}
    ///}
    /// </example>
    public class SettingsProviderNode : IXmlSerializable, IXmlSerializableCore {

        readonly XmlSerializableCore<SettingsProviderNode> _xml_serializer;

        /// <summary>
        /// Filled on first use by PublicPropertys; holds the public instance properties of the
        /// runtime type, derived nodes included.
        /// </summary>
        PropertyInfo[] _prop_infos = null;

        /// <summary>
        /// Scope filters read by WriteXml; XSerialize sets both before every write.
        /// </summary>
        bool _is_global_write = true;
        bool _is_local_write = true;
        /// <summary>
        /// Held during XSerialize so two writes of the same node cannot change the scope flags
        /// mid-write.
        /// </summary>
        readonly object _lockObject = new object();

        public SettingsProviderNode() {
            _xml_serializer = new XmlSerializableCore<SettingsProviderNode>(this);
        }

        internal bool HaveGlobalsPropertys() {
            // A node without public properties takes its scope from a GlobalSettingsAttribute on
            // the class, inherited ones included; with no attribute it is neither global nor
            // local, and SaveSettings never writes it.
            if (!PublicPropertys.Any()) {
                GlobalSettingsAttribute att = GetType().GetCustomAttributes(
                    typeof(GlobalSettingsAttribute), true).FirstOrDefault()
                    as GlobalSettingsAttribute;
                if (att != null)
                    return att.IsGlobal;
                else
                    return false;
            }
            // With properties, one property marked global is enough.
            return this.PublicPropertys.Any(x => this.IsGloablProperty(x));
        }

        internal bool HaveLocalPropertys() {
            if (!this.PublicPropertys.Any()) {
                GlobalSettingsAttribute att = GetType().GetCustomAttributes(
                    typeof(GlobalSettingsAttribute), true).FirstOrDefault()
                    as GlobalSettingsAttribute;
                if (att != null)
                    return !att.IsGlobal;
                else
                    return false;
            }
            // Any property without a true GlobalSettingsAttribute makes the node local.
            return this.PublicPropertys.Any(x => this.IsLocalProperty(x));
        }

        internal bool IsGloablProperty(PropertyInfo prop) {
            // An attribute with IsGlobal false still counts as local.
            return prop.GetCustomAttributes(typeof(GlobalSettingsAttribute), true)
                .Any(a => ((GlobalSettingsAttribute)a).IsGlobal);
        }

        internal bool IsLocalProperty(PropertyInfo prop) {
            return !IsGloablProperty(prop);
        }

        protected bool IsGlobalWriter()
            => _is_global_write;

        PropertyInfo[] PublicPropertys {
            get {
                if (_prop_infos == null) {
                    Type type_node = GetType();
                    _prop_infos = type_node.GetProperties(BindingFlags.Public | BindingFlags.Instance);
                }

                return _prop_infos;
            }
        }

        /// <summary>
        /// Функция парсинга конкретного XML тега,используется в случае если
        /// не был задан конертор типа через TypeConverter
        /// по умолчанию выполняется сбор информации по публичным свойствам класса
        /// </summary>
        /// <param name="reader">Функция чтения</param>
        protected virtual void ParseXmlElement(XmlReader reader) {
            // Element names are compared with property names by case-sensitive ordinal Equals.
            PropertyInfo prop = PublicPropertys.FirstOrDefault(
                p => p.Name.Equals(reader.Name));

            if (prop == null) {
                reader.Read();
            }
            else {
                // An empty element, as WriteProperty writes for null, sets the property to null;
                // reflection turns null into the default for value types, such as 0 or false.
                if (reader.IsEmptyElement) {
                    reader.Read();
                    prop.SetValue(this, null, null);
                    return;
                }
                // Reads the text and moves past the end tag.
                string value = reader.ReadElementContentAsString();

                // Types not listed are skipped and conversion failures are swallowed, so the
                // property keeps its value.
                try {
                    if (prop.PropertyType == typeof(bool)
                    || prop.PropertyType == typeof(bool?)) {
                        // Convert.ToBoolean accepts the True and False text that bool.ToString
                        // writes.
                        prop.SetValue(this, Convert.ToBoolean(value), null);
                    }
                    else if (prop.PropertyType == typeof(int)
                        || prop.PropertyType == typeof(int?)
                        || prop.PropertyType == typeof(int)) {
                        prop.SetValue(this, Convert.ToInt32(value), null);
                    }
                    else if (prop.PropertyType == typeof(double)
                    || prop.PropertyType == typeof(double?)) {
                        // Commas become dots before invariant parsing, so "3,5" written under a
                        // comma-decimal culture reads back as 3.5.
                        prop.SetValue(this, ConvertToDouble(value), null);
                    }
                    else if (prop.PropertyType == typeof(float)
                    || prop.PropertyType == typeof(float?)) {
                        prop.SetValue(this, ConvertToFloat(value), null);
                    }
                    else if (prop.PropertyType == typeof(string)) {
                        prop.SetValue(this, value, null);
                    }
                }
                catch {

                }
            }
        }

        private double ConvertToDouble(string value) {
            if (!string.IsNullOrEmpty(value)) {
                value = value.Replace(',', '.');
            }
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        private float ConvertToFloat(string value) {
            if (!string.IsNullOrEmpty(value)) {
                value = value.Replace(',', '.');
            }
            return float.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Функция парсинга конкретного аттрибутов XML тега,используется в случае если
        /// не был задан конертор типа через TypeConverter
        /// по умолчанию выполняется сбор информации по публичным свойствам класса
        /// </summary>
        /// <param name="reader">Функция чтения</param>
        protected virtual void ParseAttributeXmlElement(XmlReader reader) {

        }

        /// <summary>
        /// Стандартная реализация
        /// </summary>
        public XmlSchema GetSchema() => null;

        /// <summary>
        /// Реализация обеспечивает поддержку ISerializable
        /// </summary>
        /// <param name="reader">чтение XML</param>
        public virtual void ReadXml(XmlReader reader) {
            // Attributes go to ParseAttributeXmlElement, which does nothing unless overridden;
            // child elements go to ParseXmlElement.
            _xml_serializer.ReadXml(reader, ParseAttributeXmlElement, ParseXmlElement);
        }

        /// <summary>
        /// Реализация обеспечивает поддержку ISerializable
        /// </summary>
        /// <param name="writer">Запись в XML</param>
        public virtual void WriteXml(XmlWriter writer) {

            // A property is written only in the pass for its own scope.
            foreach (PropertyInfo prop in PublicPropertys) {
                if (_is_global_write && IsGloablProperty(prop)) {
                    this.WriteProperty(writer, prop);
                }
                else if (this._is_local_write && IsLocalProperty(prop)) {
                    this.WriteProperty(writer, prop);
                }
            }
        }

        /// <summary>
        /// Функция записи. Используется в том случае, если не был
        /// использован конвертер
        /// </summary>
        /// <param name="writer">Запись в XML</param>
        /// <param name="prop">Объект публичного свойства </param>
        protected virtual void WriteProperty(XmlWriter writer, PropertyInfo prop) {
            writer.WriteStartElement(prop.Name);
            object value = prop.GetValue(this, null);
            // Null writes an empty element, which ParseXmlElement reads back as null; ToString
            // uses the current culture.
            if (value != null)
                writer.WriteValue(value.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Предоставляет имя XML тега для текущего класса, может быть переопределен.
        /// По умолчанию возвращает имя текущего класса
        /// </summary>
        /// <returns></returns>
        public virtual string GetTagName() => GetType().Name;

        /// <summary>
        /// Запись в XML
        /// </summary>
        /// <param name="writer">Запись в XML</param>
        public void XSerialize(XmlWriter writer) {
            lock (_lockObject) {
                // Both scopes on: every public property is written.
                this._is_global_write = true;
                this._is_local_write = true;
                this._xml_serializer.XSerialize(writer, GetTagName);
            }
        }

        /// <summary>
        /// Запись в XML
        /// </summary>
        /// <param name="writer">Запись в XML</param>
        /// <param name="isGlobal">указывает в какие места текущий объект будет записан <c>true</c>
        /// в случае глобальной записи, в противном случае <c>false</c> </param>
        public void XSerialize(XmlWriter writer, bool isGlobal) {
            lock (_lockObject) {
                // Exactly one scope is on, so a global pass never writes local properties and a
                // local pass never writes global ones.
                this._is_global_write = isGlobal;
                this._is_local_write = !isGlobal;
                this._xml_serializer.XSerialize(writer, GetTagName);
            }
        }

        /// <summary>
        /// Чтение из XML
        /// </summary>
        /// <param name="reader">Чтение из XML</param>
        /// <returns>возвращает экземпляр объекта типа SettingsProviderNode</returns>
        public static SettingsProviderNode XDeserialize(XmlReader reader) => XmlSerializableCore<SettingsProviderNode>.XDeserialize(reader);
    }
}
