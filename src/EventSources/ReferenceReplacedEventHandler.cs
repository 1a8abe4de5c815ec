/*
 * Handler signature with ReferenceReplacedArgs; delegates are not implicitly interchangeable with
 * ReferenceChangedEventHandler.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void ReferenceReplacedEventHandler(object sender, ReferenceReplacedArgs args);
}
