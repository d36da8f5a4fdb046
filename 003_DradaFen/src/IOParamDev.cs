/*
 * Reads a settings file into a WPF tree of sections and a flat list of per-section parameter
 * collections. ReadFileDcf scans for the settings header, then walks brace-delimited sections.
 * Each '{' line is followed by a name line that becomes a TreeViewItem and an arrObList entry,
 * whose m_name is the underscore-joined path of section names. Each parameter line is added to the
 * collection of the most recently opened section. GetArrSt splits lines on commas outside double
 * quotes, GetStName picks the display name from those fields, and newItem builds tree nodes from
 * that name. A trailing [DS] block, if present, is appended to the first list entry after a "-"
 * separator row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace DradaFen
{
    class IOParamDev
    {
        /// <summary>
        /// Builds an expanded tree node whose header is the name GetStName extracts from the raw
        /// line; a line with no comma outside quotes gives an empty header.
        /// </summary>
        public TreeViewItem newItem(string st)
        {
            TreeViewItem tItem = new TreeViewItem();
            tItem.Header = GetStName(st);
            tItem.IsExpanded = true;
            return tItem;
        }

        /// <summary>
        /// Splits on commas followed by an even number of double quotes up to the end of the line,
        /// so commas inside quoted text are kept. Example: a,"b,c",d gives a, "b,c" and d, with the
        /// quotes left in the fields.
        /// </summary>
        public string[] GetArrSt(string st)
        {
            string InputPattern = String.Format("{0}(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))", ",");
            return Regex.Split(st, InputPattern);
        }

        /// <summary>
        /// Returns an empty string when the line has no comma outside quotes.
        /// </summary>
        public string GetStName(string st)
        {
            string[] curarst = GetArrSt(st);
            string sttr = "";
            int icurarst = curarst.Count();
            if (icurarst > 1)
            {
                // The first field is used as the name when, after trimming spaces and '@', a
                // double quote stands at position 0 or 1; otherwise the second field is used.
                // Example: @"Uset",5 keeps "Uset", while 12,"Uset" takes the second field.
                sttr = curarst[0];
                // Новый парсинг
                sttr = sttr.Trim().Trim(new Char[] { '@' });
                icurarst = sttr.IndexOf("\"");
                if (icurarst > 1 || icurarst == -1)
                {
                    sttr = curarst[1];
                    sttr = sttr.Trim();
                }
                // Quotes and '>' become spaces that are then trimmed from the ends, so "Uset" ends
                // as Uset.
                sttr = sttr.Replace('>', ' ');
                sttr = sttr.Replace('"', ' ');
                sttr = sttr.Trim();
            }
            return sttr;
        }

        /// <summary>
        /// Returns null when the file cannot be opened or has no line starting with the settings
        /// header; otherwise returns the root node. New sections and their collections are appended
        /// to arrList, which must not be null.
        /// </summary>
        public TreeViewItem ReadFileDcf(string stFile, ref List<arrObList> arrList)
        {
            StreamReader strRead = null;
            FileStream fsSource = null;
            try
            {
                fsSource = new FileStream(stFile, FileMode.Open, FileAccess.Read);
                // The file is decoded with Encoding.Default, the platform's default encoding, not
                // with a fixed one.
                strRead = new StreamReader(fsSource, Encoding.Default);
            }
            catch { };
            if (strRead == null) return null;
            else
            {
                string stRez = "";
                string line = "";
                int numStart = 0;
                bool nvers = false;
                TreeViewItem SetUstProtIEC = new TreeViewItem();
                SetUstProtIEC.Header = "Уставки";
                SetUstProtIEC.IsExpanded = true;
                TreeViewItem MenuItemSect = null;
                TreeViewItem MenuItemGroup = SetUstProtIEC;
                arrObList arrm = null;
                // stRez holds the path of open section names joined by '_', starting at the root
                // header; each '{' appends a name and each '}' drops the last one. Example: root,
                // then {A and {B gives root_A_B, and one } returns it to root_A.
                stRez = SetUstProtIEC.Header.ToString();
                while ((line = strRead.ReadLine()) != null)
                {
                    // The version line is only seen before the settings header, since this loop
                    // stops there. A second field of 400 or more selects the newer format, which
                    // changes where section parsing stops and how [DS] rows are named. An
                    // unparsable value leaves iv at 0.
                    if (line.Trim().StartsWith("Версия программы"))
                    {
                        string[] arr1 = GetArrSt(line);
                        string st1 = arr1[1].Trim();
                        int iv;
                        int.TryParse(st1, out iv);
                        if (iv >= 400)
                            nvers = true;
                    }
                    if (numStart == 0)
                    {
                        if (line.StartsWith("[Уставки]"))
                        {
                            numStart = 1;
                            break;
                        }
                    }
                }
                // Without the header, the reader and stream are closed and null is returned,
                // leaving arrList untouched.
                if (numStart != 1)
                {
                    strRead.Close();
                    fsSource.Close();
                    return null;
                }
                // sectionClosed is 1 right after a '}' line and 0 after a '{' or an accepted
                // parameter line; two '}' in a row climb one tree level.
                int sectionOpened = 0;
                int sectionClosed = 0;
                while ((line = strRead.ReadLine()) != null)
                {
                    // проверка на коментарии или пустые строки
                    if (line.Trim().StartsWith(";"))
                    {
                    }
                    else
                    {
                        // Новый парсинг
                        string strP = GetStName(line);
                        // Конец
                        if (line.StartsWith("["))
                        {
                            break;
                        }
                        else if (line.StartsWith("{"))
                        {
                            // A '{' line is followed by a line holding the group name. sectionOpened marks
                            // that a section has been opened; while it is still open (no '}'
                            // since, sectionClosed == 0), the new section nests under it, also after its
                            // parameters.
                            if (sectionOpened == 1 && sectionClosed == 0)
                            {
                                MenuItemGroup = MenuItemSect;
                            }
                            sectionClosed = 0;
                            // The name line is consumed here, so it is never treated as a
                            // parameter. Reaching the oscillograph section in older files, or the
                            // configuration section in newer ones, ends settings parsing.
                            line = strRead.ReadLine();
                            if (!nvers && line.IndexOf("Осциллограф") > -1)
                            {
                                break;
                            }
                            if (nvers && line.IndexOf("Конфигурирование") > -1)
                            {
                                break;
                            }
                            strP = GetStName(line);
                            stRez = stRez + "_" + strP;
                            // Новый парсинг
                            MenuItemSect = newItem(line);
                            MenuItemGroup.Items.Add(MenuItemSect);
                            // Each section gets its own collection, and m_name carries the full
                            // path, so equal names under different parents stay distinct.
                            arrm = new arrObList();
                            arrm.m_name = stRez;
                            arrm.m_ob = new ObservableCollection<DataParam>();
                            arrList.Add(arrm);

                            sectionOpened = 1;
                        }
                        else if (line.StartsWith("}"))
                        {
                            // Drops the last '_'-separated segment of the path. Example: root_A_B
                            // splits into three parts; the first two are rejoined as root_A_ and
                            // the trailing '_' is trimmed.
                            string[] s1 = stRez.Split(new char[] { '_' });
                            stRez = "";
                            for (int f = 0; f < s1.Count() - 1; f++)
                            {
                                stRez = stRez + s1[f] + "_";
                            }
                            stRez = stRez.Trim(new char[] { '_' });
                            // A second consecutive '}' closes the enclosing group: the current
                            // group becomes the last section and its parent becomes the group.
                            // Climbing past the root, which has no parent, ends parsing.
                            if (sectionClosed == 1)
                            {
                                MenuItemSect = MenuItemGroup;
                                MenuItemGroup = MenuItemGroup.Parent as TreeViewItem;
                                if (MenuItemGroup == null)
                                {
                                    break;
                                }
                            }
                            sectionClosed = 1;
                        }
                        else
                        {
                            // Parameter lines that follow a '}' before the next '{' are skipped.
                            // So are lines before the first section, where arrm is still null.
                            if (sectionClosed != 1)
                            {
                                if (arrm != null)
                                {
                                    string[] arr1 = GetArrSt(line);
                                    string st2 = "";
                                    double min = 0, max = 0;
                                    // Lines with more than 11 fields carry min and max in fields 5
                                    // and 6 and a value in field 11. Shorter lines are added with
                                    // 0..0 limits and an empty value.
                                    if (arr1.Count() > 11)
                                    {
                                        st2 = arr1[11];
                                        TextBoxValid.ConvertToDouble(arr1[5], out min);
                                        TextBoxValid.ConvertToDouble(arr1[6], out max);
                                    }
                                    (arrm.m_ob as ObservableCollection<DataParam>).Add(new DataParam(0, strP, "", st2, line, min, max));
                                }
                                sectionClosed = 0;
                            }
                        }
                    }
                }
                // numStart is reused as the flag for a found [DS] header.
                numStart = 0;
                //проверка доп. предупреждения
                if (arrList.Count > 0)
                {
                    // The line that ended the settings block is checked first: it may be [DS].
                    for (; line != null; line = strRead.ReadLine())
                    {
                        if (line.StartsWith("[DS]"))
                        {
                            numStart = 1;
                            break;
                        }
                    }

                    ObservableCollection<DataParam> dd = null;
                    if (numStart == 1)
                    {
                        // The [DS] rows go into the first entry of arrList, after a "-" row that
                        // separates them from that entry's parameters.
                        arrm = arrList[0];
                        if (arrm.m_ob != null) dd = (ObservableCollection<DataParam>)arrm.m_ob;
                        dd.Add(new DataParam(0, "-", "", "", "", 0, 0));
                        // Новый парсинг - старый
                        while ((line = strRead.ReadLine()) != null)
                        {
                            if (line.Trim().StartsWith(";"))
                            {
                            }
                            else
                            {
                                if (line.Trim() == string.Empty)
                                {
                                    continue;
                                }
                                else if (line.StartsWith("["))
                                {
                                    break;
                                }
                                string[] arr1 = GetArrSt(line);
                                // The row name is the first field stripped of '@', surrounding
                                // spaces and quotes.
                                string st2 = arr1[0].Trim().TrimStart(new Char[] { '@' }).Trim().Trim(new Char[] { '"' });
                                if (nvers)
                                {
                                    // Newer files prefix the name with the trimmed last field in
                                    // brackets, e.g. [7] Name.
                                    int ii = arr1.Length - 1;
                                    string stchif = arr1[ii].Trim();
                                    st2 = "[" + stchif + "] " + st2;
                                }
                                else
                                {
                                    int ia1, ia2, ia3;
                                    // Older files number the row from fields 2 and 3 as 16 *
                                    // field2 + field3 + 1. For fields 1 and 4 that is 16 + 4 + 1 =
                                    // 21, giving "21  Name". An unparsable field counts as 0.
                                    int.TryParse(arr1[2], out ia1);
                                    int.TryParse(arr1[3], out ia2);
                                    ia3 = 0; // Если потребуется указать смещение
                                    st2 = (16 * ia1 + ia2 + 1 + ia3).ToString() + "  " + st2;
                                }
                                dd.Add(new DataParam(0, st2, "", "", "", 0, 0));
                            }
                        }
                    }
                }
                // Closing the reader and the stream releases the file before the tree is returned.
                strRead.Close();
                fsSource.Close();
                return SetUstProtIEC;
            }
        }

    }
}
