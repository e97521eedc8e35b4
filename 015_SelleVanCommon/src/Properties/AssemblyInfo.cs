using System.Windows;

// ImageButton's default style is in this assembly's Themes/generic.xaml; there is no style for each system theme.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
