/*
 * Handler signature whose single parameter is the sender, no arguments.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void TopLeftPositionChangedHandler(object sender);
}
