/*
 * Copies two spreadsheet values from DynamicSettings into typed settings in the repository, each
 * as a read, one-property change and write-back, run through RunSafelyAndLogOnFail with the
 * lambda's own text as its label.
 */
using MSAppNS.Settings.Migrations;
using MobiSystems.Configuration;
using MobiSystems.Configuration.LocalStorageSettings;
using OfficeSuite.Settings;

namespace Spreadsheet.Settings.Migrations
{
    class SheetsSettingsMigration_1 : DynamicSettingsMigration
    {
        public override void Execute(ISettingsRepository settingsRepository)
        {
            RunSafelyAndLogOnFail(() => MigrateApplicationSettingsSettings(settingsRepository), "() => MigrateApplicationSettingsSettings(settingsRepository)");
            RunSafelyAndLogOnFail(() => MigrateFileAssociationsSettingSettings(settingsRepository), "() => MigrateFileAssociationsSettingSettings(settingsRepository)");
        }

        private void MigrateApplicationSettingsSettings(ISettingsRepository settingsRepository)
        {
            var iSettings = settingsRepository.Read<IApplicationSettings>(DataLoadingMode.Eager);
            // A null value stays null through the string cast.
            iSettings.ShowClipboardCopyType = (string)DynamicSettings.Excel.ShowClipboardCopyType.Value;
            settingsRepository.Write(iSettings);
        }

        private void MigrateFileAssociationsSettingSettings(ISettingsRepository settingsRepository)
        {
            var iSettings = settingsRepository.Read<IFileAssociationSettings>(DataLoadingMode.Eager);
            // Comparing the nullable cast with true maps null and false both to false, so an unset
            // value turns the prompt suppression off.
            iSettings.SuppressFileAssociationsPrompt = (bool?)DynamicSettings.Excel.SuppressFileAssociationsPrompt == true;
            settingsRepository.Write(iSettings);
        }
    }
}
