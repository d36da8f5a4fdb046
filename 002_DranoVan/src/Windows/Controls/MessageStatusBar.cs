/*
 * Content control exposing an Operate mode that a style for MessageStatusBar, chosen through the
 * default style key, can react to.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DranoVan.Windows.Controls
{
    public class MessageStatusBar : ContentControl
    {
        public enum OperateEnum
        {
            Stoped = 0,
            Running = 1,
            Blinking = 2,
            Reverse = 3,
            Collapsed = 4,
            Hidden = 5,
        }

        [Description("OperateType")]
        public static readonly DependencyProperty OperateProperty = DependencyProperty.Register("Operate", typeof(OperateEnum), typeof(MessageStatusBar), new FrameworkPropertyMetadata(OperateEnum.Hidden));
        public OperateEnum Operate
        {
            get { return (OperateEnum)GetValue(OperateProperty); }
            set { SetValue(OperateProperty, value); }
        }

        static MessageStatusBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MessageStatusBar), new FrameworkPropertyMetadata(typeof(MessageStatusBar)));
        }

        public MessageStatusBar()
        {
            Loaded += (sender, e) =>
            {
            };
        }
    }
}
