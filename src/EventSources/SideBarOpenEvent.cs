/*
 * Handler signature receiving PropertyChangedEventArgs, matching SideBarClosedHandler's
 * parameters.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void SideBarOpenHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e);
}
