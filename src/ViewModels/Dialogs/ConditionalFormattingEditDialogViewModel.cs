/*
 * Three internal enums for conditional-format rule editing: rule kinds, comparison operators and
 * time periods. Implicit numbering makes RT_Unknown and OT_None zero, a new field's default, while
 * TP_None is last at 10, so a default TimePeriodType is TP_Yesterday.
 */
namespace Spreadsheet.ViewModels.Dialogs
{
	enum RuleType
	{
		RT_Unknown,
		RT_CellIs,
		RT_ContainsText,
		RT_NotContainsText,
		RT_BeginsWith,
		RT_EndsWith,
		RT_ContainsBlanks,
		RT_NotContainsBlanks,
		RT_ContainsErrors,
		RT_NotContainsErrors,
		RT_UniqueValues,
		RT_DuplicateValues,
		RT_ColorScale,
		RT_DataBar,
		RT_Average,
		RT_TopN,
		RT_TimePeriod,
		RT_Expression,
		RT_SpecificText,
	}

	enum OperatorType
	{
		OT_None,
		OT_Equal,
		OT_NotEqual,
		OT_LessThan,
		OT_LessThanOrEqual,
		OT_GreaterThanOrEqual,
		OT_GreaterThan,
		OT_Between,
		OT_NotBetween,
	}

	enum TimePeriodType
	{
		TP_Yesterday,
		TP_Today,
		TP_Tomorrow,
		TP_Last7Days,
		TP_LastWeek,
		TP_ThisWeek,
		TP_NextWeek,
		TP_LastMonth,
		TP_ThisMonth,
		TP_NextMonth,
		TP_None,
	}

}
