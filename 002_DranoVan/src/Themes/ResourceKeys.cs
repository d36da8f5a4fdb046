/*
 * Builds one fixed set of ComponentResourceKey values for looking up theme resources in WPF
 * resource dictionaries, from styles or from code. The static constructor creates every key from
 * typeof(ResourceKeys) and an id string that repeats the field's name, and stores it in a static
 * readonly field. Each key is therefore set once, before first use, and keeps the same identity
 * for the life of the process. ComponentResourceKey compares by target type and id, so a
 * dictionary entry declared in XAML with the same type and id string matches the field even though
 * it is a different object. The class has no public constructor, and its only instance member is
 * the Assembly override.
 */
using System.Windows;
using System.Reflection;
using System.Windows.Markup;

namespace DranoVan.Themes
{
    /// <summary>
    /// ResourceKey derives from MarkupExtension, so this attribute gives XAML tooling the result
    /// type of ProvideValue. The private constructor below means XAML can still only reach the keys
    /// through their static fields, for example with x:Static.
    /// </summary>
    [MarkupExtensionReturnType(typeof(ResourceKeys))]
    public class ResourceKeys : ResourceKey
    {

        /// <summary>
        /// The first key in the set. The key carries no value type of its own: what a lookup
        /// returns, whether a number, a Color or a Brush, depends only on the entry registered
        /// under it. A resource reference with this key resolves only if some dictionary in scope
        /// holds an entry with the id "BaseFontsSizeKey" and the target type ResourceKeys.
        /// </summary>
        public static readonly ComponentResourceKey BaseFontsSizeKey;

        /// <summary>
        /// Keys up to MainWindowBackgroundColor2Key end in "ColorKey", and most of them have a
        /// partner below that drops the word "Color", such as ControlNormalBorderColorKey and
        /// ControlNormalBorderKey. The two members of each pair are separate keys with different
        /// ids, so each one needs its own dictionary entry. A resource stored under one is never
        /// found by a lookup with the other.
        /// </summary>
        public static readonly ComponentResourceKey ControlLightColorKey;

        /// <summary>
        /// Light, medium and dark form a three-step family. Each has its own id, so changing the
        /// entry for one does not affect the other two.
        /// </summary>
        public static readonly ComponentResourceKey ControlMediumColorKey;

        public static readonly ComponentResourceKey ControlDarkColorKey;

        /// <summary>
        /// From this key on, the Control color keys come in groups by state: normal, mouse-over,
        /// selected, focused and disabled. Each state has a background and a border key. The normal
        /// state has only a border key here; its background partner appears further down without
        /// "Color", as ControlNormalBackgroundKey.
        /// </summary>
        public static readonly ComponentResourceKey ControlNormalBorderColorKey;

        public static readonly ComponentResourceKey ControlMouseOverBorderColorKey;

        public static readonly ComponentResourceKey ControlMouseOverBackgroundColorKey;

        public static readonly ComponentResourceKey ControlSelectedBackgroundColorKey;

        public static readonly ComponentResourceKey ControlSelectedBorderColorKey;

        public static readonly ComponentResourceKey ControlFocusedBackgroundColorKey;

        public static readonly ComponentResourceKey ControlFocusedBorderColorKey;

        public static readonly ComponentResourceKey ControlDisabledBackgroundColorKey;

        public static readonly ComponentResourceKey ControlDisabledBorderColorKey;

        /// <summary>
        /// These foreground keys are named for text states (normal, disabled) and for status levels
        /// (OK, error, warning, info). They all sit in the Control family, and each has a
        /// brush-named partner among the ControlForeground keys declared further down.
        /// </summary>
        public static readonly ComponentResourceKey ControlForegroundNormalColorKey;

        public static readonly ComponentResourceKey ControlForegroundDisabledColorKey;

        public static readonly ComponentResourceKey ControlForegroundOKColorKey;

        public static readonly ComponentResourceKey ControlForegroundErrorColorKey;

        public static readonly ComponentResourceKey ControlForegroundWarningColorKey;

        public static readonly ComponentResourceKey ControlForegroundInfoColorKey;

        /// <summary>
        /// Glyph keys for three states: normal, mouse-over and disabled. Separate scroll-bar, menu
        /// and dock-manager variants come later, and those variants also add a pressed state.
        /// </summary>
        public static readonly ComponentResourceKey GlyphNormalForegroundColorKey;

        public static readonly ComponentResourceKey GlyphMouseOverForegroundColorKey;

        public static readonly ComponentResourceKey GlyphDisabledForegroundColorKey;

        /// <summary>
        /// The Button color keys list foreground for normal and disabled, then background, inner
        /// background and outer border for the normal, mouse-over, pressed, focused, checked and
        /// disabled states. That makes 2 + 6 × 3 = 20 keys, as declared from here through
        /// ButtonDisabledOuterBorderColorKey.
        /// </summary>
        public static readonly ComponentResourceKey ButtonNormalForegroundColorKey;

        public static readonly ComponentResourceKey ButtonDisabledForegroundColorKey;

        public static readonly ComponentResourceKey ButtonNormalBackgroundColorKey;

        /// <summary>
        /// The "InnerBackground" color keys pair by name with the "InnerBorder" keys below, such as
        /// ButtonNormalInnerBorderKey, not with an "InnerBackground" key. Anyone writing the
        /// matching dictionary entries must follow the ids exactly as spelled.
        /// </summary>
        public static readonly ComponentResourceKey ButtonNormalInnerBackgroundColorKey;

        public static readonly ComponentResourceKey ButtonNormalOuterBorderColorKey;

        public static readonly ComponentResourceKey ButtonMouseOverBackgroundColorKey;

        public static readonly ComponentResourceKey ButtonMouseOverInnerBackgroundColorKey;

        public static readonly ComponentResourceKey ButtonMouseOverOuterBorderColorKey;

        public static readonly ComponentResourceKey ButtonPressedBackgroundColorKey;

        public static readonly ComponentResourceKey ButtonPressedInnerBackgroundColorKey;

        public static readonly ComponentResourceKey ButtonPressedOuterBorderColorKey;

        public static readonly ComponentResourceKey ButtonFocusedBackgroundColorKey;

        public static readonly ComponentResourceKey ButtonFocusedInnerBackgroundColorKey;

        public static readonly ComponentResourceKey ButtonFocusedOuterBorderColorKey;

        /// <summary>
        /// The checked state exists only in the Button and related families. The Control, Menu and
        /// Expander groups in this class have no checked keys.
        /// </summary>
        public static readonly ComponentResourceKey ButtonCheckedBackgroundColorKey;

        public static readonly ComponentResourceKey ButtonCheckedInnerBackgroundColorKey;

        public static readonly ComponentResourceKey ButtonCheckedOuterBorderColorKey;

        public static readonly ComponentResourceKey ButtonDisabledBackgroundColorKey;

        public static readonly ComponentResourceKey ButtonDisabledInnerBackgroundColorKey;

        public static readonly ComponentResourceKey ButtonDisabledOuterBorderColorKey;

        /// <summary>
        /// Scroll-bar glyph color keys for four states: normal, pressed, mouse-over and disabled.
        /// Their brush-named partners follow the plain Glyph brush keys further down.
        /// </summary>
        public static readonly ComponentResourceKey GlyphNormalForegroundScrollBarColorKey;

        public static readonly ComponentResourceKey GlyphPressedForegroundScrollBarColorKey;

        public static readonly ComponentResourceKey GlyphMouseOverForegroundScrollBarColorKey;

        public static readonly ComponentResourceKey GlyphDisabledForegroundScrollBarColorKey;

        /// <summary>
        /// The two main-window background color keys differ only by the digit 2 in their names and
        /// ids. They are still fully separate keys, so "MainWindowBackgroundColorKey" and
        /// "MainWindowBackgroundColor2Key" never match each other in a lookup.
        /// </summary>
        public static readonly ComponentResourceKey MainWindowBackgroundColorKey;

        public static readonly ComponentResourceKey MainWindowBackgroundColor2Key;

        /// <summary>
        /// Check-box keys: one glyph color, then a normal background color and a normal border
        /// color. Further down, the brush-named side has GlyphCheckBoxKey and a single
        /// CheckBoxNormalKey with no background/border split.
        /// </summary>
        public static readonly ComponentResourceKey GlyphCheckBoxColorKey;

        public static readonly ComponentResourceKey CheckBoxNormalBackgroundColorKey;

        public static readonly ComponentResourceKey CheckBoxNormalBorderColorKey;

        /// <summary>
        /// From here through GlyphDisabledForegroundScrollBarKey, the names drop "Color" and mirror
        /// the color keys above. Medium and dark become MediumBackground and DarkBackground. A
        /// lookup here resolves only against entries registered under these exact ids, never
        /// against the Color-named ones.
        /// </summary>
        public static readonly ComponentResourceKey ControlNormalBackgroundKey;

        public static readonly ComponentResourceKey ControlMediumBackgroundKey;

        public static readonly ComponentResourceKey ControlDarkBackgroundKey;

        public static readonly ComponentResourceKey ControlNormalBorderKey;

        public static readonly ComponentResourceKey ControlMouseOverBackgroundKey;

        public static readonly ComponentResourceKey ControlMouseOverBorderKey;

        /// <summary>
        /// In this group the selected border key comes before the selected background key, the
        /// reverse of the color group above. Declaration order has no effect on lookup, since each
        /// key is matched only by its id.
        /// </summary>
        public static readonly ComponentResourceKey ControlSelectedBorderKey;

        public static readonly ComponentResourceKey ControlSelectedBackgroundKey;

        public static readonly ComponentResourceKey ControlFocusedBackgroundKey;

        public static readonly ComponentResourceKey ControlFocusedBorderKey;

        public static readonly ComponentResourceKey ControlDisabledBackgroundKey;

        public static readonly ComponentResourceKey ControlDisabledBorderKey;

        /// <summary>
        /// Brush-named counterparts of the six ControlForeground color keys, in the same order:
        /// normal, disabled, OK, error, warning, info.
        /// </summary>
        public static readonly ComponentResourceKey ControlForegroundNormalKey;

        public static readonly ComponentResourceKey ControlForegroundDisabledKey;

        public static readonly ComponentResourceKey ControlForegroundOKKey;

        public static readonly ComponentResourceKey ControlForegroundErrorKey;

        public static readonly ComponentResourceKey ControlForegroundWarningKey;

        public static readonly ComponentResourceKey ControlForegroundInfoKey;

        /// <summary>
        /// The Button brush-named keys mirror the color set, but each state uses OuterBorder,
        /// InnerBorder and Background. The normal state lists OuterBorder first, while the checked
        /// state lists Background first. Order carries no meaning: each key stands alone.
        /// </summary>
        public static readonly ComponentResourceKey ButtonNormalForegroundKey;

        public static readonly ComponentResourceKey ButtonDisabledForegroundKey;

        public static readonly ComponentResourceKey ButtonNormalOuterBorderKey;

        public static readonly ComponentResourceKey ButtonNormalInnerBorderKey;

        public static readonly ComponentResourceKey ButtonNormalBackgroundKey;

        public static readonly ComponentResourceKey ButtonMouseOverBackgroundKey;

        public static readonly ComponentResourceKey ButtonMouseOverOuterBorderKey;

        public static readonly ComponentResourceKey ButtonMouseOverInnerBorderKey;

        public static readonly ComponentResourceKey ButtonPressedOuterBorderKey;

        public static readonly ComponentResourceKey ButtonPressedInnerBorderKey;

        public static readonly ComponentResourceKey ButtonPressedBackgroundKey;

        public static readonly ComponentResourceKey ButtonFocusedOuterBorderKey;

        public static readonly ComponentResourceKey ButtonFocusedInnerBorderKey;

        public static readonly ComponentResourceKey ButtonFocusedBackgroundKey;

        public static readonly ComponentResourceKey ButtonCheckedBackgroundKey;

        public static readonly ComponentResourceKey ButtonCheckedOuterBorderKey;

        public static readonly ComponentResourceKey ButtonCheckedInnerBorderKey;

        public static readonly ComponentResourceKey ButtonDisabledOuterBorderKey;

        public static readonly ComponentResourceKey ButtonDisabledInnerBorderKey;

        public static readonly ComponentResourceKey ButtonDisabledBackgroundKey;

        /// <summary>
        /// A single brush-named main-window key sits against the two color keys above. No
        /// brush-named key carries the digit 2.
        /// </summary>
        public static readonly ComponentResourceKey MainWindowBackgroundKey;

        /// <summary>
        /// Brush-named glyph keys for normal, mouse-over and disabled, followed by four scroll-bar
        /// variants that also include a pressed state.
        /// </summary>
        public static readonly ComponentResourceKey GlyphNormalForegroundKey;

        public static readonly ComponentResourceKey GlyphMouseOverForegroundKey;

        public static readonly ComponentResourceKey GlyphDisabledForegroundKey;

        public static readonly ComponentResourceKey GlyphNormalForegroundScrollBarKey;

        public static readonly ComponentResourceKey GlyphPressedForegroundScrollBarKey;

        public static readonly ComponentResourceKey GlyphMouseOverForegroundScrollBarKey;

        public static readonly ComponentResourceKey GlyphDisabledForegroundScrollBarKey;

        /// <summary>
        /// Two progress-bar keys. Their ids are spelled "BrushTrackProgressBarKey" and
        /// "IndeterminateBrushProgressbarKey", with different letter case in "ProgressBar" and
        /// "Progressbar". Ids compare case-sensitively, so XAML references must copy each one
        /// exactly.
        /// </summary>
        public static readonly ComponentResourceKey BrushTrackProgressBarKey;

        public static readonly ComponentResourceKey IndeterminateBrushProgressbarKey;

        /// <summary>
        /// Expander color keys: one glyph color, then background colors for the normal, mouse-over,
        /// pressed and focused states. Unlike the Button group, no Expander border colors or
        /// disabled background color are declared.
        /// </summary>
        public static readonly ComponentResourceKey ExpanderGlyphNormalColorKey;

        public static readonly ComponentResourceKey ExpanderNormalBackgroundColorKey;

        public static readonly ComponentResourceKey ExpanderMouseOverBackgroundColorKey;

        public static readonly ComponentResourceKey ExpanderPressedBackgroundColorKey;

        public static readonly ComponentResourceKey ExpanderFocusedBackgroundColorKey;

        /// <summary>
        /// The Expander brush-named keys give a glyph key, then OuterBorder, InnerBorder and
        /// Background per state for normal, mouse-over, pressed and focused. The disabled state has
        /// only two keys, and their word order differs: DisabledOuterBorder but
        /// InnerBorderDisabled.
        /// </summary>
        public static readonly ComponentResourceKey ExpanderGlyphNormalKey;

        public static readonly ComponentResourceKey ExpanderNormalOuterBorderKey;

        public static readonly ComponentResourceKey ExpanderNormalInnerBorderKey;

        public static readonly ComponentResourceKey ExpanderNormalBackgroundKey;

        public static readonly ComponentResourceKey ExpanderMouseOverBackgroundKey;

        public static readonly ComponentResourceKey ExpanderMouseOverOuterBorderKey;

        public static readonly ComponentResourceKey ExpanderMouseOverInnerBorderKey;

        public static readonly ComponentResourceKey ExpanderPressedOuterBorderKey;

        public static readonly ComponentResourceKey ExpanderPressedInnerBorderKey;

        public static readonly ComponentResourceKey ExpanderPressedBackgroundKey;

        public static readonly ComponentResourceKey ExpanderFocusedOuterBorderKey;

        public static readonly ComponentResourceKey ExpanderFocusedInnerBorderKey;

        public static readonly ComponentResourceKey ExpanderFocusedBackgroundKey;

        public static readonly ComponentResourceKey ExpanderDisabledOuterBorderKey;

        /// <summary>
        /// The id string is "ExpanderInnerBorderDisabledKey", with Disabled last. A dictionary
        /// entry named in the usual state-first pattern would not match it.
        /// </summary>
        public static readonly ComponentResourceKey ExpanderInnerBorderDisabledKey;

        /// <summary>
        /// ControlHeader color keys: one normal foreground, then background and border for five
        /// states: normal, mouse-over, pressed, focused and disabled. The foreground key and its id
        /// are spelled "Foregrount", and any XAML that references the key by id must use the same
        /// spelling.
        /// </summary>
        public static readonly ComponentResourceKey ControlHeaderNormalForegrountColorKey;

        public static readonly ComponentResourceKey ControlHeaderNormalBackgroundColorKey;

        public static readonly ComponentResourceKey ControlHeaderNormalBorderColorKey;

        public static readonly ComponentResourceKey ControlHeaderMouseOverBackgroundColorKey;

        public static readonly ComponentResourceKey ControlHeaderMouseOverBorderColorKey;

        public static readonly ComponentResourceKey ControlHeaderPressedBackgroundColorKey;

        public static readonly ComponentResourceKey ControlHeaderPressedBorderColorKey;

        public static readonly ComponentResourceKey ControlHeaderFocusedBackgroundColorKey;

        public static readonly ComponentResourceKey ControlHeaderFocusedBorderColorKey;

        public static readonly ComponentResourceKey ControlHeaderDisabledBackgroundColorKey;

        public static readonly ComponentResourceKey ControlHeaderDisabledBorderColorKey;

        /// <summary>
        /// The brush-named ControlHeader keys mirror the eleven color keys above one for one. The
        /// first one keeps the "Foregrount" spelling in both the field name and the id.
        /// </summary>
        public static readonly ComponentResourceKey ControlHeaderNormalForegrountKey;

        public static readonly ComponentResourceKey ControlHeaderNormalBackgroundKey;

        public static readonly ComponentResourceKey ControlHeaderNormalBorderKey;

        public static readonly ComponentResourceKey ControlHeaderMouseOverBackgroundKey;

        public static readonly ComponentResourceKey ControlHeaderMouseOverBorderKey;

        public static readonly ComponentResourceKey ControlHeaderPressedBackgroundKey;

        public static readonly ComponentResourceKey ControlHeaderPressedBorderKey;

        public static readonly ComponentResourceKey ControlHeaderFocusedBackgroundKey;

        public static readonly ComponentResourceKey ControlHeaderFocusedBorderKey;

        public static readonly ComponentResourceKey ControlHeaderDisabledBackgroundKey;

        public static readonly ComponentResourceKey ControlHeaderDisabledBorderKey;

        /// <summary>
        /// Menu color keys. There are five foreground states (normal, mouse-over, pressed, focused,
        /// disabled) and one icon background. Then come background and border for the same five
        /// states, plus a separator border.
        /// </summary>
        public static readonly ComponentResourceKey MenuForegroundNormalColorKey;

        public static readonly ComponentResourceKey MenuForegroundMouseOverColorKey;

        public static readonly ComponentResourceKey MenuForegroundPressedColorKey;

        public static readonly ComponentResourceKey MenuForegroundFocusedColorKey;

        public static readonly ComponentResourceKey MenuForegroundDisabledColorKey;

        public static readonly ComponentResourceKey MenuIconBackgroundColorKey;

        public static readonly ComponentResourceKey MenuNormalBackgroundColorKey;

        public static readonly ComponentResourceKey MenuNormalBorderColorKey;

        public static readonly ComponentResourceKey MenuMouseOverBackgroundColorKey;

        public static readonly ComponentResourceKey MenuMouseOverBorderColorKey;

        public static readonly ComponentResourceKey MenuPressedBackgroundColorKey;

        public static readonly ComponentResourceKey MenuPressedBorderColorKey;

        public static readonly ComponentResourceKey MenuFocusedBackgroundColorKey;

        public static readonly ComponentResourceKey MenuFocusedBorderColorKey;

        public static readonly ComponentResourceKey MenuDisabledBackgroundColorKey;

        public static readonly ComponentResourceKey MenuDisabledBorderColorKey;

        public static readonly ComponentResourceKey MenuSeparatorBorderColorKey;

        /// <summary>
        /// Five menu glyph color keys: normal, pressed, mouse-over, disabled and a splitter glyph.
        /// </summary>
        public static readonly ComponentResourceKey GlyphNormalMenuColorKey;

        public static readonly ComponentResourceKey GlyphPressedMenuColorKey;

        public static readonly ComponentResourceKey GlyphMouseOverMenuColorKey;

        public static readonly ComponentResourceKey GlyphDisabledMenuColorKey;

        public static readonly ComponentResourceKey GlyphSplitterMenuColorKey;

        /// <summary>
        /// Brush-named counterparts of the Menu color keys, in the same order: five foregrounds,
        /// icon background, five background/border pairs, then the separator border.
        /// </summary>
        public static readonly ComponentResourceKey MenuForegroundNormalKey;

        public static readonly ComponentResourceKey MenuForegroundMouseOverKey;

        public static readonly ComponentResourceKey MenuForegroundPressedKey;

        public static readonly ComponentResourceKey MenuForegroundFocusedKey;

        public static readonly ComponentResourceKey MenuForegroundDisabledKey;

        public static readonly ComponentResourceKey MenuIconBackgroundKey;

        public static readonly ComponentResourceKey MenuNormalBackgroundKey;

        public static readonly ComponentResourceKey MenuNormalBorderKey;

        public static readonly ComponentResourceKey MenuMouseOverBackgroundKey;

        public static readonly ComponentResourceKey MenuMouseOverBorderKey;

        public static readonly ComponentResourceKey MenuPressedBackgroundKey;

        public static readonly ComponentResourceKey MenuPressedBorderKey;

        public static readonly ComponentResourceKey MenuFocusedBackgroundKey;

        public static readonly ComponentResourceKey MenuFocusedBorderKey;

        public static readonly ComponentResourceKey MenuDisabledBackgroundKey;

        public static readonly ComponentResourceKey MenuDisabledBorderKey;

        public static readonly ComponentResourceKey MenuSeparatorBorderKey;

        /// <summary>
        /// Brush-named menu glyph keys. This set has four keys: normal, pressed, mouse-over and
        /// splitter.
        /// </summary>
        public static readonly ComponentResourceKey GlyphNormalMenuKey;

        public static readonly ComponentResourceKey GlyphPressedMenuKey;

        public static readonly ComponentResourceKey GlyphMouseOverMenuKey;

        public static readonly ComponentResourceKey GlyphSplitterMenuKey;

        /// <summary>
        /// DockManager color keys. Title foreground comes in four states: normal, mouse-over,
        /// selected and disabled. Then come a highlight background and border, title background and
        /// border for normal, mouse-over, pressed, focused and disabled, an overall background and
        /// border, and four glyph states.
        /// </summary>
        public static readonly ComponentResourceKey DockManagerTitleForegroundNormalColorKey;

        public static readonly ComponentResourceKey DockManagerTitleForegroundMouseOverColorKey;

        public static readonly ComponentResourceKey DockManagerTitleForegroundSelectedColorKey;

        public static readonly ComponentResourceKey DockManagerTitleForegroundDisabledColorKey;

        public static readonly ComponentResourceKey DockManagerHighlightBackgroundColorKey;

        public static readonly ComponentResourceKey DockManagerHighlightBorderColorKey;

        public static readonly ComponentResourceKey DockManagerTitleNormalBackgroundColorKey;

        public static readonly ComponentResourceKey DockManagerTitleNormalBorderColorKey;

        public static readonly ComponentResourceKey DockManagerTitleMouseOverBackgroundColorKey;

        public static readonly ComponentResourceKey DockManagerTitleMouseOverBorderColorKey;

        public static readonly ComponentResourceKey DockManagerTitlePressedBackgroundColorKey;

        public static readonly ComponentResourceKey DockManagerTitlePressedBorderColorKey;

        public static readonly ComponentResourceKey DockManagerTitleFocusedBackgroundColorKey;

        public static readonly ComponentResourceKey DockManagerTitleFocusedBorderColorKey;

        public static readonly ComponentResourceKey DockManagerTitleDisabledBackgroundColorKey;

        public static readonly ComponentResourceKey DockManagerTitleDisabledBorderColorKey;

        public static readonly ComponentResourceKey DockManagerBackgroundColorKey;

        public static readonly ComponentResourceKey DockManagerBorderColorKey;

        /// <summary>
        /// DockManager glyph color keys put the state before the family name
        /// (GlyphNormalDockManager...), the same pattern the menu glyph keys use.
        /// </summary>
        public static readonly ComponentResourceKey GlyphNormalDockManagerColorKey;

        public static readonly ComponentResourceKey GlyphPressedDockManagerColorKey;

        public static readonly ComponentResourceKey GlyphMouseOverDockManagerColorKey;

        public static readonly ComponentResourceKey GlyphDisabledDockManagerColorKey;

        /// <summary>
        /// Brush-named DockManager keys mirror the 22 color keys above in the same order, from
        /// title foreground through the disabled glyph.
        /// </summary>
        public static readonly ComponentResourceKey DockManagerTitleForegroundNormalKey;

        public static readonly ComponentResourceKey DockManagerTitleForegroundMouseOverKey;

        public static readonly ComponentResourceKey DockManagerTitleForegroundSelectedKey;

        public static readonly ComponentResourceKey DockManagerTitleForegroundDisabledKey;

        public static readonly ComponentResourceKey DockManagerHighlightBackgroundKey;

        public static readonly ComponentResourceKey DockManagerHighlightBorderKey;

        public static readonly ComponentResourceKey DockManagerTitleNormalBackgroundKey;

        public static readonly ComponentResourceKey DockManagerTitleNormalBorderKey;

        public static readonly ComponentResourceKey DockManagerTitleMouseOverBackgroundKey;

        public static readonly ComponentResourceKey DockManagerTitleMouseOverBorderKey;

        public static readonly ComponentResourceKey DockManagerTitlePressedBackgroundKey;

        public static readonly ComponentResourceKey DockManagerTitlePressedBorderKey;

        public static readonly ComponentResourceKey DockManagerTitleFocusedBackgroundKey;

        public static readonly ComponentResourceKey DockManagerTitleFocusedBorderKey;

        public static readonly ComponentResourceKey DockManagerTitleDisabledBackgroundKey;

        public static readonly ComponentResourceKey DockManagerTitleDisabledBorderKey;

        public static readonly ComponentResourceKey DockManagerBackgroundKey;

        public static readonly ComponentResourceKey DockManagerBorderKey;

        public static readonly ComponentResourceKey GlyphNormalDockManagerKey;

        public static readonly ComponentResourceKey GlyphPressedDockManagerKey;

        public static readonly ComponentResourceKey GlyphMouseOverDockManagerKey;

        public static readonly ComponentResourceKey GlyphDisabledDockManagerKey;

        /// <summary>
        /// TextBox validation color keys for two situations: background and border in each. The ids
        /// spell "Grop", so a lookup must use "TextBoxValidGropSelectedBackgroundColorKey" as
        /// written.
        /// </summary>
        public static readonly ComponentResourceKey TextBoxValidGropSelectedBackgroundColorKey;

        public static readonly ComponentResourceKey TextBoxValidGropSelectedBorderColorKey;

        public static readonly ComponentResourceKey TextBoxValidNotValidBackgroundColorKey;

        public static readonly ComponentResourceKey TextBoxValidNotValidBorderColorKey;

        /// <summary>
        /// Brush-named partners of the four validation color keys. They keep the "Grop" spelling in
        /// every id.
        /// </summary>
        public static readonly ComponentResourceKey TextBoxValidGropSelectedBackgroundKey;

        public static readonly ComponentResourceKey TextBoxValidGropSelectedBorderKey;

        public static readonly ComponentResourceKey TextBoxValidNotValidBackgroundKey;

        public static readonly ComponentResourceKey TextBoxValidNotValidBorderKey;

        /// <summary>
        /// DigitalIO color keys: background and border for a blinking state and an on state. No key
        /// is declared for an off state.
        /// </summary>
        public static readonly ComponentResourceKey DigitalIOBlinkingBackgroundColorKey;

        public static readonly ComponentResourceKey DigitalIOBlinkingBorderColorKey;

        public static readonly ComponentResourceKey DigitalIOOnBackgroundColorKey;

        public static readonly ComponentResourceKey DigitalIOOnBorderColorKey;

        /// <summary>
        /// Brush-named partners of the four DigitalIO color keys, in the same order.
        /// </summary>
        public static readonly ComponentResourceKey DigitalIOBlinkingBackgroundKey;

        public static readonly ComponentResourceKey DigitalIOBlinkingBorderKey;

        public static readonly ComponentResourceKey DigitalIOOnBackgroundKey;

        public static readonly ComponentResourceKey DigitalIOOnBorderKey;

        /// <summary>
        /// Window keys. Two are color-named (border and inactive background). Of the other two, the
        /// border key ends in "BrushKey" rather than the plain "Key" the other brush-named keys
        /// use.
        /// </summary>
        public static readonly ComponentResourceKey WindowBorderColorKey;

        public static readonly ComponentResourceKey WindowInactiveBackgroundColorKey;

        public static readonly ComponentResourceKey WindowBorderBrushKey;

        public static readonly ComponentResourceKey WindowInactiveBackgroundKey;

        /// <summary>
        /// Device color keys: background, border and foreground for a title area, then the same
        /// three for the body.
        /// </summary>
        public static readonly ComponentResourceKey DeviceTitleBackgroundColorKey;

        public static readonly ComponentResourceKey DeviceTitleBorderColorKey;

        public static readonly ComponentResourceKey DeviceTitleForegroundColorKey;

        public static readonly ComponentResourceKey DeviceBackgroundColorKey;

        public static readonly ComponentResourceKey DeviceBorderColorKey;

        public static readonly ComponentResourceKey DeviceForegroundColorKey;

        /// <summary>
        /// Brush-named Device keys, in the same order as the six color keys above.
        /// </summary>
        public static readonly ComponentResourceKey DeviceTitleBackgroundKey;

        public static readonly ComponentResourceKey DeviceTitleBorderKey;

        public static readonly ComponentResourceKey DeviceTitleForegroundKey;

        public static readonly ComponentResourceKey DeviceBackgroundKey;

        public static readonly ComponentResourceKey DeviceBorderKey;

        public static readonly ComponentResourceKey DeviceForegroundKey;

        /// <summary>
        /// TextBox focused-state keys for validation, declared apart from the other TextBox keys
        /// but following the same color-then-brush pairing.
        /// </summary>
        public static readonly ComponentResourceKey TextBoxValidFocusedBackgroundColorKey;

        public static readonly ComponentResourceKey TextBoxValidFocusedBorderColorKey;

        public static readonly ComponentResourceKey TextBoxValidFocusedBackgroundKey;

        public static readonly ComponentResourceKey TextBoxValidFocusedBorderKey;

        /// <summary>
        /// Brush-named check-box keys. There is one glyph key and one normal key, against three
        /// check-box color keys earlier.
        /// </summary>
        public static readonly ComponentResourceKey GlyphCheckBoxKey;

        public static readonly ComponentResourceKey CheckBoxNormalKey;

        /// <summary>
        /// Pin-button glyph keys for the selected state. There are two numbered color keys and one
        /// brush-named key, so a single brush-named key stands beside two color keys.
        /// </summary>
        public static readonly ComponentResourceKey GlyphPinButtonSelectedColor1Key;

        public static readonly ComponentResourceKey GlyphPinButtonSelectedColor2Key;

        public static readonly ComponentResourceKey GlyphPinButtonSelectedKey;

        /// <summary>
        /// The private constructor stops code outside the class from creating instances. Because
        /// the class cannot be built as a XAML element either, its keys are used only through the
        /// static fields.
        /// </summary>
        private ResourceKeys()
        {
        }

        /// <summary>
        /// The static constructor runs once, before the first access to any field of ResourceKeys,
        /// and the runtime serializes it across threads. So no caller can see a field still null.
        /// Each statement builds a new ComponentResourceKey and touches no other field, so the
        /// statements can be reordered or extended without affecting one another.
        /// </summary>
        static ResourceKeys()
        {
            // Every key here uses typeof(ResourceKeys) as its target type, and that type's
            // assembly is where theme dictionaries are searched for it. For example, a XAML entry
            // keyed with ComponentResourceKey TypeInTargetAssembly set to this type and ResourceId
            // "BaseFontsSizeKey" equals this field, because both the type and the id string match.
            // Changing either one breaks that match.
            ResourceKeys.BaseFontsSizeKey = new ComponentResourceKey(typeof(ResourceKeys), "BaseFontsSizeKey");
            // Ids are compared as ordinary strings, so case matters. An entry registered under
            // "controlLightColorKey" would not be found through this field.
            ResourceKeys.ControlLightColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlLightColorKey");
            ResourceKeys.ControlMediumColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlMediumColorKey");
            ResourceKeys.ControlDarkColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlDarkColorKey");
            ResourceKeys.ControlNormalBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlNormalBorderColorKey");
            ResourceKeys.ControlMouseOverBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlMouseOverBorderColorKey");
            ResourceKeys.ControlMouseOverBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlMouseOverBackgroundColorKey");
            ResourceKeys.ControlSelectedBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlSelectedBackgroundColorKey");
            ResourceKeys.ControlSelectedBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlSelectedBorderColorKey");
            ResourceKeys.ControlFocusedBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlFocusedBackgroundColorKey");
            ResourceKeys.ControlFocusedBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlFocusedBorderColorKey");
            ResourceKeys.ControlDisabledBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlDisabledBackgroundColorKey");
            ResourceKeys.ControlDisabledBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlDisabledBorderColorKey");
            ResourceKeys.ControlForegroundNormalColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlForegroundNormalColorKey");
            ResourceKeys.ControlForegroundDisabledColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlForegroundDisabledColorKey");
            ResourceKeys.ControlForegroundOKColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlForegroundOKColorKey");
            ResourceKeys.ControlForegroundErrorColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlForegroundErrorColorKey");
            ResourceKeys.ControlForegroundWarningColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlForegroundWarningColorKey");
            ResourceKeys.ControlForegroundInfoColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlForegroundInfoColorKey");
            ResourceKeys.GlyphNormalForegroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphNormalForegroundColorKey");
            ResourceKeys.GlyphMouseOverForegroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphMouseOverForegroundColorKey");
            ResourceKeys.GlyphDisabledForegroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphDisabledForegroundColorKey");
            ResourceKeys.ButtonNormalForegroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonNormalForegroundColorKey");
            ResourceKeys.ButtonDisabledForegroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonDisabledForegroundColorKey");
            ResourceKeys.ButtonNormalBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonNormalBackgroundColorKey");
            ResourceKeys.ButtonNormalInnerBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonNormalInnerBackgroundColorKey");
            ResourceKeys.ButtonNormalOuterBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonNormalOuterBorderColorKey");
            ResourceKeys.ButtonMouseOverBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonMouseOverBackgroundColorKey");
            ResourceKeys.ButtonMouseOverInnerBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonMouseOverInnerBackgroundColorKey");
            ResourceKeys.ButtonMouseOverOuterBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonMouseOverOuterBorderColorKey");
            ResourceKeys.ButtonPressedBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonPressedBackgroundColorKey");
            ResourceKeys.ButtonPressedInnerBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonPressedInnerBackgroundColorKey");
            ResourceKeys.ButtonPressedOuterBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonPressedOuterBorderColorKey");
            ResourceKeys.ButtonFocusedBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonFocusedBackgroundColorKey");
            ResourceKeys.ButtonFocusedInnerBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonFocusedInnerBackgroundColorKey");
            ResourceKeys.ButtonFocusedOuterBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonFocusedOuterBorderColorKey");
            ResourceKeys.ButtonCheckedBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonCheckedBackgroundColorKey");
            ResourceKeys.ButtonCheckedInnerBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonCheckedInnerBackgroundColorKey");
            ResourceKeys.ButtonCheckedOuterBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonCheckedOuterBorderColorKey");
            ResourceKeys.ButtonDisabledBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonDisabledBackgroundColorKey");
            ResourceKeys.ButtonDisabledInnerBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonDisabledInnerBackgroundColorKey");
            ResourceKeys.ButtonDisabledOuterBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonDisabledOuterBorderColorKey");
            ResourceKeys.GlyphNormalForegroundScrollBarColorKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphNormalForegroundScrollBarColorKey");
            ResourceKeys.GlyphPressedForegroundScrollBarColorKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphPressedForegroundScrollBarColorKey");
            ResourceKeys.GlyphMouseOverForegroundScrollBarColorKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphMouseOverForegroundScrollBarColorKey");
            ResourceKeys.GlyphDisabledForegroundScrollBarColorKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphDisabledForegroundScrollBarColorKey");
            // The id strings of these two keys differ only by the digit 2, yet they are unequal
            // keys with separate entries.
            ResourceKeys.MainWindowBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "MainWindowBackgroundColorKey");
            ResourceKeys.MainWindowBackgroundColor2Key = new ComponentResourceKey(typeof(ResourceKeys), "MainWindowBackgroundColor2Key");
            ResourceKeys.GlyphCheckBoxColorKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphCheckBoxColorKey");
            ResourceKeys.CheckBoxNormalBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "CheckBoxNormalBackgroundColorKey");
            ResourceKeys.CheckBoxNormalBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "CheckBoxNormalBorderColorKey");
            // This assignment opens the brush-named half. The field names and ids here drop
            // "Color", so "ControlNormalBackgroundKey" and "ControlNormalBorderColorKey" are
            // looked up independently.
            ResourceKeys.ControlNormalBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlNormalBackgroundKey");
            ResourceKeys.ControlMediumBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlMediumBackgroundKey");
            ResourceKeys.ControlDarkBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlDarkBackgroundKey");
            ResourceKeys.ControlNormalBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlNormalBorderKey");
            ResourceKeys.ControlMouseOverBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlMouseOverBackgroundKey");
            ResourceKeys.ControlMouseOverBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlMouseOverBorderKey");
            ResourceKeys.ControlSelectedBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlSelectedBorderKey");
            ResourceKeys.ControlSelectedBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlSelectedBackgroundKey");
            ResourceKeys.ControlFocusedBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlFocusedBackgroundKey");
            ResourceKeys.ControlFocusedBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlFocusedBorderKey");
            ResourceKeys.ControlDisabledBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlDisabledBackgroundKey");
            ResourceKeys.ControlDisabledBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlDisabledBorderKey");
            ResourceKeys.ControlForegroundNormalKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlForegroundNormalKey");
            ResourceKeys.ControlForegroundDisabledKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlForegroundDisabledKey");
            ResourceKeys.ControlForegroundOKKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlForegroundOKKey");
            ResourceKeys.ControlForegroundErrorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlForegroundErrorKey");
            ResourceKeys.ControlForegroundWarningKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlForegroundWarningKey");
            ResourceKeys.ControlForegroundInfoKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlForegroundInfoKey");
            ResourceKeys.ButtonNormalForegroundKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonNormalForegroundKey");
            ResourceKeys.ButtonDisabledForegroundKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonDisabledForegroundKey");
            ResourceKeys.ButtonNormalOuterBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonNormalOuterBorderKey");
            ResourceKeys.ButtonNormalInnerBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonNormalInnerBorderKey");
            ResourceKeys.ButtonNormalBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonNormalBackgroundKey");
            ResourceKeys.ButtonMouseOverBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonMouseOverBackgroundKey");
            ResourceKeys.ButtonMouseOverOuterBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonMouseOverOuterBorderKey");
            ResourceKeys.ButtonMouseOverInnerBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonMouseOverInnerBorderKey");
            ResourceKeys.ButtonPressedOuterBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonPressedOuterBorderKey");
            ResourceKeys.ButtonPressedInnerBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonPressedInnerBorderKey");
            ResourceKeys.ButtonPressedBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonPressedBackgroundKey");
            ResourceKeys.ButtonFocusedOuterBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonFocusedOuterBorderKey");
            ResourceKeys.ButtonFocusedInnerBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonFocusedInnerBorderKey");
            ResourceKeys.ButtonFocusedBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonFocusedBackgroundKey");
            ResourceKeys.ButtonCheckedBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonCheckedBackgroundKey");
            ResourceKeys.ButtonCheckedOuterBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonCheckedOuterBorderKey");
            ResourceKeys.ButtonCheckedInnerBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonCheckedInnerBorderKey");
            ResourceKeys.ButtonDisabledOuterBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonDisabledOuterBorderKey");
            ResourceKeys.ButtonDisabledInnerBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonDisabledInnerBorderKey");
            ResourceKeys.ButtonDisabledBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "ButtonDisabledBackgroundKey");
            ResourceKeys.MainWindowBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "MainWindowBackgroundKey");
            ResourceKeys.GlyphNormalForegroundKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphNormalForegroundKey");
            ResourceKeys.GlyphMouseOverForegroundKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphMouseOverForegroundKey");
            ResourceKeys.GlyphDisabledForegroundKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphDisabledForegroundKey");
            ResourceKeys.GlyphNormalForegroundScrollBarKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphNormalForegroundScrollBarKey");
            ResourceKeys.GlyphPressedForegroundScrollBarKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphPressedForegroundScrollBarKey");
            ResourceKeys.GlyphMouseOverForegroundScrollBarKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphMouseOverForegroundScrollBarKey");
            ResourceKeys.GlyphDisabledForegroundScrollBarKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphDisabledForegroundScrollBarKey");
            ResourceKeys.BrushTrackProgressBarKey = new ComponentResourceKey(typeof(ResourceKeys), "BrushTrackProgressBarKey");
            // The id keeps the lowercase "bar" in "Progressbar". Giving it the casing of the line
            // above would stop it from matching entries that already use this spelling.
            ResourceKeys.IndeterminateBrushProgressbarKey = new ComponentResourceKey(typeof(ResourceKeys), "IndeterminateBrushProgressbarKey");
            ResourceKeys.ExpanderGlyphNormalColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ExpanderGlyphNormalColorKey");
            ResourceKeys.ExpanderNormalBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ExpanderNormalBackgroundColorKey");
            ResourceKeys.ExpanderMouseOverBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ExpanderMouseOverBackgroundColorKey");
            ResourceKeys.ExpanderPressedBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ExpanderPressedBackgroundColorKey");
            ResourceKeys.ExpanderFocusedBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ExpanderFocusedBackgroundColorKey");
            ResourceKeys.ExpanderGlyphNormalKey = new ComponentResourceKey(typeof(ResourceKeys), "ExpanderGlyphNormalKey");
            ResourceKeys.ExpanderNormalOuterBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ExpanderNormalOuterBorderKey");
            ResourceKeys.ExpanderNormalInnerBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ExpanderNormalInnerBorderKey");
            ResourceKeys.ExpanderNormalBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "ExpanderNormalBackgroundKey");
            ResourceKeys.ExpanderMouseOverBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "ExpanderMouseOverBackgroundKey");
            ResourceKeys.ExpanderMouseOverOuterBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ExpanderMouseOverOuterBorderKey");
            ResourceKeys.ExpanderMouseOverInnerBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ExpanderMouseOverInnerBorderKey");
            ResourceKeys.ExpanderPressedOuterBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ExpanderPressedOuterBorderKey");
            ResourceKeys.ExpanderPressedInnerBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ExpanderPressedInnerBorderKey");
            ResourceKeys.ExpanderPressedBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "ExpanderPressedBackgroundKey");
            ResourceKeys.ExpanderFocusedOuterBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ExpanderFocusedOuterBorderKey");
            ResourceKeys.ExpanderFocusedInnerBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ExpanderFocusedInnerBorderKey");
            ResourceKeys.ExpanderFocusedBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "ExpanderFocusedBackgroundKey");
            ResourceKeys.ExpanderDisabledOuterBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ExpanderDisabledOuterBorderKey");
            // The id puts Disabled after InnerBorder, unlike the other Expander ids, and it must
            // stay that way to keep matching the key used in dictionaries.
            ResourceKeys.ExpanderInnerBorderDisabledKey = new ComponentResourceKey(typeof(ResourceKeys), "ExpanderInnerBorderDisabledKey");
            // The id is spelled "Foregrount" to match its field. Respelling it here alone would
            // stop every existing dictionary entry under the old id from being found through this
            // field.
            ResourceKeys.ControlHeaderNormalForegrountColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlHeaderNormalForegrountColorKey");
            ResourceKeys.ControlHeaderNormalBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlHeaderNormalBackgroundColorKey");
            ResourceKeys.ControlHeaderNormalBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlHeaderNormalBorderColorKey");
            ResourceKeys.ControlHeaderMouseOverBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlHeaderMouseOverBackgroundColorKey");
            ResourceKeys.ControlHeaderMouseOverBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlHeaderMouseOverBorderColorKey");
            ResourceKeys.ControlHeaderPressedBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlHeaderPressedBackgroundColorKey");
            ResourceKeys.ControlHeaderPressedBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlHeaderPressedBorderColorKey");
            ResourceKeys.ControlHeaderFocusedBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlHeaderFocusedBackgroundColorKey");
            ResourceKeys.ControlHeaderFocusedBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlHeaderFocusedBorderColorKey");
            ResourceKeys.ControlHeaderDisabledBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlHeaderDisabledBackgroundColorKey");
            ResourceKeys.ControlHeaderDisabledBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlHeaderDisabledBorderColorKey");
            // The brush-named header foreground id uses the same "Foregrount" spelling as its
            // color partner.
            ResourceKeys.ControlHeaderNormalForegrountKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlHeaderNormalForegrountKey");
            ResourceKeys.ControlHeaderNormalBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlHeaderNormalBackgroundKey");
            ResourceKeys.ControlHeaderNormalBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlHeaderNormalBorderKey");
            ResourceKeys.ControlHeaderMouseOverBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlHeaderMouseOverBackgroundKey");
            ResourceKeys.ControlHeaderMouseOverBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlHeaderMouseOverBorderKey");
            ResourceKeys.ControlHeaderPressedBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlHeaderPressedBackgroundKey");
            ResourceKeys.ControlHeaderPressedBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlHeaderPressedBorderKey");
            ResourceKeys.ControlHeaderFocusedBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlHeaderFocusedBackgroundKey");
            ResourceKeys.ControlHeaderFocusedBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlHeaderFocusedBorderKey");
            ResourceKeys.ControlHeaderDisabledBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlHeaderDisabledBackgroundKey");
            ResourceKeys.ControlHeaderDisabledBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlHeaderDisabledBorderKey");
            ResourceKeys.MenuForegroundNormalColorKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuForegroundNormalColorKey");
            ResourceKeys.MenuForegroundMouseOverColorKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuForegroundMouseOverColorKey");
            ResourceKeys.MenuForegroundPressedColorKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuForegroundPressedColorKey");
            ResourceKeys.MenuForegroundFocusedColorKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuForegroundFocusedColorKey");
            ResourceKeys.MenuForegroundDisabledColorKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuForegroundDisabledColorKey");
            ResourceKeys.MenuIconBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuIconBackgroundColorKey");
            ResourceKeys.MenuNormalBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuNormalBackgroundColorKey");
            ResourceKeys.MenuNormalBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuNormalBorderColorKey");
            ResourceKeys.MenuMouseOverBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuMouseOverBackgroundColorKey");
            ResourceKeys.MenuMouseOverBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuMouseOverBorderColorKey");
            ResourceKeys.MenuPressedBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuPressedBackgroundColorKey");
            ResourceKeys.MenuPressedBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuPressedBorderColorKey");
            ResourceKeys.MenuFocusedBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuFocusedBackgroundColorKey");
            ResourceKeys.MenuFocusedBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuFocusedBorderColorKey");
            ResourceKeys.MenuDisabledBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuDisabledBackgroundColorKey");
            ResourceKeys.MenuDisabledBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuDisabledBorderColorKey");
            ResourceKeys.MenuSeparatorBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuSeparatorBorderColorKey");
            ResourceKeys.GlyphNormalMenuColorKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphNormalMenuColorKey");
            ResourceKeys.GlyphPressedMenuColorKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphPressedMenuColorKey");
            ResourceKeys.GlyphMouseOverMenuColorKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphMouseOverMenuColorKey");
            ResourceKeys.GlyphDisabledMenuColorKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphDisabledMenuColorKey");
            ResourceKeys.GlyphSplitterMenuColorKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphSplitterMenuColorKey");
            ResourceKeys.MenuForegroundNormalKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuForegroundNormalKey");
            ResourceKeys.MenuForegroundMouseOverKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuForegroundMouseOverKey");
            ResourceKeys.MenuForegroundPressedKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuForegroundPressedKey");
            ResourceKeys.MenuForegroundFocusedKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuForegroundFocusedKey");
            ResourceKeys.MenuForegroundDisabledKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuForegroundDisabledKey");
            ResourceKeys.MenuIconBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuIconBackgroundKey");
            ResourceKeys.MenuNormalBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuNormalBackgroundKey");
            ResourceKeys.MenuNormalBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuNormalBorderKey");
            ResourceKeys.MenuMouseOverBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuMouseOverBackgroundKey");
            ResourceKeys.MenuMouseOverBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuMouseOverBorderKey");
            ResourceKeys.MenuPressedBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuPressedBackgroundKey");
            ResourceKeys.MenuPressedBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuPressedBorderKey");
            ResourceKeys.MenuFocusedBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuFocusedBackgroundKey");
            ResourceKeys.MenuFocusedBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuFocusedBorderKey");
            ResourceKeys.MenuDisabledBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuDisabledBackgroundKey");
            ResourceKeys.MenuDisabledBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuDisabledBorderKey");
            ResourceKeys.MenuSeparatorBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "MenuSeparatorBorderKey");
            ResourceKeys.GlyphNormalMenuKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphNormalMenuKey");
            ResourceKeys.GlyphPressedMenuKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphPressedMenuKey");
            ResourceKeys.GlyphMouseOverMenuKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphMouseOverMenuKey");
            ResourceKeys.GlyphSplitterMenuKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphSplitterMenuKey");
            ResourceKeys.DockManagerTitleForegroundNormalColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitleForegroundNormalColorKey");
            ResourceKeys.DockManagerTitleForegroundMouseOverColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitleForegroundMouseOverColorKey");
            ResourceKeys.DockManagerTitleForegroundSelectedColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitleForegroundSelectedColorKey");
            ResourceKeys.DockManagerTitleForegroundDisabledColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitleForegroundDisabledColorKey");
            ResourceKeys.DockManagerHighlightBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerHighlightBackgroundColorKey");
            ResourceKeys.DockManagerHighlightBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerHighlightBorderColorKey");
            ResourceKeys.DockManagerTitleNormalBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitleNormalBackgroundColorKey");
            ResourceKeys.DockManagerTitleNormalBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitleNormalBorderColorKey");
            ResourceKeys.DockManagerTitleMouseOverBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitleMouseOverBackgroundColorKey");
            ResourceKeys.DockManagerTitleMouseOverBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitleMouseOverBorderColorKey");
            ResourceKeys.DockManagerTitlePressedBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitlePressedBackgroundColorKey");
            ResourceKeys.DockManagerTitlePressedBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitlePressedBorderColorKey");
            ResourceKeys.DockManagerTitleFocusedBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitleFocusedBackgroundColorKey");
            ResourceKeys.DockManagerTitleFocusedBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitleFocusedBorderColorKey");
            ResourceKeys.DockManagerTitleDisabledBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitleDisabledBackgroundColorKey");
            ResourceKeys.DockManagerTitleDisabledBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitleDisabledBorderColorKey");
            ResourceKeys.DockManagerBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerBackgroundColorKey");
            ResourceKeys.DockManagerBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerBorderColorKey");
            ResourceKeys.GlyphNormalDockManagerColorKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphNormalDockManagerColorKey");
            ResourceKeys.GlyphPressedDockManagerColorKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphPressedDockManagerColorKey");
            ResourceKeys.GlyphMouseOverDockManagerColorKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphMouseOverDockManagerColorKey");
            ResourceKeys.GlyphDisabledDockManagerColorKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphDisabledDockManagerColorKey");
            ResourceKeys.DockManagerTitleForegroundNormalKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitleForegroundNormalKey");
            ResourceKeys.DockManagerTitleForegroundMouseOverKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitleForegroundMouseOverKey");
            ResourceKeys.DockManagerTitleForegroundSelectedKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitleForegroundSelectedKey");
            ResourceKeys.DockManagerTitleForegroundDisabledKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitleForegroundDisabledKey");
            ResourceKeys.DockManagerHighlightBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerHighlightBackgroundKey");
            ResourceKeys.DockManagerHighlightBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerHighlightBorderKey");
            ResourceKeys.DockManagerTitleNormalBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitleNormalBackgroundKey");
            ResourceKeys.DockManagerTitleNormalBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitleNormalBorderKey");
            ResourceKeys.DockManagerTitleMouseOverBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitleMouseOverBackgroundKey");
            ResourceKeys.DockManagerTitleMouseOverBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitleMouseOverBorderKey");
            ResourceKeys.DockManagerTitlePressedBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitlePressedBackgroundKey");
            ResourceKeys.DockManagerTitlePressedBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitlePressedBorderKey");
            ResourceKeys.DockManagerTitleFocusedBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitleFocusedBackgroundKey");
            ResourceKeys.DockManagerTitleFocusedBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitleFocusedBorderKey");
            ResourceKeys.DockManagerTitleDisabledBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitleDisabledBackgroundKey");
            ResourceKeys.DockManagerTitleDisabledBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerTitleDisabledBorderKey");
            ResourceKeys.DockManagerBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerBackgroundKey");
            ResourceKeys.DockManagerBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "DockManagerBorderKey");
            ResourceKeys.GlyphNormalDockManagerKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphNormalDockManagerKey");
            ResourceKeys.GlyphPressedDockManagerKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphPressedDockManagerKey");
            ResourceKeys.GlyphMouseOverDockManagerKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphMouseOverDockManagerKey");
            ResourceKeys.GlyphDisabledDockManagerKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphDisabledDockManagerKey");
            // The four "Grop" ids in this group match their field names letter for letter, which
            // keeps the field-to-id rule true for the whole set.
            ResourceKeys.TextBoxValidGropSelectedBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "TextBoxValidGropSelectedBackgroundColorKey");
            ResourceKeys.TextBoxValidGropSelectedBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "TextBoxValidGropSelectedBorderColorKey");
            ResourceKeys.TextBoxValidNotValidBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "TextBoxValidNotValidBackgroundColorKey");
            ResourceKeys.TextBoxValidNotValidBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "TextBoxValidNotValidBorderColorKey");
            ResourceKeys.TextBoxValidGropSelectedBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "TextBoxValidGropSelectedBackgroundKey");
            ResourceKeys.TextBoxValidGropSelectedBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "TextBoxValidGropSelectedBorderKey");
            ResourceKeys.TextBoxValidNotValidBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "TextBoxValidNotValidBackgroundKey");
            ResourceKeys.TextBoxValidNotValidBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "TextBoxValidNotValidBorderKey");
            ResourceKeys.DigitalIOBlinkingBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DigitalIOBlinkingBackgroundColorKey");
            ResourceKeys.DigitalIOBlinkingBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DigitalIOBlinkingBorderColorKey");
            ResourceKeys.DigitalIOOnBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DigitalIOOnBackgroundColorKey");
            ResourceKeys.DigitalIOOnBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DigitalIOOnBorderColorKey");
            ResourceKeys.DigitalIOBlinkingBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "DigitalIOBlinkingBackgroundKey");
            ResourceKeys.DigitalIOBlinkingBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "DigitalIOBlinkingBorderKey");
            ResourceKeys.DigitalIOOnBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "DigitalIOOnBackgroundKey");
            ResourceKeys.DigitalIOOnBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "DigitalIOOnBorderKey");
            ResourceKeys.WindowBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "WindowBorderColorKey");
            ResourceKeys.WindowInactiveBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "WindowInactiveBackgroundColorKey");
            // This id ends in "BrushKey", matching its field. Lookups by id must include that
            // suffix.
            ResourceKeys.WindowBorderBrushKey = new ComponentResourceKey(typeof(ResourceKeys), "WindowBorderBrushKey");
            ResourceKeys.WindowInactiveBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "WindowInactiveBackgroundKey");
            ResourceKeys.DeviceTitleBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DeviceTitleBackgroundColorKey");
            ResourceKeys.DeviceTitleBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DeviceTitleBorderColorKey");
            ResourceKeys.DeviceTitleForegroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DeviceTitleForegroundColorKey");
            ResourceKeys.DeviceBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DeviceBackgroundColorKey");
            ResourceKeys.DeviceBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DeviceBorderColorKey");
            ResourceKeys.DeviceForegroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "DeviceForegroundColorKey");
            ResourceKeys.DeviceTitleBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "DeviceTitleBackgroundKey");
            ResourceKeys.DeviceTitleBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "DeviceTitleBorderKey");
            ResourceKeys.DeviceTitleForegroundKey = new ComponentResourceKey(typeof(ResourceKeys), "DeviceTitleForegroundKey");
            ResourceKeys.DeviceBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "DeviceBackgroundKey");
            ResourceKeys.DeviceBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "DeviceBorderKey");
            ResourceKeys.DeviceForegroundKey = new ComponentResourceKey(typeof(ResourceKeys), "DeviceForegroundKey");
            ResourceKeys.TextBoxValidFocusedBackgroundColorKey = new ComponentResourceKey(typeof(ResourceKeys), "TextBoxValidFocusedBackgroundColorKey");
            ResourceKeys.TextBoxValidFocusedBorderColorKey = new ComponentResourceKey(typeof(ResourceKeys), "TextBoxValidFocusedBorderColorKey");
            ResourceKeys.TextBoxValidFocusedBackgroundKey = new ComponentResourceKey(typeof(ResourceKeys), "TextBoxValidFocusedBackgroundKey");
            ResourceKeys.TextBoxValidFocusedBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "TextBoxValidFocusedBorderKey");
            ResourceKeys.GlyphCheckBoxKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphCheckBoxKey");
            ResourceKeys.CheckBoxNormalKey = new ComponentResourceKey(typeof(ResourceKeys), "CheckBoxNormalKey");
            // The numbered ids "GlyphPinButtonSelectedColor1Key" and
            // "GlyphPinButtonSelectedColor2Key" are two unequal keys. The brush-named key on the
            // next assignment is a third, separate key.
            ResourceKeys.GlyphPinButtonSelectedColor1Key = new ComponentResourceKey(typeof(ResourceKeys), "GlyphPinButtonSelectedColor1Key");
            ResourceKeys.GlyphPinButtonSelectedColor2Key = new ComponentResourceKey(typeof(ResourceKeys), "GlyphPinButtonSelectedColor2Key");
            // This is the last assignment, and it brings the total to 269, one for each static
            // field declared above.
            ResourceKeys.GlyphPinButtonSelectedKey = new ComponentResourceKey(typeof(ResourceKeys), "GlyphPinButtonSelectedKey");
        }

        /// <summary>
        /// ResourceKey requires this override. The keys stored in the static fields are
        /// ComponentResourceKey instances, and their Assembly comes from typeof(ResourceKeys), so
        /// lookups through those fields do not go through this getter.
        /// </summary>
        public override Assembly Assembly
        {
            get
            {
                // Returning null means an instance of this class names no assembly of its own.
                return null;
            }
        }
    }
}
