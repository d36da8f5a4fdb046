/*
 * Lets the user pick parameter values for a device, read from a per-device .dcf file, and packs
 * the choices into one text command held in m_nameParam. Window_Initialized loads the file for the
 * default device type into m_arrList, a list of named groups each holding a DataParam collection;
 * the group at index 0 feeds the checkpoint combo box, and a tree lets the user pick which group
 * the grid edits. Window_Loaded runs after initialization and restores earlier choices when a
 * caller has set m_nameParam beforehand. PrepareStrNameParam turns the grid values and output
 * check boxes back into that string, for the close button, the F12 dialog and the tooltip preview.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace DradaFen
{
    public class Element
    {
        public string Name { get; set; }
        public double Value { get; set; }
    }

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set to an error text when FillList cannot read its XML file.
        /// </summary>
        public string m_stError { get; set; }
        /// <summary>
        /// Serialized selection: '#'-separated "group;name;value" entries, optionally followed by
        /// "devOut:" and output flags. It is both input to InitData and output of
        /// PrepareStrNameParam.
        /// </summary>
        public string m_nameParam = "";
        /// <summary>
        /// Stays 0 unless the window was confirmed with the button or with F12, which set it to 1.
        /// </summary>
        public byte m_result = 0;
        /// <summary>
        /// Parameter groups; the entry at index 0 is the "Контрольный выход" group whose collection
        /// is the checkpoint combo's item source.
        /// </summary>
        public List<arrObList> m_arrList = new List<arrObList>();
        /// <summary>
        /// Set at the end of Window_Initialized so comboDeviceType_SelectionChanged ignores
        /// selection changes raised before the first device file has been loaded.
        /// </summary>
        private bool m_bInit = false;
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds m_nameParam from scratch. A group "G" with parameter "P" set to "5" adds
        /// "G;P;5#", and parameters with an empty value are skipped.
        /// </summary>
        public void PrepareStrNameParam()
        {
            m_nameParam = "";
            foreach (arrObList ob in m_arrList)
            {
                foreach (DataParam ob2 in (ob.m_ob as ObservableCollection<DataParam>))
                {
                    // The checkpoint group is written once from the combo text, whatever its
                    // collection holds. The break leaves the inner loop after the first item, and
                    // an empty collection writes nothing.
                    if(ob.m_name == "Контрольный выход")
                    {
                        if (!string.IsNullOrEmpty(comboCheckPoint.Text))
                        {
                            m_nameParam += ob.m_name + ";" + comboCheckPoint.Text + ";Вкл#";
                        }
                        break;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(ob2.m_stVal))
                        {
                            m_nameParam += ob.m_name + ";" + ob2.Name + ";" + ob2.m_stVal + "#";
                        }
                    }
                }
            }
            // The "devOut:" marker is written only when at least one output box is checked, and
            // InitData and the tooltip look for it to split off the flags.
            if(analogUI.IsChecked == true || devDS.IsChecked == true||
                devConst.IsChecked == true || devSettings.IsChecked == true || devMms.IsChecked == true)
            {
                m_nameParam += "devOut:";
                if (analogUI.IsChecked == true) m_nameParam += "UICV#";
                if (devDS.IsChecked == true) m_nameParam += "DS#";
                if (devConst.IsChecked == true) m_nameParam += "Const#";
                // Unlike the other flags this segment ends in '&', not '#'. It holds no ';', so
                // InitData never treats it as a parameter entry.
                if (devSettings.IsChecked == true) m_nameParam += "Settings@ДЗ&ТНЗНП и ТО&УРОВ&АРПТ&МТЗ&Параметры линии&Заводские настройки&";
                if (devMms.IsChecked == true) m_nameParam += "MMS#";
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            m_result = 1;
            PrepareStrNameParam();
            Close();
        }

        /// <summary>
        /// Initialized fires before Loaded, so m_arrList is already filled when InitData matches
        /// saved entries against it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if(m_nameParam.Length > 0)
            {
                InitData();
            }
        }

        /// <summary>
        /// Reads the desc attribute of each root/tagsset/tags/set/param element into a new
        /// "Контрольный выход" group, and skips empty descriptions. Each item gets "Вкл,Выкл" as a
        /// comma-separated option list, the form ParamVisibilityConverter shows as a combo box. Any
        /// load or parse exception shows an error box.
        /// </summary>
        private void FillList(string st)
        {
            try
            {
                var doc = System.Xml.Linq.XDocument.Load(st);
                if (doc == null)
                {
                    m_stError = "Ошибка открытия" + st + "\nФайл не соответствует необходимому формату\nПопробуйте выбрать другой файл";
                    return;
                }
                IEnumerable<System.Xml.Linq.XElement> nodes = null;
                var xElem = doc.Element("root");
                if(xElem != null)
                {
                    xElem = xElem.Element("tagsset");
                    if(xElem != null)
                    {
                        xElem = xElem.Element("tags");
                        if(xElem != null) 
                        { 
                            xElem = xElem.Element("set"); 
                            if(xElem != null)
                            {
                                nodes = xElem.Elements("param");
                            }
                        }
                    }
                }        
                if (nodes != null && nodes.Count() > 0)
                {
                    ObservableCollection<DataParam> m_someCollection = new ObservableCollection<DataParam>();
                    foreach (System.Xml.Linq.XElement xMain in nodes)
                    {
                        System.Xml.Linq.XAttribute xAttr = xMain.Attribute("desc");
                        if (xAttr != null) 
                        { 
                            string st1 = xAttr.Value.ToString();
                            if(!string.IsNullOrEmpty(st1)) 
                                m_someCollection.Add(new DataParam(0, st1, "", "Вкл,Выкл", "", 0.0, 0.0));
                        }
                    }
                    arrObList l = new arrObList();
                    l.m_name = "Контрольный выход";
                    l.m_ob = m_someCollection;
                    m_arrList.Add(l);
                }
            }
            catch
            {
                m_stError = "Ошибка открытия" + st + "\nФайл не соответствует необходимому формату\nПопробуйте выбрать другой файл";
                MessageBox.Show(m_stError, "Ошибка выполнения", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            var tempList = m_arrList[0].m_ob as ObservableCollection<DataParam>;
        }

        /// <summary>
        /// The device file path is built from the executable's folder as Ed2\Dcf\&lt;device
        /// type&gt;.dcf, using the combo box's current text.
        /// </summary>
        private void Window_Initialized(object sender, EventArgs e)
        {
            string st = Assembly.GetExecutingAssembly().Location;
            FileInfo fileInf = new FileInfo(st);
            st = fileInf.DirectoryName + "\\Ed2";

            var devParam = new IOParamDev();
            // The empty checkpoint group is added first so that it sits at index 0 before
            // ReadFileDcf is given the list by reference.
            arrObList l = new arrObList();
            l.m_name = "Контрольный выход";
            l.m_ob = new ObservableCollection<DataParam>();
            m_arrList.Add(l);
            string st2 = st + "\\Dcf\\" + comboDeviceType.Text + ".dcf";
            var el = devParam.ReadFileDcf(st2, ref m_arrList);
            // When the reader returns a tree item it becomes the root and is selected, which fires
            // TreeParam_SelectedItemChanged and fills the grid.
            if (el != null)
            {
                TreeParam.Items.Add(el);
                el.IsSelected = true;
            }
            var tempList = m_arrList[0].m_ob as ObservableCollection<DataParam>;
            comboCheckPoint.ItemsSource = null;
            comboCheckPoint.ItemsSource = tempList;
            m_bInit = true;
        }
        /// <summary>
        /// Parses m_nameParam and writes saved values back into matching DataParam items by group
        /// name and parameter name. Entries that do not split into exactly three ';' parts, such as
        /// the output flags, are ignored here.
        /// </summary>
        public void InitData()
        {
            int iOut;            
            if (!string.IsNullOrEmpty(m_nameParam))
            {
                m_nameParam = m_nameParam.Trim();
                // Trimming '#' removes the trailing separator, so Split yields no empty last
                // entry.
                m_nameParam = m_nameParam.Trim('#');
                string[] arrPar = m_nameParam.Split('#');
                foreach (string temp in arrPar)
                {
                    string[] arrTemp = temp.Split(';');
                    if (arrTemp.Count() == 3)
                    {
                        if(arrTemp[0] == "Контрольный выход")
                            comboCheckPoint.Text = arrTemp[1];
                        for (int j = 0; j < m_arrList.Count; j++)
                        {
                            if (arrTemp[0] == m_arrList[j].m_name)
                            {
                                foreach (DataParam dataTemp in (m_arrList[j].m_ob as ObservableCollection<DataParam>))
                                {
                                    if (arrTemp[1] == dataTemp.Name)
                                    {
                                        dataTemp.stVal = arrTemp[2];
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Output flags are found by substring search after the marker. For example,
            // "devOut:DS#MMS#" checks devDS and devMms.
            iOut = m_nameParam.IndexOf("devOut:");
            if (iOut > -1)
            {
                string subParam = m_nameParam.Substring(iOut);
                if (subParam.IndexOf("UICV") > -1) analogUI.IsChecked = true;
                if (subParam.IndexOf("DS") > -1) devDS.IsChecked = true;
                if (subParam.IndexOf("Const") > -1) devConst.IsChecked = true;
                if (subParam.IndexOf("Settings") > -1) devSettings.IsChecked = true;
                if (subParam.IndexOf("MMS") > -1) devMms.IsChecked = true;
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Walks from the selected item up to the root, building a '&gt;' path for display and a
        /// '_' key for the group lookup. Selecting C under B under A gives "A&gt;B&gt;C" and the
        /// key "A_B_C", which must equal some arrObList.m_name for the grid to change.
        /// </summary>
        private void TreeParam_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem item = TreeParam.SelectedItem as TreeViewItem;
            if (item != null)
            {
                nameNode.Text = ""; 
                string st = "";
                for (var temp = item; temp.Parent != null; temp = temp.Parent as TreeViewItem)
                {
                    nameNode.Text = temp.Header.ToString() + ">" + nameNode.Text;
                    st = temp.Header.ToString() + "_" + st;
                    // The root's parent is the TreeView itself, so the loop stops after adding the
                    // root header.
                    if(!(temp.Parent is TreeViewItem))
                    {
                        break;
                    }
                }
                nameNode.Text = nameNode.Text.Trim('>');
                // Each step leaves a trailing separator, which these trims remove.
                st = st.Trim('_');
                ObservableCollection<DataParam> temp1 = null;
                for (int i = 0; i < m_arrList.Count; i++)
                {
                    if (m_arrList[i].m_name.Equals(st))
                    {
                        temp1 = m_arrList[i].m_ob as ObservableCollection<DataParam>;
                        break;
                    }
                }
                if (temp1 != null)
                {
                    paramDataGrid.ItemsSource = null;
                    paramDataGrid.ItemsSource = temp1;
                }
            }
        }

        /// <summary>
        /// F12 builds the current command string and passes it to WndExtApp, shown modally, while
        /// this window stays open.
        /// </summary>
        private void paramDataGrid_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if(e.Key == System.Windows.Input.Key.F12)
            {
                m_result = 1;
                PrepareStrNameParam();
                WndExtApp wnd = new WndExtApp();
                wnd.paramCommand = m_nameParam;
                wnd.ShowDialog();
            }
            else if (e.Key == System.Windows.Input.Key.F11)
            {
                var devParam = new IOParamDev();
            }
        }

        /// <summary>
        /// Clears every stored value after confirmation. The checkpoint combo text is not touched.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Сбросить все введенные значения?", "Сброс", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                for (int i = 0; i < m_arrList.Count; i++)
                {
                    foreach (DataParam col in (m_arrList[i].m_ob as ObservableCollection<DataParam>))
                        col.stVal = "";
                }
            }
        }

        /// <summary>
        /// Rebuilds the string on each hover and shows it as a readable tooltip. Output flags are
        /// replaced by Russian labels and every '#' becomes a line break, so "G;P;5#devOut:DS#"
        /// shows as two lines, "G;P;5" and "Дискретные входы".
        /// </summary>
        private void buttonTest_MouseEnter_1(object sender, System.Windows.Input.MouseEventArgs e)
        {
            PrepareStrNameParam();
            string st = m_nameParam;
            int iOut = m_nameParam.IndexOf("devOut:");
            if(iOut > -1)
            {
                st = m_nameParam.Substring(0, iOut);
                string subParam = m_nameParam.Substring(iOut);
                string addStr = "";
                if (subParam.IndexOf("UICV") > -1) addStr = "Аналоговые входы#";
                if (subParam.IndexOf("DS") > -1) addStr += "Дискретные входы#";
                if (subParam.IndexOf("Const") > -1) addStr += "Константы#";
                if (subParam.IndexOf("Settings") > -1) addStr += "Уставки#";
                if (subParam.IndexOf("MMS") > -1) addStr += "MMS#";
                st += addStr;
            }
            st = st.Replace('#', '\n');
            // An empty result means nothing is selected, which the tooltip reports as reset
            // values.
            if (string.IsNullOrEmpty(st)) st = "значения параметров сброшены";
            buttonTest.ToolTip = st; ;
        }

        /// <summary>
        /// Switching device type discards all groups and reloads from the new device's file, again
        /// with an empty checkpoint group first.
        /// </summary>
        private void comboDeviceType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (!m_bInit) return;

            string st = Assembly.GetExecutingAssembly().Location;
            FileInfo fileInf = new FileInfo(st);
            st = fileInf.DirectoryName + "\\Ed2";

            var devParam = new IOParamDev();
            arrObList l = new arrObList();
            l.m_name = "Контрольный выход";
            l.m_ob = new ObservableCollection<DataParam>();
            m_arrList.Clear();
            m_arrList.Add(l);

            // The new name is taken from SelectedItem rather than Text, because Text can still
            // hold the previous value while SelectionChanged runs.
            string deviceType = ((sender as System.Windows.Controls.ComboBox).SelectedItem as System.Windows.Controls.ComboBoxItem).Content.ToString();
            string st2 = st + "\\Dcf\\" + deviceType + ".dcf";

            var el = devParam.ReadFileDcf(st2, ref m_arrList);
            if (el != null)
            {
                TreeParam.Items.Clear();
                TreeParam.Items.Add(el);
                paramDataGrid.ItemsSource = null;
                el.IsSelected = true;
            }
            var tempList = m_arrList[0].m_ob as ObservableCollection<DataParam>;
            comboCheckPoint.ItemsSource = null;
            comboCheckPoint.ItemsSource = tempList;
        }
    }

    /// <summary>
    /// A named parameter group. m_ob is cast to ObservableCollection&lt;DataParam&gt; wherever it
    /// is used, and m_name is the key matched against tree paths and written into m_nameParam.
    /// </summary>
    public class arrObList
    {       
        public string m_name { get; set; }
        public object m_ob { get; set; }
    }
}
