/*
 * Internal handler signature passing the sender and ReferencesStateChangedArgs.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void ReferencesStateChangedHandler(object sender, ReferencesStateChangedArgs e);
}
