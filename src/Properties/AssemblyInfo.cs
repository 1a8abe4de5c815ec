using System.Runtime.CompilerServices;
using System.Windows;

// Default styles of the controls that override DefaultStyleKey live in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

[assembly: InternalsVisibleTo("Spreadsheet.Tests")]
