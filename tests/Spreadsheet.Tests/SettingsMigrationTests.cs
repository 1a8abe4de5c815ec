using System.Collections.Generic;
using ExcelLibInterop;
using MSAppNS.Settings;
using OfficeSuite.Settings;
using Spreadsheet.Services;
using Spreadsheet.Settings.Migrations;
using Spreadsheet.Utils;
using Xunit;

namespace Spreadsheet.Tests
{
    public class SettingsMigrationTests
    {
        static dynamic OldSettings => ModuleSettings.AppSettings.Excel;

        static ApplicationSettingsRepository Migrate()
        {
            var repository = new ApplicationSettingsRepository();
            new SheetsSettingsMigration_2().Execute(repository);
            return repository;
        }

        [Fact]
        public void OldSheetPreferencesReachTheSettingsService()
        {
            OldSettings.LastUserMargins = new MarginSettings(1, 2, 3, 4, 0.5, 0.25);
            OldSettings.KeyEnterDirection = new EnterKeyDirectionSetting { Key = KeyDirection.Right };
            OldSettings.AutoComplete = new AutoCompleteSettings { AutoComplete = false };
            try
            {
                var service = new ExcelSettingsService(Migrate());

                Assert.True(new MarginSettings(1, 2, 3, 4, 0.5, 0.25).ValueEquals(service.LastUserMargins));
                Assert.Equal(KeyDirection.Right, service.KeyEnterDirection.Key);
                Assert.False(service.AutoComplete.AutoComplete);
            }
            finally
            {
                OldSettings.LastUserMargins = null;
                OldSettings.KeyEnterDirection = null;
                OldSettings.AutoComplete = null;
            }
        }
    }
}
