/*
 * Handler signature with the sender as its only parameter.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void SheetRenamedHandler(object sender); 
}
