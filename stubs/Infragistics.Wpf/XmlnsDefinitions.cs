// Stand-in for the Infragistics WPF control libraries (not served by any registry here): the xmlns
// URIs that the XAML pages use, mapped onto the stand-in's namespaces.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://infragistics.com/DataPresenter", "Infragistics.Windows.DataPresenter")]
[assembly: XmlnsDefinition("http://infragistics.com/Editors", "Infragistics.Windows.Editors")]
[assembly: XmlnsDefinition("http://infragistics.com/Reporting", "Infragistics.Windows.Reporting")]
[assembly: XmlnsDefinition("http://schemas.infragistics.com/xaml", "Infragistics.Controls.Menus")]
[assembly: XmlnsDefinition("http://schemas.infragistics.com/xaml/wpf", "Infragistics.Controls.Editors")]
[assembly: XmlnsPrefix("http://infragistics.com/DataPresenter", "igDP")]
