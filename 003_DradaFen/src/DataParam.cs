using CalvaZa.NotifyPropertyChanged;

namespace DradaFen
{
    /// <summary>
    /// One parameter row of the editor: a .dcf parameter line or a control output choice. Name and
    /// stVal are bound in the grid; m_stVal is the field behind stVal, so both read the same value.
    /// The choice list (for example "Вкл,Выкл", or field 11 of the .dcf line), the source line and
    /// the limits are passed in by the callers but read by nobody, so they are not kept.
    /// </summary>
    public class DataParam : PropertyChangedBase
    {
        public string m_stVal;

        public DataParam(int num, string name, string val, string list, string line, double min, double max)
        {
            Name = name;
            m_stVal = val;
        }

        public string Name { get; private set; }

        public string stVal
        {
            get { return m_stVal; }
            set
            {
                m_stVal = value;
                Raise();
            }
        }
    }
}
