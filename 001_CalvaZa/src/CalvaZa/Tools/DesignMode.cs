using System.Windows;
using System.ComponentModel;

namespace CalvaZa.Tools
{
    public static class DesignMode
    {
        static bool? _isInDesignMode;
        public static bool IsInDesignMode
        {
            get
            {
                if(_isInDesignMode == null) _isInDesignMode = DesignerProperties.GetIsInDesignMode(new DependencyObject());
                return _isInDesignMode == true;
            }
        }
    }
}
