/*
 * Enumerates document-level event kinds, covering formula updates, sheet and range structure
 * changes, redraw and validation, progress reporting, clipboard, filters and save stages. No
 * values are set explicitly, so each member's integer is its position from zero; inserting or
 * reordering members shifts every later value wherever these integers are stored or compared.
 */
namespace Spreadsheet.EventSources
{
	internal enum EDocEvents
	{
		 evtFmlUpdate,
		 evtFmlError,
		 evtDocLoaded,
		 evtActiveSheet,
		 evtDocCellChanged,
		 evtRangeInserted,
		 evtRangeDeleted,
		 evtSheetInserted,
		 evtSheetDeleted,
		 evtSheetMoved,
		 evtSheetRenamed,
		 evtRangeShiftLeft,
		 evtRangeShiftUp,
		 evtRangeShiftRight,
		 evtRangeShiftDown,
		 evtDocStTableChanged,
		 evtEvaluate,
		 evtEvaluateFmlInternal,
		 evtRedrawAfterProgressHide,
		 evtCellsNeedsRedraw,
		 evtDataValidationInternal,
		 evtCellNeedsValidation,
		 evtProgressShow,
		 evtProgressIncrement,
		 evtProgressFill,
		 evtProgressHide,
		 evtAsyncTaskFinished,
		 evtObjectSelected,
		 evtStTableNeedsExpand,
		 evtRangeFormatChanged,
		 evtMoveRowColumn,
		 evtCopyCutRangeChanged,
		 evtRtlViewChanged,
		 evtSheetVisiblityChanged,
		 evtMoveRowColumnEnded,
		 evtClipboardChanged,
		 evtFiltersChanged,
		 evtSaveDocLoading,
		 evtSaveDocSaving,
	} //EDOCEvents
}
