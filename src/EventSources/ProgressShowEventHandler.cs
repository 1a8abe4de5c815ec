/*
 * Progress handler signature; same parameters as the other progress delegates, distinct type.
 */
namespace Spreadsheet.EventSources {
	internal delegate void ProgressShowEventHandler(object sender, ProgressEventArgs args);
}
