/*
 * Progress handler signature taking the sender and ProgressEventArgs, like its siblings.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void ProgressIncrementEventHandler(object sender, ProgressEventArgs args);
}
