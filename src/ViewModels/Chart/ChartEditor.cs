using ExcelLibInterop;

using System;
using System.Linq;

namespace Spreadsheet.ViewModels.Chart
{
	/// <summary>
	/// Enumerator for all chart axis direction
	/// </summary>
	public enum ChartEditorAxisPos
	{
		/// <summary>
		/// Depth appears both here and in ChartEditorAxisType.
		/// </summary>
		Horizontal,
		Vertical,
		Depth
	};

	/// <summary>
	/// Enumerator for all chart axis type
	/// </summary>
	public enum ChartEditorAxisType
	{
		/// <summary>
		/// Category, Value and Depth are 0, 1 and 2.
		/// </summary>
		Category,
		Value,
		Depth
	};

	/// <summary>
	/// Enumerator for all chart editor commands
	/// </summary>
	public enum ChartEditorCall
	{
		/// <summary>
		/// The values follow declared order from zero, so inserting a member shifts every later
		/// value.
		/// </summary>
		AddLegend,
		/// <summary>
		/// The legend position goes with ChartEditorParam.LegendPos.
		/// </summary>
		SetLegendPos,
		RemoveLegend,
		SetLayout,
		SetStyle,
		/// <summary>
		/// The label position goes with ChartEditorParam.LabelPos.
		/// </summary>
		SetDataLabelPos,
		ShowGridlines,
		ToggleAxis,
		ShowAxisLine,
		SetMajorTickmarks,
		SetMinorTickmarks,
		InsertChart,
		ChangeChartType,
		RemoveTitle,
		SetTitle,
		SetColors,
		SetSeriesInColumns,
		SetChartHorizontalDataLabels,
		/// <summary>
		/// This member and the next three set the title and the X, Y and Z values of one series.
		/// </summary>
		SetSerieTitle,
		SetSerieXValues,
		SetSerieYValues,
		SetSerieZValues,
		/// <summary>
		/// SetLogBase and RemoveLogBase form a pair.
		/// </summary>
		SetLogBase,
		RemoveLogBase,
		SetChartDataRange,
		SetShowPercent,
		RemoveDataLabels,
		SetSeparator,
		SetShowBubbleSize,
		SetShowValue,
		SetShowCategoryName,
		/// <summary>
		/// Last member; adding a new one after it keeps every existing value unchanged.
		/// </summary>
		SetShowSeriesName
	};

	/// <summary>
	/// Enumerator for all chart element's data label position
	/// </summary>
	public enum ChartEditorDataLabelPos
	{
		/// <summary>
		/// None comes first, so a default value of this enum means no data label.
		/// </summary>
		None,
		Show,
		Center,
		InsideEnd,
		InsideBase,
		/// <summary>
		/// OutSideEnd has a capital S.
		/// </summary>
		OutSideEnd,
		Left,
		Right,
		Top,
		Bottom,
		BestFit,
		Callout
	};

	/// <summary>
	/// Enumerator for all chart element's gridlines type
	/// </summary>
	public enum ChartEditorGridlinesKind
	{
		/// <summary>
		/// Major is 0 and Minor is 1.
		/// </summary>
		Major,
		Minor
	};

	/// <summary>
	/// Enumerator for chart insert types
	/// </summary>
	public enum ChartEditorInsertType
	{
		/// <summary>
		/// Values follow declared order from zero, so inserting a type in the middle shifts every
		/// later type.
		/// </summary>
		COLUMN_CLUSTERED,
		COLUMN_STACKED,
		COLUMN_STACKED_PERCENT,
		/// <summary>
		/// The _3D members are 3D variants of the nearby 2D types.
		/// </summary>
		COLUMN_CLUSTERED_3D,
		COLUMN_STACKED_3D,
		COLUMN_STACKED_PERCENT_3D,
		COLUMN_3D,
		LINE,
		LINE_STACKED,
		LINE_STACKED_PERCENT,
		LINE_MARKERS,
		LINE_STACKED_MARKERS,
		LINE_STACKED_PERCENT_MARKERS,
		LINE_3D,
		PIE,
		PIE_3D,
		PIE_PIE_OF,
		PIE_BAR_OF,
		DOUGHNUT,
		BAR_CLUSTERED,
		BAR_STACKED,
		BAR_STACKED_PERCENT,
		BAR_CLUSTERED_3D,
		BAR_STACKED_3D,
		BAR_STACKED_PERCENT_3D,
		AREA,
		AREA_STACKED,
		AREA_STACKED_PERCENT,
		AREA_3D,
		AREA_STACKED_3D,
		AREA_STACKED_PERCENT_3D,
		SCATTER,
		SCATTER_LINE_SMOOTH_MARKERS,
		SCATTER_LINE_SMOOTH,
		SCATTER_LINE_STRAIGHT_MARKERS,
		SCATTER_LINE_STRAIGHT,
		BUBBLE,
		BUBBLE_3D,
		/// <summary>
		/// The four stock types differ in their column sets (HLC, OHLC, VHLC, VOHLC).
		/// </summary>
		STOCK_HLC,
		STOCK_OHLC,
		STOCK_VHLC,
		STOCK_VOHLC,
		SURFACE_3D,
		SURFACE_WIREFRAME_3D,
		SURFACE_CONTOUR,
		SURFACE_WIREFRAME_CONTOUR,
		RADAR,
		RADAR_MARKER,
		RADAR_FILLED,
		MAP,
		TREEMAP,
		SUNBURST,
		HISTOGRAM,
		PARETO,
		BOX_AND_WHISKER,
		WATERFALL,
		FUNNEL,
		/// <summary>
		/// COMBO and CUSTOM come last.
		/// </summary>
		COMBO,
		CUSTOM
	}

	/// <summary>
	/// Enumerator for all chart editor param types. Reuses some, but not all items from the INSERT types.
	/// </summary>
	public enum ChartEditorParam
	{
		/// <summary>
		/// Names of parameters passed with a ChartEditorCall; values follow declared order.
		/// </summary>
		LegendPos,
		/// <summary>
		/// Index and SeriesIndex are separate parameters.
		/// </summary>
		Index,
		LabelPos,
		GridlinesKind,
		/// <summary>
		/// A switch parameter used by the on and off calls.
		/// </summary>
		On,
		AxisType,
		AxisPos,
		GridlinesType,
		TickmarkPos,
		ChartType,
		DataRange,
		DataRangeValues,
		TitleText,
		ColorsIndex,
		InColumns,
		Value,
		IsFormula,
		/// <summary>
		/// SeriesIndex is the last member.
		/// </summary>
		SeriesIndex
	}

	/// <summary>
	/// Enumerator for all chart element's gridlines tick mark's position
	/// </summary>
	public enum ChartEditorTickmarkPos
	{
		/// <summary>
		/// In declared order: Cross 0, In 1, None 2, Out 3; here None is not the default value.
		/// </summary>
		Cross,
		In,
		None,
		Out
	};



	/// <summary>
	/// Enumerator for all chart legend position
	/// </summary>
	public enum ChartLegendPos
	{
		/// <summary>
		/// None is 0, so a default legend position means no legend.
		/// </summary>
		None,
		Top,
		Bottom,
		Left,
		Right,
		/// <summary>
		/// TopRight is a sixth position beside the four sides.
		/// </summary>
		TopRight
	};
}
