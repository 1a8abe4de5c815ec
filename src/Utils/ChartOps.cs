/*
 * Chart operations numbered explicitly 0 to 15, so values stay fixed if members are reordered.
 */
namespace Spreadsheet.Utils
{
	internal enum ChartOps
	{
		EditTickmarks = 0,
		EditDataLabels = 1,
		EditAxis = 2,
		EditLogAxis = 3,
		EditGridlines = 4,
		EditLegend = 5,
		EditTitle = 6,
		EditSeries = 7,
		EditDataOrientation = 8,
		EditDataRange = 9,
		InsertChart = 10,
		InsertChartInSheet = 11,
		ChangeChartType = 12,
		ApplyLayout = 13,
		ApplyStyle = 14,
		ApplyColors = 15
	}
}
