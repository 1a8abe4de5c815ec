/*
 * Holds fourteen human-readable string constants naming spreadsheet features: data validation,
 * grouping, subtotals, conditional-format rules, filtering, defined names and tables. As public
 * consts, their values are compiled into referencing assemblies, so those must be rebuilt after a
 * change. Values do not always echo member names; Filtering is "Filter".
 */
namespace Spreadsheet.LockedFeatures;

/// <summary>
/// Excel premium features.
/// </summary>
public static class ExcelPremiumFeatures
{
    public const string DataValidation = "Data Validation";
    
    public const string ValidateCircleData = "Validate Circle Data";
    
    public const string GroupData = "Group Data";

    public const string UngroupData = "Ungroup Data";

    public const string DataSubTotal = "Data Subtotal";

    public const string HighlightCellRules = "Highlight Cell Rules";

    public const string TopBottomAverageRules = "Top Bottom Average Rules";

    public const string CustomFormula = "Custom Formula";

    public const string ClearRules = "Clear Rules";

    public const string ManageRules = "Manage Rules";

    public const string Filtering = "Filter";

    public const string DefineNames = "Define Names";
    
    public const string InsertTable = "Insert Table";

    public const string CreateNamesFromSelection = "Create Names from Selection";
}
