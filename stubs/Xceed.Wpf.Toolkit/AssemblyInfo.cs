// Assembly attributes of the Xceed.Wpf.Toolkit stand-in (written here, not the maker's code): the toolkit's XAML
// namespace, so `xmlns:xctk="http://schemas.xceed.com/wpf/xaml/toolkit"` finds these controls, and the default
// templates in Themes/Generic.xaml.
using System.Windows;
using System.Windows.Markup;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
