/*
 * Progress handler signature; all four progress delegates take ProgressEventArgs.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void ProgressFillEventHandler(object sender, ProgressEventArgs args);
}
