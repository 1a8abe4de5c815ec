/*
 * Declares one string and eight byte-array settings whose names match IExcelSettingsService
 * properties; the attribute passes "SheetsApplicationSettings" to extension-method generation.
 */
using MobiSystems.Configuration.LocalStorageSettings;


namespace Spreadsheet.Settings
{
	[GenerateSettingsRepositoryExtensionMethods("SheetsApplicationSettings")]
	public interface IApplicationSettings
	{
		string ShowClipboardCopyType { get; set; }

		byte[] LastUserMargins { get; set; }

		byte[] LastUserPrintScaling { get; set; }

		byte[] LastUserPageSettings { get; set; }

		byte[] KeyEnterDirection { get; set; }

		byte[] InsertPasteSettings { get; set; }

		byte[] AutoComplete { get; set; }

		byte[] UseLocalizedFunctions { get; set; }

		byte[] ShowLocalizationSettingsBanderol { get; set; }
	}
}
