/*
 * Part of the stand-in for HandyControl: maps its XAML namespace onto the stand-in controls of
 * this folder.
 */
using System.Windows.Markup;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]
