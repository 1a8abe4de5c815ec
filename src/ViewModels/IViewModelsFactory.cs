/*
 * Single access point to the application's view models: ribbon formatting models, the main
 * ExcelViewModel, formula box, sheets, selection, undo/redo, zoom, document, graphics, filters,
 * chart, side-bar, page setup, find-and-replace, context menu and save-extension models. Every
 * property is get-only, so callers read instances but cannot swap them here. DocumentViewModel and
 * ChartFormatViewModel are each paired with an OrNull property of the same type. Shutdown is the
 * single method and, unlike IBaseViewModel.Shutdown, takes no parent argument.
 */
using ExcelLibInterop;

namespace Spreadsheet.ViewModels;

internal interface IViewModelsFactory
{
	FontFormatRibbonViewModel FontFormatViewModel { get; }

	ExcelViewModel MainModel { get; }

	FormulaBoxViewModel FormulaBoxViewModel { get; }

	SheetsViewModel SheetsViewModel { get; }

	SelectionViewModel SelectionViewModel { get; }

	UndoRedoViewModel UndoRedoViewModel { get; }

	ZoomViewModel ZoomViewModel { get; }

	AlignmentFormatRibbonViewModel AlignmentFormatViewModel { get; }

	PatternFormatRibbonViewModel PatternViewModel { get; }

	BordersFormatRibbonViewModel BordersViewModel { get; }

	ProtectionFormatRibbonViewModel ProtectionViewModel { get; }

	Ribbon.NumberFormatRibbonViewModel NumberFormatRibbonViewModel { get; }

	DocumentViewModel DocumentViewModel { get; }

	DocumentViewModel DocumentViewModelOrNull { get; }

	GraphicsViewModel GraphicsViewModel { get; }

	Dialogs.SingleFilterViewModel SingleFilterViewModel { get; }

	RefSelectionViewModel RefSelectionViewModel { get; }

	CellStylesViewModel CellStylesViewModel { get; }

	SideBars.FormatTableSideBarViewModel FormatTableSideBarViewModel { get; }

	SideBars.PivotTableSideBarViewModel PivotTableSideBarViewModel { get; }

	ChartTypesViewModel ChartTypesViewModel { get; }

	ChartDataOptionsViewModel ChartDataOptionsViewModel { get; }

	ColorSchemesViewModel ColorSchemesViewModel { get; }

	SideBars.ChartFormatViewModel ChartFormatViewModel { get; }

	SideBars.ChartFormatViewModel ChartFormatViewModelOrNull { get; }

	PageSetupPropertiesViewModel PageSetupPropertiesViewModel { get; }

	Dialogs.FindAndReplaceDialogViewModel FindAndReplaceViewModel { get; }

	ContextMenuViewModel ConteMenuViewModel { get; }

	SideBars.ShapeFormatViewModel ShapeFormatViewModel { get; }

	FileMenu.SaveAs.SheetsSaveExtensionKey SaveExtensionKeyViewModel { get; }

	void Shutdown();
}
