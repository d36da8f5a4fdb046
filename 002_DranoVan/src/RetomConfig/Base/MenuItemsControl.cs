using System;
using System.Windows;
using System.Windows.Controls;
using RetDriver.Info.Base;

namespace DranoVan.RetomConfig.Base
{
    /// <summary>
    /// The container of one settings tab: it holds the configuration the tab edits and tells its
    /// view models (whose Parent it is) when another configuration is set.
    /// </summary>
    public class MenuItemsControl : ItemsControl
    {
        public static readonly DependencyProperty InfoModelProperty = DependencyProperty.Register("InfoModel", typeof(IInfo),
            typeof(MenuItemsControl), new PropertyMetadata(null, OnInfoModelChanged));

        public event EventHandler<InfoModelChangeEventArgs> InfoModelChange;

        public IInfo InfoModel
        {
            get { return (IInfo)GetValue(InfoModelProperty); }
            set { SetValue(InfoModelProperty, value); }
        }

        private static void OnInfoModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (MenuItemsControl)d;
            control.InfoModelChange?.Invoke(control, new InfoModelChangeEventArgs((IInfo)e.NewValue));
        }

        public class InfoModelChangeEventArgs : EventArgs
        {
            public InfoModelChangeEventArgs(IInfo value)
            {
                Value = value;
            }

            public IInfo Value { get; }
        }
    }
}
