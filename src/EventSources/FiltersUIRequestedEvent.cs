/*
 * Internal handler signature passing the sender and FiltersUIRequestedEventArgs.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void FiltersUIRequestedEventHandler(object sender, FiltersUIRequestedEventArgs args);
}
