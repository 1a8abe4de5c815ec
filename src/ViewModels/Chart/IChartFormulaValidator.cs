/*
 * Seven chart-field checks, for title, data range, horizontal labels, series name and X, Y and Z
 * values; each returns a bool and takes a flag for showing an error message.
 */
using ExcelLibInterop;


namespace Spreadsheet.ViewModels.Chart
{
	public interface IChartFormulaValidator
	{
		bool IsValidChartTitle(string value, bool showErrorMessage);
		bool IsValidChartDataRange(string value, bool showErrorMessage);
		bool IsValidChartHorizontalLabels(string value, bool showErrorMessage);
		bool IsValidChartSeriesName(string value, bool showErrorMessage);
		bool IsValidChartXValues(string value, bool showErrorMessage);
		bool IsValidChartYValues(string value, bool showErrorMessage);
		bool IsValidChartZValues(string value, bool showErrorMessage);
	}
}
