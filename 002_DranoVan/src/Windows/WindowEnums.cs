/*
 * RetDock lists six docking targets, and SystemResourceKeyID numbers internal resource keys.
 */
namespace DranoVan.Windows
{
    public enum RetDock
    {
        Center,
        Left,
        Top,
        Right,
        Bottom,
        Window
    }

    internal enum SystemResourceKeyID
    {
        InternalSystemColorsStart,
        InternalSystemColorsEnd,
        InternalSystemFontsStart,
        InternalSystemFontsEnd,
        InternalSystemParametersStart,
        /// <summary>
        /// The five toolbar and focus style keys sit between ThemeStylesStart and ThemeStylesEnd,
        /// so their values fall inside that range.
        /// </summary>
        InternalSystemThemeStylesStart,
        ControlMouseOnFocusStyle,
        TextBoxValidOnFocusStyle,
        ToolBarMenuFileStyle,
        ToolBarMenuTestStyle,
        ToolBarMenuOptionsStyle,
        ToolBarMenuHelpStyle,
        ToolBarMenuToolsStyle,
        InternalSystemThemeStylesEnd
    }
}
