using System.Windows;

// ImageButton is its own DefaultStyleKey: its theme style is in this assembly's Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
