/*
 * Handler signature with a sender as its single parameter, no arguments.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void FiltersChangedHandler(object sender);
}
