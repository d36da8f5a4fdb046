/*
 * Holds a floating window's Top, Left, Height, Width and ZIndex as bindable values; each setter
 * raises a change notification only when the new value differs, so assigning the same value again
 * is silent.
 */
using DranoVan.Windows.Base;

namespace DranoVan.DockingControl
{
	public class DockingWindowSettings : ViewModelBase
	{
		/// <summary>
		/// The four position and size fields start at -1 and ZIndex at 0; assigning NaN always
		/// counts as a change because NaN never equals itself.
		/// </summary>
		private double m_dTop = -1;
		public double Top
		{
			get { return m_dTop; }
			set
			{
				if (m_dTop != value)
				{
					m_dTop = value;
					RaisePropertyChanged("Top");
				}
			}
		}
		private double m_dLeft = -1;
		public double Left
		{
			get { return m_dLeft; }
			set
			{
				if (m_dLeft != value)
				{
					m_dLeft = value;
					RaisePropertyChanged("Left");
				}
			}
		}
		private double m_dHeigth = -1;
		public double Height
		{
			get { return m_dHeigth; }
			set
			{
				if (m_dHeigth != value)
				{
					m_dHeigth = value;
					RaisePropertyChanged("Height");
				}
			}
		}
		private double m_dWidtht = -1;
		public double Width
		{
			get { return m_dWidtht; }
			set
			{
				if (m_dWidtht != value)
				{
					m_dWidtht = value;
					RaisePropertyChanged("Width");
				}
			}
		}
		private int m_iZIndex = 0;
		public int ZIndex
		{
			get { return m_iZIndex; }
			set
			{
				if (m_iZIndex != value)
				{
					m_iZIndex = value;
					RaisePropertyChanged("ZIndex");
				}
			}
		}
	}
}
