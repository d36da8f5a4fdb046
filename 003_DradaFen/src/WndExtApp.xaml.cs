using System.Windows;

namespace DradaFen
{
    /// <summary>
    /// Shows the commands of a parameter string, one "group;name;value" entry per line, for the
    /// operator to carry out by hand. OK returns the typed result (for example analog values
    /// "N1_Ia_HV_m;12.5;") in m_strOut; "Повторить чтение" closes with RetryReadAV set, so the
    /// caller opens the window once more.
    /// </summary>
    public partial class WndExtApp : Window
    {
        private string m_paramCommand = "";
        public string m_strOut = "";
        public bool RetryReadAV { get; private set; }

        public WndExtApp()
        {
            InitializeComponent();
        }

        public string paramCommand
        {
            get { return m_paramCommand; }
            set
            {
                m_paramCommand = value;
                textCommand.Text = value.Replace('#', '\n');
            }
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            m_strOut = textOut.Text;
            Close();
        }

        private void buttonRetry_Click(object sender, RoutedEventArgs e)
        {
            RetryReadAV = true;
            Close();
        }
    }
}
