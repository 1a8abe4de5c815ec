/*
 * Handler signature receiving PropertyChangedEventArgs, whose PropertyName identifies the changed
 * property.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void ShapeSidebarChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e);
}
