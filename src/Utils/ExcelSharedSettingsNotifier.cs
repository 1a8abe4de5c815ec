/*
 * Public handler signature receiving a sender and PropertyChangedEventArgs naming the property.
 */
namespace Spreadsheet.Utils
{
	public delegate void ExcelSharedSettingsNotifier(object sender, System.ComponentModel.PropertyChangedEventArgs args);
}
