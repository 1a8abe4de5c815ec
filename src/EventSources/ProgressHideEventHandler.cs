/*
 * Progress handler signature sharing ProgressEventArgs with the show, increment and fill
 * delegates.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void ProgressHideEventHandler(object sender, ProgressEventArgs args);
}
