/*
 * A WPF TextBox subclass configured through dependency properties. It can restrict typing to
 * numbers, reject values above Max while typing, raise values below Min and apply a display format
 * when editing ends, and offer preset values from a context menu. Keystrokes are filtered in
 * OnPreviewTextInput. Enter and focus loss both run ValidTheEnd, and Enter also pushes Text to the
 * binding source. Handlers copy the dependency property values into the public m_ fields just
 * before use.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;
using System.Threading;

namespace DradaFen
{
    public class TextBoxValid : TextBox
    {
        public static readonly DependencyProperty IsNumericProperty = DependencyProperty.Register("IsNumeric", 
            typeof(bool), typeof(TextBoxValid), new PropertyMetadata(false));

        public static readonly DependencyProperty VerifyMinMaxProperty = DependencyProperty.Register("VerifyMinMax", typeof(bool), typeof(TextBoxValid), new PropertyMetadata(false));
        /// <summary>
        /// Default bounds are -99999..99999. They are read each time a handler runs, so a change
        /// takes effect on the next keystroke or validation.
        /// </summary>
        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register("Max", typeof(double), typeof(TextBoxValid), new PropertyMetadata(99999.0));
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register("Min", typeof(double), typeof(TextBoxValid), new PropertyMetadata(-99999.0));
        /// <summary>
        /// MackaFormat is placed into a composite format string by ValidTheEnd. StrMenu is a
        /// semicolon-separated list of context menu entries.
        /// </summary>
        public static readonly DependencyProperty MackaFormatProperty = DependencyProperty.Register("MackaFormat", typeof(string), typeof(TextBoxValid), new PropertyMetadata(""));
        public static readonly DependencyProperty StrRightProperty = DependencyProperty.Register("StrRight", typeof(string), typeof(TextBoxValid), new PropertyMetadata(""));
        public static readonly DependencyProperty StrLeftProperty = DependencyProperty.Register("StrLeft", typeof(string), typeof(TextBoxValid), new PropertyMetadata(""));
        public static readonly DependencyProperty StrMenuProperty = DependencyProperty.Register("StrMenu", typeof(string), typeof(TextBoxValid), new PropertyMetadata(""));
        public static readonly DependencyProperty KMultProperty = DependencyProperty.Register("KMult", typeof(double), typeof(TextBoxValid), new PropertyMetadata(1.0));

        /// <summary>
        /// Snapshots of VerifyMinMax, Max and Min. They are overwritten from the properties at the
        /// start of each handler that reads them.
        /// </summary>
        public bool m_bVerifyMinMax = false;
        public double m_dMax;
        public double m_dMin;

        public bool m_bNumeric = false;
        public string m_stFormat = "";
        public string m_stLeft = "";
        public string m_stRight = "";
        public string m_stMenu = "";
        public double m_dKMult;

        public TextBoxValid()
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The menu is built when the template is applied. For example, StrMenu "0;50;100"
            // gives three items whose headers become the Text when clicked. An empty segment, as
            // from a trailing ';', still yields an item with an empty header.
            m_stMenu = StrMenu;
            if (m_stMenu != "")
            {
                string[] arr = m_stMenu.Split(';');
                if (arr.Length > 0)
                {
                    ContextMenu cm = new ContextMenu();
                    foreach (var item in arr)
                    {
                        MenuItem mi = new MenuItem();
                        mi.Header = item;
                        mi.Click += new RoutedEventHandler(item_Click);
                        cm.Items.Add(mi);
                    }
                    this.ContextMenu = cm;
                }
            }

        }

        /// <summary>
        /// Replaces the whole Text with the clicked header. No numeric or range check runs until
        /// Enter or focus loss calls ValidTheEnd.
        /// </summary>
        public void item_Click(object sender, EventArgs e)
        {
            MenuItem men = sender as MenuItem;
            string st = men.Header as String;
            this.Text = st;
        }


        [RefreshProperties(RefreshProperties.All)]
        [Category("New Category")]
        public bool IsNumeric
        {
            get { return (bool)this.GetValue(IsNumericProperty); }
            set { this.SetValue(IsNumericProperty, value); }
        }


        [Category("New Category")]
        public bool VerifyMinMax
        {
            get { return (bool)this.GetValue(VerifyMinMaxProperty); }
            set { this.SetValue(VerifyMinMaxProperty, value); }
        }

        [Category("New Category")]
        public double Max
        {
            get { return (double)this.GetValue(MaxProperty); }
            set { this.SetValue(MaxProperty, value); }
        }

        [Category("New Category")]
        public double Min
        {
            get { return (double)this.GetValue(MinProperty); }
            set { this.SetValue(MinProperty, value); }
        }


        [Category("New Category")]
        public string MackaFormat
        {
            get { return (string)this.GetValue(MackaFormatProperty); }
            set { this.SetValue(MackaFormatProperty, value); }
        }

        [Category("New Category")]
        public string StrRight
        {
            get { return (string)this.GetValue(StrRightProperty); }
            set { this.SetValue(StrRightProperty, value); }
        }

        [Category("New Category")]
        public string StrLeft
        {
            get { return (string)this.GetValue(StrLeftProperty); }
            set { this.SetValue(StrLeftProperty, value); }
        }

        [Category("New Category")]
        public string StrMenu
        {
            get { return (string)this.GetValue(StrMenuProperty); }
            set { this.SetValue(StrMenuProperty, value); }
        }

        [Category("New Category")]
        public double KMult
        {
            get { return (double)this.GetValue(KMultProperty); }
            set { this.SetValue(KMultProperty, value); }
        }


        /// <summary>
        /// Rewrites both '.' and ',' into the current culture's decimal separator before parsing,
        /// so "1.5" and "1,5" both give 1.5. This also affects grouping: under a '.' culture
        /// "1,000" becomes "1.000" and parses as 1. Any other separator leaves the string
        /// unchanged.
        /// </summary>
        public static bool ConvertToDouble(string st, out double dVal)
        {
            bool ret = false;
            string sep = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (sep == ".")
                st = st.Replace(",", ".");
            else if (sep == ",")
                st = st.Replace(".", ",");

            ret = double.TryParse(st, out dVal);
            return ret;
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            m_bNumeric = IsNumeric;
            if (m_bNumeric == false)
            {
                e.Handled = false;
                return;
            }
            else
            {
                string sep = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                string inLetter = e.Text;

                short iVal;
                // Input that is not a short integer (in normal typing, anything but a digit) is
                // rejected first. The next checks can re-allow separators and minus and then
                // reject them again, so their order matters.
                if (!short.TryParse(e.Text, out iVal))
                    e.Handled = true;

                if (inLetter.IndexOfAny(new char[] { '.', ',', '-' }) > -1)
                    e.Handled = false;

                // A minus is accepted only with the caret at the start of the text.
                if (inLetter == "-" && CaretIndex > 0)
                    e.Handled = true;

                // Only one decimal separator is allowed. '.' and ',' count as the same, so typing
                // either is refused once Text contains either.
                if (this.Text.IndexOfAny(new char[] { '.', ',' }) > -1 && inLetter.IndexOfAny(new char[] { '.', ',' }) > -1)
                    e.Handled = true;

                m_dMax = Max;
                m_dMin = Min;
                m_bVerifyMinMax = VerifyMinMax;

                // The candidate is what Text would become after this input, built from the
                // selection or the caret. For example, Text "12" with the caret at 1 and input "5"
                // gives "152".
                if (m_bVerifyMinMax && e.Handled == false)
                {
                    string sNewStr = this.Text;
                    if (sNewStr == "")
                    {
                        sNewStr = e.Text;
                    }
                    else
                    {
                        if (this.SelectionLength > 0)
                        { 
                            // With a selection, the input replaces the selected text; Text itself
                            // is left to the base handler, so a rejected input changes nothing.
                            sNewStr = sNewStr.Remove(this.SelectionStart, this.SelectionLength).Insert(this.SelectionStart, e.Text);
                        }
                        else
                            sNewStr = sNewStr.Insert(this.CaretIndex, e.Text);
                    }
                    

                    double dValNew = 0.0;
                    // If the candidate does not parse, such as a lone "-" or ".", the input is
                    // accepted without a range check.
                    if (ConvertToDouble(sNewStr, out dValNew))
                    { 
                        // Only the upper bound is checked while typing. A value below Min, such as
                        // the first digit of a larger number, is allowed here and raised later by
                        // ValidTheEnd.
                        if (dValNew > m_dMax)
                        {
                            sNewStr = "Введите число в диапазоне " + Convert.ToString(m_dMin) + "..." + Convert.ToString(m_dMax);
                            MessageBox.Show(sNewStr, "Число не в диапазоне", MessageBoxButton.OK, MessageBoxImage.Warning);
                            if (dValNew < m_dMin)
                                Text = m_dMin.ToString();

                            e.Handled = true;
                        }
                    }
                }
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Space is swallowed in every box, numeric or not.
            if (e.Key == Key.Space)
                e.Handled = true;

            // Enter validates and formats first, then forces the binding to write Text back. The
            // source therefore gets the clamped, formatted value even when the binding would
            // otherwise wait for focus loss.
            if (e.Key == Key.Return)
            {
                ValidTheEnd();
                BindingExpression bExpr = this.GetBindingExpression(TextBox.TextProperty);
                if (bExpr != null)
                    bExpr.UpdateSource();
            }
            
        }

        /// <summary>
        /// Acts only on numeric boxes whose Text parses. Unparsable text is left as typed. Unlike
        /// typing, this step applies the lower bound whether or not VerifyMinMax is set.
        /// </summary>
        public void ValidTheEnd()
        {
            m_bNumeric = IsNumeric;
            if (m_bNumeric)
            {
                string sNewStr = Text;
                string sMess = "";

                m_dMax = Max;
                m_dMin = Min;
                double dValNew = 0.0;
                if (ConvertToDouble(sNewStr, out dValNew))
                {
                    // Values below Min are replaced by Min after a message. For example, with Min
                    // 10, Text "3" becomes 10 before formatting.
                    if (dValNew < m_dMin)
                    {
                        sMess = "Введите число в диапазоне " + Convert.ToString(m_dMin) + "..." + Convert.ToString(m_dMax);
                        MessageBox.Show(sMess);
                        sNewStr = m_dMin.ToString();
                        dValNew = m_dMin;
                    }


                    m_stFormat = MackaFormat;

                    sNewStr = sNewStr.Replace(",", ".");
                    // With MackaFormat "0.00" the format is "{0:0.00}", so 3.14159 becomes "3.14".
                    // An empty MackaFormat gives "{0:}", the value's default text. A format error
                    // is swallowed and keeps the unformatted string.
                    string sFormat = "{0:" + m_stFormat + "}";
                    try
                    {
                        sNewStr = string.Format(sFormat, dValNew);
                    }
                    catch (Exception)
                    {
                    }
                    // Commas from the culture's separators become '.', so under a ',' culture 3,14
                    // shows as 3.14. ConvertToDouble accepts this form on the next read.
                    sNewStr = sNewStr.Replace(",", ".");
                    Text = sNewStr;
                }
            }
        }


        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // Leaving the box clamps and formats Text just as Enter does, but without the explicit
            // UpdateSource call.
            ValidTheEnd();
            base.OnLostFocus(e);
        }

    }
}
