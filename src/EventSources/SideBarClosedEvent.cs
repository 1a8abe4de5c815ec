/*
 * Handler signature receiving PropertyChangedEventArgs, like the side-bar open delegate.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void SideBarClosedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e);
}
