/*
 * Same parameters as the public ExcelSharedSettingsNotifier, but a distinct internal type.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void SharedSettingsChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e);
}
