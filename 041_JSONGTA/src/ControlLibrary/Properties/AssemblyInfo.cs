using System.Windows;

// Styles of the custom controls (BaseWindow, ImageButton ...) are in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
