/*
 * Typed, read-write access to user settings for margins, print scaling, page setup, Enter-key
 * direction, insert-paste, auto-complete and localization. Each property shares its name with a
 * byte-array property of IApplicationSettings.
 */
using ExcelLibInterop;
using Spreadsheet.Utils;


namespace Spreadsheet.Services;

public interface IExcelSettingsService
{
    public MarginSettings LastUserMargins { get; set; }

    public PrintScaleSettings LastUserPrintScaling { get; set; }

    public PageSettings LastUserPageSettings { get; set; }

    public EnterKeyDirectionSetting KeyEnterDirection { get; set; }

    public CanInsertPasteCellsSetting InsertPasteSettings { get; set; }

    public AutoCompleteSettings AutoComplete { get; set; }

    public UseLocalizedFunctionsSettings UseLocalizedFunctions { get; set; }

    public ShowLocalizationSettingsBanderolSettings ShowLocalizationSettingsBanderol { get; set; }
}
