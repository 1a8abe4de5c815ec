/*
 * Tests the sheet settings migrations, which copy values from the old dynamic stores into an
 * in-memory ApplicationSettingsRepository, read back through ExcelSettingsService or Read. The old
 * stores are static and shared by all tests. So each test that sets an old value sets it back to
 * null in a finally block, or a later test, such as the one expecting defaults, would migrate it.
 * Unset and null old values read the same, since a missing member reads as null.
 */
using System.Collections.Generic;
using System.Text.Json;
using ExcelLibInterop;
using MobiSystems.Configuration.LocalStorageSettings;
using MobiSystems.Serialization;
using MobiSystems.Wpf.Controls.Popups.Helpers;
using MSAppNS.Settings;
using MSAppNS.Settings.Migrations;
using OfficeSuite.Settings;
using Spreadsheet.Services;
using Spreadsheet.Settings;
using Spreadsheet.Settings.Migrations;
using Spreadsheet.Utils;
using Xunit;

namespace Spreadsheet.Tests
{
    public class SettingsMigrationTests
    {
        /// <summary>
        /// The module store gives raw values, while the shared store wraps each one, null included,
        /// in a DynamicSettingValue.
        /// </summary>
        static dynamic OldSettings => ModuleSettings.AppSettings.Excel;
        static dynamic OldSharedSettings => DynamicSettings.Excel;

        /// <summary>
        /// Each call starts from an empty repository with no file and runs only the second
        /// migration.
        /// </summary>
        static ApplicationSettingsRepository Migrate()
        {
            var repository = new ApplicationSettingsRepository();
            new SheetsSettingsMigration_2().Execute(repository);
            return repository;
        }

        [Fact]
        public void OldSheetPreferencesReachTheSettingsService()
        {
            // The old store keeps the object as given, so the migration has to carry it over as a
            // MarginSettings.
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

        [Fact]
        public void MissingOldPreferencesMigrateAsTheirDefaults()
        {
            // With nothing stored in the old module store, the service reads its defaults: no
            // margins, Enter moves down, and auto-complete, localized functions and the banderol
            // are on.
            var repository = Migrate();
            var service = new ExcelSettingsService(repository);

            Assert.Null(service.LastUserMargins);
            Assert.Null(service.InsertPasteSettings);
            Assert.Equal(KeyDirection.Down, service.KeyEnterDirection.Key);
            Assert.True(service.AutoComplete.AutoComplete);
            Assert.True(service.UseLocalizedFunctions.UseLocalizedFunctions);
            Assert.True(service.ShowLocalizationSettingsBanderol.Show);
            Assert.Null(repository.Read<IInfoPopupSettings>().InfoPopups);
        }

        [Fact]
        public void AStepThatFailsLeavesTheOtherStepsRunning()
        {
            // A string where a MarginSettings is expected makes the margins step fail. The test
            // expects the auto-complete step to be migrated all the same.
            OldSettings.LastUserMargins = "not margins";
            OldSettings.AutoComplete = new AutoCompleteSettings { AutoComplete = false };
            try
            {
                var service = new ExcelSettingsService(Migrate());

                Assert.Null(service.LastUserMargins);
                Assert.False(service.AutoComplete.AutoComplete);
            }
            finally
            {
                OldSettings.LastUserMargins = null;
                OldSettings.AutoComplete = null;
            }
        }

        [Fact]
        public void InfoPopupStatesKeepOnlyDefinedStates()
        {
            // Of the three entries, only "shown" is expected to survive as an InfoPopupState.
            // "text" and "unknown" are dropped.
            OldSettings.InfoPopups = new Dictionary<string, string> { ["shown"] = "1", ["text"] = "x", ["unknown"] = "99" };
            try
            {
                // The popup states are stored as one JSON string, so they are deserialized with
                // the project's source-generated context to compare them.
                string json = Migrate().Read<IInfoPopupSettings>().InfoPopups;
                var states = JsonSerializer.Deserialize(json, JsonSourceGenerationContext.Default.DictionaryStringInfoPopupState);

                Assert.Equal(new Dictionary<string, InfoPopupState> { ["shown"] = InfoPopupState.Shown }, states);
            }
            finally
            {
                OldSettings.InfoPopups = null;
            }
        }

        [Fact]
        public void FirstMigrationCopiesClipboardTypeAndFileAssociationPrompt()
        {
            OldSharedSettings.ShowClipboardCopyType = "Values";
            OldSharedSettings.SuppressFileAssociationsPrompt = true;
            try
            {
                var repository = new ApplicationSettingsRepository();
                // The first migration reads the shared store, whose wrapped values it unwraps, and
                // writes into the same repository.
                new SheetsSettingsMigration_1().Execute(repository);

                Assert.Equal("Values", repository.Read<IApplicationSettings>().ShowClipboardCopyType);
                // Read with DataLoadingMode is the file association extension, which loads its own
                // settings class and casts it to the interface.
                Assert.True(repository.Read<IFileAssociationSettings>(DataLoadingMode.Eager).SuppressFileAssociationsPrompt);
            }
            finally
            {
                // Setting null stores a null value, which reads the same as a value never set.
                OldSharedSettings.ShowClipboardCopyType = null;
                OldSharedSettings.SuppressFileAssociationsPrompt = null;
            }
        }
    }
}
