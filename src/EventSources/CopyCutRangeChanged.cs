/*
 * Handler signature taking only the sender, with no event arguments.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void CopyCutRangeChangedHandler(object sender);
}
