/*
 * Builds an XML tree of setting groups and settings, either by parsing the "[Уставки]" section of
 * a dcf text file or by reshaping an E3 XML settings file, and can then fill setting values from a
 * text settings file. Two fields carry state between steps: _listOfStrings holds the lines of the
 * text file read last, and _xmlDocElement holds the tree. Public methods chain private steps in a
 * fixed order: read lines, create or load the tree, parse, read the settings text, add values,
 * save, then clear. Every step returns bool and results are combined with &=, which evaluates each
 * step even after a failure, so the overall result is false if any step failed. UpdateXElement,
 * SaveXmlFile and ConvertXElementToString work on a tree left by an earlier call on the same
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Xml.Linq;
using System.Text.RegularExpressions;

namespace DradaFen
{
    //----------------------------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------
    /// <summary>
    ///  Конвертер, позволяющий создать XML для RetSettings по dcf и преобрабразовать в XElement
    /// </summary>
    public class DcfToXElementConverter
    {

        /// <summary>
        /// конструктор класса
        /// </summary>
        /// <param name="selector">
        ///  задает способ поиска настроек, применяемый в RetSettings
        /// </param>
        public DcfToXElementConverter(string selector)
        {
            // The selector is lower-cased so the "id6" and "e3" substring tests below ignore case;
            // a null or empty selector keeps "", and neither mode is switched on.
            if (!string.IsNullOrEmpty(selector)) _selector = selector.ToLower();
            if (_selector.Contains(attrID6)) _versionID6 = true;
            if (_selector.Contains("e3")) _versionE3 = true;
        }


        /// <summary>
        /// Set only by _StringsToXmlDoc when the program version number is at least 400, and never
        /// set back to false, so it stays on for later conversions made with the same instance.
        /// </summary>
        private bool _version400 = false;                     //определяет версию dcf (4.00 и выше)

        const string attrID6 = "id6";
        string _selector = "";                                //определяет способ поиска настроек
        bool _versionE3 = false;                              //признак импорта из E3
        /// <summary>
        /// Has an effect only together with a version of 400 or above: the root's selector
        /// attributes are then switched to id6 matching.
        /// </summary>
        bool _versionID6 = false;                             //параметры содержат номера по id6

        const string settingsSection = "[Уставки]";           //секция в dcf-файле, содержащие параметры                               
        const string nameProtection = "Group";                //имя - элемента XML-документа, содержащего параметры собственно защит
        const string nameGroup = "Group";                     //имя - элемента XML-документа, предстовляющего группу параметров
        const string nameSetting = "Setting";                 //имя - элемента XML-документа, предстовляющего параметр
        const string nameSettings = "Settings";               //имя - основного элемента XML-документа
        const string attrType = "type";                       //имена - атрибутов элементов XML-документа
        const string attrName = "name";
        const string attrAddress = "address";
        const string attrValue = "value";
        const string attrUnit = "unit";
        const string attrMeasure = "measure";
        const string attrValueType = "valuetype";
        const string attrRange = "range";
        const string attrFactor = "factor";

        const string attrE3ID = "ID";
        const string idE3Protects = "Protects";
        const string idE3Chains = "Chains";
        const string attrE3Name = "Name";
        const string attrE3Unit = "Unit";
        const string attrE3Value = "Value";


        const string attrValueName = "Уставки";           //значения - атрибута name - основного элемента XML-документа
        const string attrTypeRoot = "root";               //значения - атрибутов type - элементов XML-документа
        const string attrSelectorType = "RetSettingsParserNodeSelectorType"; //имя - атрибута для хранения типа селектора в RetSettings 
        const string attrSelectorTypeID6 = "DescriptionStartWith(ru-RU)";
        const string attrSelectorTypeName = "Description(ru-RU)";            //название - атрибута для хранения типа селектора в RetSettings 
        const string attrSelectorAttributeName = "RetSettingsParserNodeSelectorAttributeName"; //имя - атрибута для хранения типа селектора в RetSettings 
        const string attrValueAttributeName = "RetSettingsParserValueAttributeName";           //имя - атрибута для хранения значения в RetSettings 
        const string attrTypeGroup = "group";                                                  //значение - атрибута type - элемента, представляющего группу параметров XML-документа
        const string attrTypeSetting = "setting";                                              //значение - атрибута type - элемента, представляющего настройку XML-документа
        const string attrValueTypeEnum = "enumeration";                                        //значение - атрибута valuetype - типа параметра
        const string attrValueTypeContinuous = "continuous";                                   //значение - атрибута valuetype - типа параметра
        const string attrFactorMultiplyInom = "*Iном";                                         //значение - атрибута factor - коэффициента
        const string attrFactorDivideInom = "/Iном";                                           //значение - атрибута factor - коэффициента
        const string secondary = "вторичная величина";                                         //значение - атрибута measure - вид величины
        const string primary = "первичная величина";                                           //значение - атрибута measure - вид величины

        /// <summary>
        /// Reports the E3 mode taken from the selector; nothing else in this class reads that flag.
        /// </summary>
        public bool XmlSettings
        {
            get { return _versionE3; }
        }

        string _dcfFileName = string.Empty;                   //полное имя dcf-файла
        public string DcfFileName
        {
            get { return _dcfFileName; }
            set { _dcfFileName = value; }
        }
        string _xmlFileName = string.Empty;                   //полное имя Xml-файла
        public string XmlFileName
        {
            get { return _xmlFileName; }
            set { _xmlFileName = value; }
        }
        string _settingsFileName = string.Empty;              //полное имя файла-генератора уставок (txt)
        public string SettingsFileName
        {
            get { return _settingsFileName; }
            set { _settingsFileName = value; }
        }


        /// <summary>
        /// Replaced on every successful read and set to null by _ClearStringsList; the parse and
        /// add steps return false when it is null.
        /// </summary>
        List<string> _listOfStrings = null;                   //список строк dcf файла
        /// <summary>
        /// Created by _OpenXmlDocument or _ConvertXmlSettingsToXElement; it survives between calls
        /// until a method ending in _ClearXmlDoc drops it.
        /// </summary>
        XElement _xmlDocElement = null;                       //документ Xml



        /// <summary>
        /// конвертирует файл уставок формы Е3 в Xml
        /// </summary>
        public bool ConvertXmlSettingsToXElement()
        {
            bool rc = true;
            // E3 mode reads only SettingsFileName; DcfFileName is not used on this path.
            rc &= _ConvertXmlSettingsToXElement();
            return rc;
        }

        /// <summary>
        /// записывает в xml-документ данные из dcf-файла
        /// </summary>
        public bool ConvertToXElement()
        {
            bool rc = true;
            // If the dcf file is missing, the list keeps its previous value, which is null after
            // any earlier clear, so _StringsToXmlDoc then returns false as well.
            rc &= _TxtFileToStrings(_dcfFileName);
            rc &= _OpenXmlDocument();
            rc &= _StringsToXmlDoc();
            // The tree is kept in _xmlDocElement for ConvertXElementToString, SaveXmlFile or
            // UpdateXElement.
            _ClearStringsList();
            return rc;
        }

        /// <summary>
        /// записывает в xml-документ данные из dcf-файла и сохраняет его в файл
        /// </summary>
        public bool ConvertToXmlFile()
        {
            bool rc = true;
            rc &= _TxtFileToStrings(_dcfFileName);
            rc &= _OpenXmlDocument();
            rc &= _StringsToXmlDoc();
            // Saving runs even when parsing returned false. Both fields are then cleared, so the
            // tree is available only in the file.
            rc &= _SaveXmlFile(_xmlFileName);
            _ClearStringsList();
            _ClearXmlDoc();
            return rc;
        }


        /// <summary>
        /// добавляет в xml-документ параметры из уставок
        /// </summary>
        public bool UpdateXmlFile()
        {
            bool rc = true;
            rc &= _TxtFileToStrings(_settingsFileName);
            // Loads the existing XML file instead of creating a new root; if that file is missing,
            // the tree becomes null, and the add and save steps both return false.
            rc &= _OpenXmlDocument(_xmlFileName);
            rc &= _AddSettingsToXmlDoc();
            rc &= _SaveXmlFile(_xmlFileName);
            _ClearStringsList();
            _ClearXmlDoc();
            return rc;
        }


        /// <summary>
        /// добавляет в xml-документ параметры из уставок
        /// </summary>
        public bool UpdateXElement()
        {
            bool rc = true;
            rc &= _TxtFileToStrings(_settingsFileName);
            // Needs a tree left by ConvertToXElement or ConvertAndUpdateXElement; without one it
            // returns false.
            rc &= _AddSettingsToXmlDoc();
            _ClearStringsList();
            return rc;
        }


        /// <summary>
        /// конвертация из dcf в xml-файл
        /// </summary>
        public bool ConvertAndUpdateXmlFile()
        {
            bool rc = true;
            rc &= _TxtFileToStrings(_dcfFileName);
            rc &= _OpenXmlDocument();
            rc &= _StringsToXmlDoc();
            _ClearStringsList();
            // The list was cleared just before this read, so a missing settings file leaves it
            // null and the add step fails instead of matching against the dcf lines.
            rc &= _TxtFileToStrings(_settingsFileName);
            rc &= _AddSettingsToXmlDoc();
            rc &= _SaveXmlFile(_xmlFileName);
            _ClearStringsList();
            _ClearXmlDoc();
            return rc;
        }


        /// <summary>
        /// конвертация из dcf в xml-документ
        /// </summary>
        public bool ConvertAndUpdateXElement()
        {
            bool rc = true;
            rc &= _TxtFileToStrings(_dcfFileName);
            rc &= _OpenXmlDocument();
            rc &= _StringsToXmlDoc();
            _ClearStringsList();
            rc &= _TxtFileToStrings(_settingsFileName);
            rc &= _AddSettingsToXmlDoc();
            _ClearStringsList();
            return rc;
        }

        /// <summary>
        /// сохранение xml в файле
        /// </summary>
        public bool SaveXmlFile()
        {
            return _SaveXmlFile(_xmlFileName);
        }


        /// <summary>
        /// текст xml-документа
        /// </summary>
        public string ConvertXElementToString()
        {
            if (_xmlDocElement == null) return string.Empty;
            return _xmlDocElement.ToString();
        }


        /// <summary>
        /// считывает в список строк весь текст файла
        /// </summary>
        bool _TxtFileToStrings(string fileName)
        {
            // A missing file returns false without touching _listOfStrings.
            if (!File.Exists(fileName)) return false;
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                // Text is decoded with Encoding.Default, the system default code page on .NET
                // Framework.
                using (StreamReader reader = new StreamReader(fs, Encoding.Default))
                {
                    _listOfStrings = new List<string>();
                    string line = "";
                    while ((line = reader.ReadLine()) != null)
                    {
                        _listOfStrings.Add(line);
                    }
                }
            }
            // An empty file gives an empty list and returns false.
            if (_listOfStrings == null || _listOfStrings.Count <= 0) return false;
            return true;
        }


        /// <summary>
        /// Splits on commas that are outside double quotes: the lookahead accepts a comma only if
        /// an even number of quote characters follows it. For example, 1,"a,b",2 gives 1, "a,b" and
        /// 2, with the quotes kept.
        /// </summary>
        string[] _ParseStringToList(string input)
        {
            string entries = ",";
            string format = string.Format("{0}(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))", entries);
            return Regex.Split(input, format);
        }

        /// <summary>
        /// Removes every '@', ',' or '$' that is directly followed by a parenthesised part, up to
        /// the first closing parenthesis; for example, "Вкл@(1)" becomes "Вкл".
        /// </summary>
        string _ReplaceAuxStuff(string input)
        {
            string pattern = @"[@,$]\(.*?\)";
            string str = "";
            return Regex.Replace(input, pattern, str);
        }


        /// <summary>
        /// With no file name, a fresh root is created whose selector attributes match by
        /// description and name. With a file name, that file is loaded; a missing file sets the
        /// tree to null, and malformed XML throws from XElement.Load.
        /// </summary>
        bool _OpenXmlDocument(string fileName = "")
        {
            if (fileName != "")
            {
                if (!File.Exists(fileName))
                {
                    _xmlDocElement = null;
                    return false;
                }
                _xmlDocElement = XElement.Load(fileName);
            }
            else
                _xmlDocElement = new XElement(nameSettings,
                                new XAttribute(attrType, attrTypeRoot),
                                new XAttribute(attrName, attrValueName),
                                new XAttribute(attrSelectorType, attrSelectorTypeName),
                                new XAttribute(attrSelectorAttributeName, attrName),
                                new XAttribute(attrValueAttributeName, attrValue));
            return _xmlDocElement != null;
        }


        /// <summary>
        /// Reads the E3 XML from SettingsFileName. Direct children with ID "Protects" give two
        /// levels of Group, each holding Setting elements. Children with ID "Chains" give one level
        /// of Group, placed under a single "Chains" group. Any exception is caught and returns
        /// false; this includes a missing file, a Group with neither Name nor ID, and a Setting
        /// without ID. If the failure comes after the root is created, the tree is left partly
        /// filled.
        /// </summary>
        bool _ConvertXmlSettingsToXElement()
        {
            bool rc = true;
            XElement fileRootElement;
            try
            {
                fileRootElement = XElement.Load(_settingsFileName);  //в этом файле хранятся дополнительные уставки для E3 {}

                _xmlDocElement = new XElement(nameSettings,
                                 new XAttribute(attrType, attrTypeRoot),
                                 new XAttribute(attrName, attrValueName),
                                 new XAttribute(attrSelectorType, attrSelectorTypeName),
                                 new XAttribute(attrSelectorAttributeName, attrName),
                                 new XAttribute(attrValueAttributeName, attrValue));

                // Only direct children of the file root are checked for the ID attribute.
                IEnumerable<XElement> protectNodes = fileRootElement.Elements().Where(node => node.Attribute(attrE3ID) != null && node.Attribute(attrE3ID).Value == idE3Protects);

                foreach (XElement pNode in protectNodes)
                {
                    var children = pNode.Elements();
                    foreach (XElement lev1_node in children)
                    {
                        // Child elements with other names are skipped, and nothing below the third
                        // level is read.
                        if (lev1_node.Name != nameGroup) continue;
                        XElement groupElement_lev1 = new XElement(nameGroup,
                                       new XAttribute(attrType, attrTypeGroup),
                                       new XAttribute(attrName, lev1_node.Attribute(attrE3Name) != null ? lev1_node.Attribute(attrE3Name).Value : lev1_node.Attribute(attrE3ID).Value));

                        _xmlDocElement.Add(groupElement_lev1);
                        var children2 = lev1_node.Elements();
                        foreach (XElement lev2_node in children2)
                        {
                            if (lev2_node.Name != nameGroup) continue;
                            XElement groupElement_lev2 = new XElement(nameGroup,
                                           new XAttribute(attrType, attrTypeGroup),
                                           new XAttribute(attrName, lev2_node.Attribute(attrE3Name) != null ? lev2_node.Attribute(attrE3Name).Value : lev2_node.Attribute(attrE3ID).Value));

                            groupElement_lev1.Add(groupElement_lev2);

                            var children3 = lev2_node.Elements();
                            foreach (XElement lev3_node in children3)
                            {
                                if (lev3_node.Name != nameSetting) continue;
                                XElement groupElement_lev3 = new XElement(nameSetting,
                                               new XAttribute(attrType, attrTypeSetting),
                                               new XAttribute(attrName, lev3_node.Attribute(attrE3ID).Value),     //optional, ключевое слово name - нельзя
                                               new XAttribute(attrUnit, lev3_node.Attribute(attrE3Unit) != null ? lev3_node.Attribute(attrE3Unit).Value : ""),
                                               new XAttribute(attrValue, lev3_node.Attribute(attrE3Value) != null ? lev3_node.Attribute(attrE3Value).Value : ""));

                                groupElement_lev2.Add(groupElement_lev3);
                            }
                        }
                    }
                }
                // тут нижний иф для добавления графы ТУ в отдельную группу
                IEnumerable<XElement> chainNodes = fileRootElement.Elements().Where(node => node.Attribute(attrE3ID) != null && node.Attribute(attrE3ID).Value == idE3Chains);

                // The "Chains" group is added on every successful run, even when the file has no
                // Chains nodes.
                XElement groupRootElement_lev1 = new XElement(nameGroup,
                               new XAttribute(attrType, attrTypeGroup),
                               new XAttribute(attrName, idE3Chains));
                _xmlDocElement.Add(groupRootElement_lev1);
                foreach (XElement cNode in chainNodes)
                {
                    var children = cNode.Elements();
                    foreach (XElement lev1_node in children)
                    {
                        if (lev1_node.Name != nameGroup) continue;
                        XElement groupElement_lev1 = new XElement(nameGroup,
                                       new XAttribute(attrType, attrTypeGroup),
                                       new XAttribute(attrName, lev1_node.Attribute(attrE3Name) != null ? lev1_node.Attribute(attrE3Name).Value : lev1_node.Attribute(attrE3ID).Value));  //optional, ключевое слово name - нельзя

                        groupRootElement_lev1.Add(groupElement_lev1);

                        var children2 = lev1_node.Elements();
                        foreach (XElement lev2_node in children2)
                        {
                            if (lev2_node.Name != nameSetting) continue;
                            XElement groupElement_lev2 = new XElement(nameSetting,
                                           new XAttribute(attrType, attrTypeSetting),
                                           new XAttribute(attrName, lev2_node.Attribute(attrE3ID).Value),     //optional, ключевое слово name - нельзя
                                           new XAttribute(attrUnit, lev2_node.Attribute(attrE3Unit) != null ? lev2_node.Attribute(attrE3Unit).Value : ""),
                                           new XAttribute(attrValue, lev2_node.Attribute(attrE3Value) != null ? lev2_node.Attribute(attrE3Value).Value : ""));

                            groupElement_lev1.Add(groupElement_lev2);


                        }
                    }
                }
            }
            catch
            {
                rc = false;
            }
            return rc;
        }

        /// <summary>
        /// Walks the dcf lines as a state machine. "[Уставки]" opens the data section, and "{"
        /// opens a group nested under the current element. "}" returns to the parent element, and a
        /// "&gt;" line names the newest group. Any other line with at least two fields becomes a
        /// setting in the current group. Returns true only if at least one setting was added.
        /// </summary>
        bool _StringsToXmlDoc()
        {
            if (_listOfStrings == null || _xmlDocElement == null) return false;
            bool settingFound = false;
            bool dataFound = false;
            bool groupFound = false;
            bool lastLine = false;
            int blockCount = 0;
            int workLevel = 0;
            string[] row = null;
            string input = string.Empty;

            XElement rootElement = null;
            XElement parentElement = null;
            XElement workLineElement = null;

            foreach (string line in _listOfStrings)
            {
                input = line.Trim();
                #region _селектор
                // The version line is checked before the comment skip, wherever it appears. The
                // second comma field must parse as a whole integer: for example, "401" switches
                // version mode on, and a non-integer leaves ver at 0.
                if (input.StartsWith("Версия программы"))
                {
                    string[] s = _ParseStringToList(input);
                    string vStr = s[1].Trim();
                    int ver = 0;
                    Int32.TryParse(vStr, out ver);
                    if (ver >= 400)
                    {
                        _version400 = true;
                        if (_versionID6)
                        {
                            // Overwrites the selector attributes that _OpenXmlDocument put on the
                            // root. This requires that the root have them; a root created by
                            // _OpenXmlDocument() always does.
                            _xmlDocElement.Attribute(attrSelectorType).Value = attrSelectorTypeID6;
                            _xmlDocElement.Attribute(attrSelectorAttributeName).Value = attrID6;
                        }
                    }
                }
                #endregion
                if (input.StartsWith(";")) continue;
                #region заводские установки
                // A leading '@' is dropped so that such lines are parsed like ordinary lines.
                if (input.StartsWith("@"))
                    input = input.Remove(0, 1);
                if (input == string.Empty) continue;


                // Each "[Уставки]" header adds a fixed "Заводские настройки" group holding a
                // nominal-current setting: value "1", range "1,5", enumeration. It also makes the
                // root the current element.
                if (input.StartsWith(settingsSection))
                {
                    dataFound = true;

                    rootElement = _xmlDocElement;
                    XElement groupElement = new XElement(nameGroup,
                                    new XAttribute(attrType, attrTypeGroup),
                                    new XAttribute(attrName, "Заводские настройки"));
                    _xmlDocElement.Add(groupElement);

                    XElement settingElement = new XElement(nameSetting,
                                    new XAttribute(attrType, attrTypeSetting),
                                    new XAttribute(attrName, "Номинальный ток, 1/5"),     //optional, ключевое слово name - нельзя
                                    new XAttribute(attrAddress, ""),
                                    new XAttribute(attrValue, "1"),
                                    new XAttribute(attrUnit, "А"),
                                    new XAttribute(attrMeasure, ""),
                                    new XAttribute(attrValueType, attrValueTypeEnum),
                                    new XAttribute(attrRange, "1,5"),     //minimal information for range
                                    new XAttribute(attrFactor, ""));

                    groupElement.Add(settingElement);
                    continue;
                }
                #endregion

                // The first section header after the data starts ends the whole loop, so later
                // sections are ignored.
                if (dataFound && input.StartsWith("["))
                {
                    dataFound = false;   //наткнулись на следующий раздел - закончили поиск блоков уставок!
                    break;
                }

                // The new group gets an empty name and id6 until its ">" line. The group is
                // appended under the current element and then becomes the current element; both
                // branches build the same element.
                if (dataFound && input.StartsWith("{"))
                {
                    blockCount++;
                    groupFound = true;
                    parentElement = rootElement; //запоминаем род. узел

                    if (blockCount == 1)     //новая группа параметров
                        rootElement = new XElement(nameGroup,
                                                   new XAttribute(attrType, attrTypeGroup),
                                                   new XAttribute(attrName, ""),     //сюда запишем имя
                                                   new XAttribute(attrID6, ""));     //и протокольный адрес
                    else
                        rootElement = new XElement(nameGroup,
                                                   new XAttribute(attrType, attrTypeGroup),
                                                   new XAttribute(attrName, ""),     //сюда запишем имя
                                                   new XAttribute(attrID6, ""));     //и протокольный адрес
                    parentElement.Add(rootElement);
                    continue;
                }

                // Usually this steps back to the parent. After a "Параметры линии" group was moved
                // under "ДЗ", its closing brace brings blockCount down to the recorded workLevel.
                // The original parent, workLineElement, is then restored, because Parent now
                // points into ДЗ. Example: the group opened at depth 2 gives workLevel 1, and its
                // "}" turns 2 into 1.
                if (dataFound && input.StartsWith("}"))
                {
                    blockCount--;
                    if (lastLine && workLevel == blockCount)
                    {
                        lastLine = false;
                        rootElement = workLineElement;
                    }
                    else
                        rootElement = rootElement.Parent;       //откат назад на один узел
                    continue;
                }

                // groupFound makes only the first ">" line after a "{" name the group. The name
                // comes from the first field without the '>', with quotes removed; if that is
                // empty, the second field is used. id6 is given the same text.
                if (dataFound && groupFound && input.StartsWith(">"))  //заимствуем навание из справки или определяем как остальное 
                {
                    row = _ParseStringToList(input);
                    if (row.Length != 0) rootElement.Attribute(attrName).Value = row[0].Remove(0, 1).Trim().Replace("\"", "");
                    if (rootElement.Attribute(attrName).Value == "" && row.Length > 1) rootElement.Attribute(attrName).Value = row[1].Trim().Replace("\"", "");
                    rootElement.Attribute(attrID6).Value = rootElement.Attribute(attrName).Value;

                    // This group is moved under the first element named "ДЗ" in document order, if
                    // any. Otherwise a new top-level "ДЗ" group is created to hold it.
                    if (rootElement.Attribute(attrName).Value == "Параметры линии")
                    {
                        lastLine = true;
                        workLineElement = rootElement.Parent;
                        //еще надо создать группу ДЗ и сюда параметры из Параметров линии
                        workLevel = blockCount - 1;
                        // Every descendant is searched, settings included; a match is any element
                        // whose name attribute is "ДЗ".
                        var findDZ = _xmlDocElement.Descendants().Where(node => node.Attribute(attrName) != null && node.Attribute(attrName).Value == "ДЗ");
                        if (findDZ.Count() > 0)
                        {
                            rootElement.Remove();
                            findDZ.ElementAt(0).Add(rootElement);
                        }
                        else
                        {
                            XElement groupElement = new XElement(nameGroup,
                                        new XAttribute(attrType, attrTypeGroup),
                                        new XAttribute(attrName, "ДЗ"),
                                        new XAttribute(attrID6, "ДЗ"));
                            _xmlDocElement.Add(groupElement);
                            rootElement.Remove();
                            groupElement.Add(rootElement);
                        }
                    }
                    groupFound = false;
                    continue;
                }

                // The fields used are: 0 address, 1 name (or 2 when 1 is empty), 4 type code, 5
                // and 6 bounds, 7 factor code, 13 enumeration list, 14 unit, and the last field as
                // id6. Each row that reaches the setting build must have at least 15 fields, since
                // row[14] is read without a check.
                if (dataFound)                               //если в разделе данных, то это параметр
                {
                    row = _ParseStringToList(input);

                    // Rows with fewer than two fields are skipped.
                    if (row.Length < 2) continue;            //пропускаем панели вывода

                    XElement settingElement = new XElement(nameSetting,
                                new XAttribute(attrType, attrTypeSetting),
                                new XAttribute(attrName, ""),         //optional, ключевое слово name - нельзя
                                new XAttribute(attrAddress, ""),      //сюда заносим адрес
                                new XAttribute(attrValue, ""),
                                new XAttribute(attrUnit, ""),
                                new XAttribute(attrMeasure, ""),
                                new XAttribute(attrValueType, ""),
                                new XAttribute(attrRange, ""),
                                new XAttribute(attrFactor, ""));

                    if (_version400)                                               //дополнительная информация для версий с 4.0
                    {
                        // The last field is trimmed and put in brackets; for example, " 12 "
                        // becomes "[12]".
                        settingElement.SetAttributeValue(attrID6, "[" + (row[row.Length - 1]).Trim() + "]");
                    }

                    settingElement.Attribute(attrName).Value = row[1].Trim().Replace("\"", "").Trim();
                    if (settingElement.Attribute(attrName).Value == "" && row.Length > 2)
                        settingElement.Attribute(attrName).Value = row[2].Trim().Replace("\"", "").Trim();
                    settingElement.Attribute(attrAddress).Value = row[0].Trim().Replace("\"", "").Trim();
                    settingElement.Attribute(attrUnit).Value = row[14].Trim().Replace("\"", "").Trim();

                    // The type code in field 4 chooses how the range is filled. Enumerations take
                    // the field-13 list with the parenthesised parts removed; 0x22 joins fields 5
                    // and 6 with a comma. Continuous types join fields 5 and 6 with "..", so 0 and
                    // 100 give "0..100". Codes not listed leave valuetype and range empty.
                    if (row[4].Trim() == "0x6" ||                 //заполняем Range и Factor - по таблице
                        row[4].Trim() == "0x30" ||
                        row[4].Trim() == "0x40" ||
                        row[4].Trim() == "0x61" ||
                        row[4].Trim() == "0x63")
                    {
                        settingElement.Attribute(attrValueType).Value = attrValueTypeEnum;
                        settingElement.Attribute(attrRange).Value = _ReplaceAuxStuff(row[13].Trim().Replace("\"", "").Trim());
                    }
                    else if (row[4].Trim() == "0x22")
                    {
                        settingElement.Attribute(attrValueType).Value = attrValueTypeEnum;
                        settingElement.Attribute(attrRange).Value = row[5].Trim() + "," + row[6].Trim();
                    }
                    else if (row[4].Trim() == "0x1" || row[4].Trim() == "0x1e" || row[4].Trim() == "0x1f")
                    {
                        settingElement.Attribute(attrValueType).Value = attrValueTypeContinuous;
                        settingElement.Attribute(attrRange).Value = row[5].Trim() + ".." + row[6].Trim();
                    }
                    else if (row[4].Trim() == "0x7" || row[4].Trim() == "0xc")
                    {
                        settingElement.Attribute(attrValueType).Value = attrValueTypeContinuous;
                        settingElement.Attribute(attrRange).Value = row[5].Trim() + ".." + row[6].Trim();
                        // The "/Iном" factor is set only when field 7 equals one of these two
                        // codes.
                        if (row[7].Trim() == "0x847" || row[7].Trim() == "0x2047")
                            settingElement.Attribute(attrFactor).Value = attrFactorDivideInom;
                    }
                    else if (row[4].Trim() == "0x74")
                    {
                        settingElement.Attribute(attrValueType).Value = attrValueTypeContinuous;
                        settingElement.Attribute(attrRange).Value = row[5].Trim() + ".." + row[6].Trim();
                    }
                    else if (row[4].Trim() == "0x8")
                    {
                        settingElement.Attribute(attrValueType).Value = attrValueTypeContinuous;
                        settingElement.Attribute(attrRange).Value = row[5].Trim() + ".." + row[6].Trim();
                    }
                    else if (row[4].Trim() == "0x9" || row[4].Trim() == "0x11" || row[4].Trim() == "0x12")
                    {
                        settingElement.Attribute(attrValueType).Value = attrValueTypeContinuous;
                        settingElement.Attribute(attrRange).Value = row[5].Trim() + ".." + row[6].Trim();
                        // "*Iном" is set for any field-7 value other than 0x7.
                        if (row[7].Trim() != "0x7")
                            settingElement.Attribute(attrFactor).Value = attrFactorMultiplyInom;
                    }
                    else if (row[4].Trim() == "0xd" || row[4].Trim() == "0xe")
                    {
                        settingElement.Attribute(attrValueType).Value = attrValueTypeContinuous;
                        settingElement.Attribute(attrRange).Value = row[5].Trim() + ".." + row[6].Trim();
                    }

                    // The setting goes into the current element; before any "{" this is the root.
                    rootElement.Add(settingElement);
                    settingFound = true;
                }
            }
            // Input with groups but no setting rows returns false.
            bool rc = settingFound;
            return rc;
        }


        /// <summary>
        /// For each setting in the tree, finds the first matching line of the settings text and
        /// copies its value, and its measure if present. An id6 match may be anywhere in the line.
        /// A name match must start the line, as "name, unit" or "name:", optionally with a space
        /// before the separator. Returns true if any setting matched a line.
        /// </summary>
        bool _AddSettingsToXmlDoc()
        {
            if (_listOfStrings == null || _xmlDocElement == null) return false;
            // Makes the primary-values warning appear at most once per call.
            bool doubleUp = true;
            bool data_found = false;
            string lineFromFile = string.Empty;
            string lineToSearch = string.Empty;
            string idToSearch = string.Empty;
            string unitToSearch = string.Empty;
            char[] MyChars = { '\t', ' ' };
            char[] Separator = { ',', ':' };
            string s = " - ";
            string[] d = { s };

            var settingsList = _xmlDocElement.Descendants().Where(node => node.Attribute(attrType) != null && node.Attribute(attrType).Value == attrTypeSetting);
            // id6 matching is also switched on when any setting already carries id6, for example
            // in a tree loaded from a file, where the parse flag may be off.
            bool version400 = _version400 || settingsList.Any(n => n.Attribute(attrID6) != null);

            foreach (XElement node in settingsList)
            {
                if (version400)
                {
                    if (node.Attribute(attrID6) != null)
                    {
                        // The id6 value and name joined by a space, for example "[12] Ток"; this
                        // whole text is later removed from the matched line.
                        lineToSearch = node.Attribute(attrID6).Value + " " + node.Attribute(attrName).Value;
                        idToSearch = node.Attribute(attrID6).Value;
                    }
                    else
                        lineToSearch = node.Attribute(attrName).Value;
                }
                else
                    lineToSearch = node.Attribute(attrName).Value;
                // Settings with an empty name are skipped.
                if (lineToSearch == null || lineToSearch == "") continue;
                unitToSearch = node.Attribute(attrUnit).Value;

                foreach (string str in _listOfStrings)
                {
                    bool found = false;
                    lineFromFile = str.Trim(MyChars);
                    if (version400 && idToSearch != "")
                    {
                        found = lineFromFile.Contains(idToSearch);   //сначала проба с id
                    }
                    if (!found)
                    {
                        // For example, name "Ток" and unit "А" require the line to start with
                        // "Ток, А".
                        if (unitToSearch != "")
                            found = lineFromFile.IndexOf(lineToSearch + ", " + unitToSearch) == 0;
                        else
                            found = lineFromFile.IndexOf(lineToSearch + ":") == 0;
                    }
                    if (!found)
                    {
                        if (unitToSearch != "")
                            found = lineFromFile.IndexOf(lineToSearch + " , " + unitToSearch) == 0;
                        else
                            found = lineFromFile.IndexOf(lineToSearch + " :") == 0;
                    }
                    if (found)
                    {
                        data_found = true;
                        // Traced example: "[12] Ток, А: 1.5" loses "[12] Ток" and becomes ", А:
                        // 1.5". Splitting on ',' and ':' without empty parts gives " А" and "
                        // 1.5", so the value is "1.5".
                        lineFromFile = lineFromFile.Replace(lineToSearch, "").Trim(MyChars);

                        string[] settingRow = lineFromFile.Split(Separator, StringSplitOptions.RemoveEmptyEntries);
                        // A single field is read as "number - text". For example, "1 - Вкл" stores
                        // "Вкл", and "2 - a - b" stores "a - b", rejoined with " - ". Text not
                        // starting with an integer, such as a time, is stored whole.
                        if (settingRow.Length == 1)
                        {
                            lineFromFile = settingRow[0].Trim(MyChars);
                            string[] freqRow = lineFromFile.Split(d, StringSplitOptions.RemoveEmptyEntries);
                            if (freqRow.Length > 1)
                            {
                                int n;
                                if (Int32.TryParse(freqRow[0], out n))
                                {
                                    if (freqRow.Length > 2)
                                    {
                                        string str1 = freqRow[1];
                                        for (int i = 2; i <= freqRow.Length - 1; i++)
                                        {
                                            str1 = str1 + s + freqRow[i];
                                        }
                                        node.Attribute(attrValue).Value = str1;
                                    }
                                    else
                                        node.Attribute(attrValue).Value = freqRow[1];
                                }
                                else
                                {
                                    //может быть, это время
                                    node.Attribute(attrValue).Value = lineFromFile;
                                }
                            }
                            else
                            {
                                //может быть, это время
                                node.Attribute(attrValue).Value = lineFromFile;
                            }
                        }

                        else if (settingRow.Length == 2)
                        {
                            // With two fields, the second is the value and the first may carry a
                            // measure marker. Lines with three or more fields count as matched,
                            // but nothing is assigned.
                            node.Attribute(attrValue).Value = settingRow[1].Trim(MyChars);

                            lineFromFile = settingRow[0].Trim(MyChars);

                            // A line in primary values shows a one-time OK message box and sets
                            // measure to primary.
                            if (lineFromFile.Contains(primary))
                            {
                                if (doubleUp)
                                {
                                    string message = "Внимание! Файл содержит первичные величины уставок. Для корректной работы необходимо загрузить файл со вторичными величинами уставок.";
                                    string caption = "Первичные величины";
                                    MessageBoxButtons buttons = MessageBoxButtons.OK;
                                    MessageBox.Show(message, caption, buttons);
                                    doubleUp = false;
                                }

                                lineFromFile = lineFromFile.Replace("(первичная величина)", "").Trim(MyChars);
                                node.Attribute(attrMeasure).Value = primary;
                            }
                            if (lineFromFile.Contains(secondary))
                            {
                                lineFromFile = lineFromFile.Replace("(вторичная величина)", "").Trim(MyChars);
                                node.Attribute(attrMeasure).Value = secondary;
                            }
                        }
                        // Only the first matching line is used for each setting.
                        break;
                    }
                }
            }
            // True if any setting matched a line, even one that received no value.
            return data_found;
        }



        /// <summary>
        /// сохранение в файле xml
        /// </summary>
        bool _SaveXmlFile(string fileName)
        {
            // Returns false for a null or empty file name or when there is no tree; exceptions
            // from Save are not caught.
            if (fileName == null || fileName == string.Empty || _xmlDocElement == null) return false;
            _xmlDocElement.Save(fileName);
            return true;
        }
        void _ClearStringsList()
        {
            _listOfStrings = null;
        }
        void _ClearXmlDoc()
        {
            _xmlDocElement = null;
        }


    }
}
