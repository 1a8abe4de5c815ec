/*
 * Handler signature with only a sender; no EventArgs object is passed.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void ClipboardChangedHandler(object sender);
}
