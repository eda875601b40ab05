using System.Windows;

// Theme resources (Themes/Generic.xaml, Btn's style) are in this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
