/*
 * Gives bindings one shared object whose IsShowToolTips flag lives in a settings node registered
 * with the settings provider. The bindable wrapper forwards reads and writes to that node and
 * raises change notification, while the node itself only holds the plain value, which defaults to
 * true.
 */
using System.Windows;
using CalvaZa.NotifyPropertyChanged;
using CalvaZa.Tools.SettingsProvider;

namespace DranoVan.Windows.Core
{
  public class ToolTipExtension : PropertyChangedBase
  {
    private ToolTipExtension()
    {
    }
    public bool IsShowToolTips
    {
      get
      {
        return ToolTipExtensionSettingsProviderNode.Instance.IsShowToolTips;
      }
      set
      {
        // Raising only on a real change avoids redundant notifications to bound tool tips.
        if (IsShowToolTips != value)
        {
          ToolTipExtensionSettingsProviderNode.Instance.IsShowToolTips = value;
          RaisePropertyChanged("IsShowToolTips");
        }
      }
    }
    public static ToolTipExtension Instance
    {
      get
      {
        return _instance;
      }
    }
    private static readonly ToolTipExtension _instance = new ToolTipExtension();
  }
  
  /// <summary>
  /// Клаcс для сохранения в настройках параметров
  /// </summary>
  class ToolTipExtensionSettingsProviderNode : SettingsProviderNode
  {
    private static ToolTipExtensionSettingsProviderNode _instance;
    public static ToolTipExtensionSettingsProviderNode Instance
    {
      get
      {
        if (_instance == null)
        {
          _instance = new ToolTipExtensionSettingsProviderNode();
          // Registered once, on first access, so the provider sees this node's value.
          SettingsProvider.Instance.AddSettingsNode(_instance);
        }
        return _instance;
      }
    }

    public bool IsShowToolTips
    {
      get { return _is_show_tool_tips; }
      set { _is_show_tool_tips = value; }
    }
    private bool _is_show_tool_tips = true;
  }
}
