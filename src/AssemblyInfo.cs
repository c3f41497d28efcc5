using System.Windows;

// Generic.xaml in Themes/ holds the default styles of ImgButton and SelectionButton.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
