using System.Windows;

// Themes/Generic.xaml holds the default looks of the custom controls.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

// XAML names these controls both here and in assemblies of their own; they live there.
[assembly: System.Runtime.CompilerServices.TypeForwardedTo(typeof(JSON.GTA.Controls.ProgressBar))]
[assembly: System.Runtime.CompilerServices.TypeForwardedTo(typeof(JSON.GTA.Controls.ComboBox))]
