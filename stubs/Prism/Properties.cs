// Stand-in for Prism 6 (Prism.Wpf): the XAML namespace mappings of the Prism assembly.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://www.codeplex.com/prism", "Prism.Regions")]
[assembly: XmlnsDefinition("http://www.codeplex.com/prism", "Prism.Mvvm")]
[assembly: XmlnsPrefix("http://prismlibrary.com/", "prism")]
