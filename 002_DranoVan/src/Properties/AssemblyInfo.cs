using System.Windows;

// The controls' default styles are in Themes/Generic.xaml of this assembly; there are no
// dictionaries per system theme.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
