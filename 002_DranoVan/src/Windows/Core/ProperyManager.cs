/*
 * Exposes one shared WPF dependency object, created by the static constructor before first use.
 * Its bindable IsSmallHeaders flag starts as false, can be set from code or bound in markup
 * through Instance, and every binding sees the same value.
 */
using System.Windows;

namespace DranoVan.Windows.Core
{
  /// <summary>
  /// Класс предоставляет различные константы и предоставляет доступ к различным переменным и константам
  /// </summary>
  public class ProperyManager : DependencyObject
  {
     public bool IsSmallHeaders
     {
       get { return (bool)GetValue(IsSmallHeadersProperty); }
       set { SetValue(IsSmallHeadersProperty, value); }
      }
     public static readonly DependencyProperty IsSmallHeadersProperty =
          DependencyProperty.Register("IsSmallHeaders", typeof(bool),
            typeof(ProperyManager), new UIPropertyMetadata(false));
    public static ProperyManager Instance { get; private set; }
    static ProperyManager()
    {
      Instance = new ProperyManager();
    }
    public ProperyManager()
    {
    }
  }
}
