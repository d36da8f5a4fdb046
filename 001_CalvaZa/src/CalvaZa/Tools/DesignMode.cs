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
                // Computed once and cached; the nullable field tells "not asked yet" apart from a
                // cached false.
                if(_isInDesignMode == null) _isInDesignMode = GetIsInDesignMode();
                return _isInDesignMode == true;
            }
        }

        // The WPF query stands apart: a method that names a PresentationFramework type cannot start
        // at all where WPF is missing (the tests under Mono), there the cached answer is set instead.
        static bool GetIsInDesignMode() => DesignerProperties.GetIsInDesignMode(new DependencyObject());
    }
}
