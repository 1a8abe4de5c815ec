/*
 * Public handler signature passing the sender and DocumentModifiedEventArgs.
 */
namespace Spreadsheet.EventSources
{
	public delegate void DocumentModifiedEventHandler(object sender, DocumentModifiedEventArgs e);
}
