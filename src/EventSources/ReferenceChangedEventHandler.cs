/*
 * Takes ReferenceReplacedArgs like ReferenceReplacedEventHandler, yet is a separate delegate type.
 */
namespace Spreadsheet.EventSources
{
	internal delegate void ReferenceChangedEventHandler(object sender, ReferenceReplacedArgs args);
}
