/*
 * Event data holding a single operation count for document modification notifications.
 */
namespace Spreadsheet.EventSources
{
	public class DocumentModifiedEventArgs
	{
		public int numberOfOperations { get; set; }
	}
}
