/*
 * Moves spreadsheet preferences from the old ModuleSettings.AppSettings.Excel store into settings
 * objects held by an ISettingsRepository, saving each value as a serialized blob. Execute calls
 * nine migration steps in a fixed order, each passed to RunSafelyAndLogOnFail. Each step reads its
 * settings object from the repository, casts the old value, serializes it (binary for most, JSON
 * for info popups) and writes the object back. When the old value is null, some steps store a
 * built-in default and others store null.
 */
using Spreadsheet.Utils;
using MobiSystems.Configuration.LocalStorageSettings;
using MobiSystems.Serialization;
using MobiSystems.Wpf.Controls.Popups.Helpers;
using MSAppNS.Settings;
using MSAppNS.Settings.Migrations;
using System;
using System.Collections.Generic;

namespace Spreadsheet.Settings.Migrations
{
    internal class SheetsSettingsMigration_2 : DynamicSettingsMigration
    {
        public SheetsSettingsMigration_2() : base()
        {

        }

        /// <summary>
        /// Each step does its own Read and Write of the settings object, so no step depends on
        /// state kept between steps in this class.
        /// </summary>
        public override void Execute(ISettingsRepository settingsRepository)
        {
            RunSafelyAndLogOnFail(() => MigrateLastUserMarginsSettings(settingsRepository));
            RunSafelyAndLogOnFail(() => MigrateLastUserPrintScalingSettings(settingsRepository));
            RunSafelyAndLogOnFail(() => MigrateLastUserPageSettings(settingsRepository));
            RunSafelyAndLogOnFail(() => MigrateKeyEnterDirectionSettings(settingsRepository));
            RunSafelyAndLogOnFail(() => MigrateInsertPasteSettings(settingsRepository));
            RunSafelyAndLogOnFail(() => MigrateAutoCompleteSettings(settingsRepository));
            RunSafelyAndLogOnFail(() => MigrateUseLocalizedFunctionsSettings(settingsRepository));
            RunSafelyAndLogOnFail(() => MigrateShowLocalizationSettingsBanderolSettings(settingsRepository));
            RunSafelyAndLogOnFail(() => MigrateInfoPopupSettings(settingsRepository));
        }

        private void MigrateLastUserMarginsSettings(ISettingsRepository settingsRepository)
        {
            IApplicationSettings appSettings = settingsRepository.Read<IApplicationSettings>();
            // The explicit cast throws if the old store holds a value of another type, which ends
            // only this step's lambda.
            ExcelLibInterop.MarginSettings lastUserMargins = (ExcelLibInterop.MarginSettings)ModuleSettings.AppSettings.Excel.LastUserMargins;
            
            // A missing old value writes null, which replaces whatever LastUserMargins held before
            // rather than keeping it.
            appSettings.LastUserMargins = lastUserMargins != null ? ObjectSerializer.SerializeToBinary(lastUserMargins) : null;
            settingsRepository.Write(appSettings);
        }

        private void MigrateLastUserPrintScalingSettings(ISettingsRepository settingsRepository)
        {
            IApplicationSettings appSettings = settingsRepository.Read<IApplicationSettings>();
            PrintScaleSettings lastUserPrintScaling = (PrintScaleSettings)ModuleSettings.AppSettings.Excel.LastUserPrintScaling;
            
            // Same pattern as the margins step: a null old value stores null instead of a default.
            appSettings.LastUserPrintScaling = lastUserPrintScaling != null ? ObjectSerializer.SerializeToBinary(lastUserPrintScaling) : null;
            settingsRepository.Write(appSettings);
        }

        private void MigrateLastUserPageSettings(ISettingsRepository settingsRepository)
        {
            IApplicationSettings appSettings = settingsRepository.Read<IApplicationSettings>();
            PageSettings lastUserPageSettings = (PageSettings)ModuleSettings.AppSettings.Excel.LastUserPageSettings;

            appSettings.LastUserPageSettings = lastUserPageSettings != null ? ObjectSerializer.SerializeToBinary(lastUserPageSettings) : null;
            settingsRepository.Write(appSettings);
        }

        private void MigrateKeyEnterDirectionSettings(ISettingsRepository settingsRepository)
        {
            IApplicationSettings appSettings = settingsRepository.Read<IApplicationSettings>();
            EnterKeyDirectionSetting keyEnterDirection = (EnterKeyDirectionSetting)ModuleSettings.AppSettings.Excel.KeyEnterDirection;

            // Unlike the margin and page steps, a null old value is replaced by a serialized
            // default with Key set to KeyDirection.Down, so this setting always ends up non-null
            // after the step.
            appSettings.KeyEnterDirection = keyEnterDirection != null ? ObjectSerializer.SerializeToBinary(keyEnterDirection) : ObjectSerializer.SerializeToBinary(new EnterKeyDirectionSetting() { Key = KeyDirection.Down });
            settingsRepository.Write(appSettings);
        }

        private void MigrateInsertPasteSettings(ISettingsRepository settingsRepository)
        {
            IApplicationSettings appSettings = settingsRepository.Read<IApplicationSettings>();
            CanInsertPasteCellsSetting insertPasteSettings = (CanInsertPasteCellsSetting)ModuleSettings.AppSettings.Excel.InsertPasteSettings;

            // No default here: a null old value stores null, as with the margin and page steps.
            appSettings.InsertPasteSettings = insertPasteSettings != null ? ObjectSerializer.SerializeToBinary(insertPasteSettings) : null;
            settingsRepository.Write(appSettings);
        }

        private void MigrateAutoCompleteSettings(ISettingsRepository settingsRepository)
        {
            IApplicationSettings appSettings = settingsRepository.Read<IApplicationSettings>();
            AutoCompleteSettings autoComplete = (AutoCompleteSettings)ModuleSettings.AppSettings.Excel.AutoComplete;

            // A null old value falls back to a default with AutoComplete turned on.
            appSettings.AutoComplete = autoComplete != null ? ObjectSerializer.SerializeToBinary(autoComplete) : ObjectSerializer.SerializeToBinary(new AutoCompleteSettings() { AutoComplete = true });
            settingsRepository.Write(appSettings);
        }

        private void MigrateUseLocalizedFunctionsSettings(ISettingsRepository settingsRepository)
        {
            IApplicationSettings appSettings = settingsRepository.Read<IApplicationSettings>();
            UseLocalizedFunctionsSettings useLocalizedFunctions = (UseLocalizedFunctionsSettings)ModuleSettings.AppSettings.Excel.UseLocalizedFunctions;

            // A null old value falls back to a default with UseLocalizedFunctions set to true.
            appSettings.UseLocalizedFunctions = useLocalizedFunctions != null ? ObjectSerializer.SerializeToBinary(useLocalizedFunctions) : ObjectSerializer.SerializeToBinary(new UseLocalizedFunctionsSettings() { UseLocalizedFunctions = true });
            settingsRepository.Write(appSettings);
        }
        private void MigrateShowLocalizationSettingsBanderolSettings(ISettingsRepository settingsRepository)
        {
            IApplicationSettings appSettings = settingsRepository.Read<IApplicationSettings>();
            ShowLocalizationSettingsBanderolSettings showLocalizationSettingsBanderol = (ShowLocalizationSettingsBanderolSettings)ModuleSettings.AppSettings.Excel.ShowLocalizationSettingsBanderol;
            
            // A null old value falls back to a default with Show set to true.
            appSettings.ShowLocalizationSettingsBanderol = showLocalizationSettingsBanderol != null ? ObjectSerializer.SerializeToBinary(showLocalizationSettingsBanderol) : ObjectSerializer.SerializeToBinary(new ShowLocalizationSettingsBanderolSettings() {Show = true});
            settingsRepository.Write(appSettings);
        }

        private void MigrateInfoPopupSettings(ISettingsRepository settingsRepository)
        {
            // Uses IInfoPopupSettings, a different settings object from the other eight steps,
            // which all update IApplicationSettings.
            IInfoPopupSettings settings = settingsRepository.Read<IInfoPopupSettings>();

            // The old store keeps each popup's state as a string, keyed by name.
            Dictionary<string, string> infoPopups = (Dictionary<string, string>)ModuleSettings.AppSettings.Excel.InfoPopups;
            System.Collections.Generic.Dictionary<string, InfoPopupState> value = null;

            if (infoPopups != null)
            {
                // Created whenever old data exists, so an old dictionary whose entries are all
                // rejected is saved as an empty JSON object, not as null.
                value = new System.Collections.Generic.Dictionary<string, InfoPopupState>();

                foreach (var infoPopup in infoPopups)
                {
                    // An entry is kept only if its text parses as an int and that int is a defined
                    // InfoPopupState member; for example, a value of "abc" fails the parse and is
                    // dropped without an error.
                    if (int.TryParse(infoPopup.Value, out int val)
                        && Enum.IsDefined(typeof(InfoPopupState), val))
                    {
                        // Keys come from an existing dictionary and are each added once, so Add
                        // does not hit a duplicate key here.
                        value.Add(infoPopup.Key, (InfoPopupState)val);
                    }
                }
            }

            // Serializes through the source-generated JsonSourceGenerationContext metadata for
            // Dictionary<string, InfoPopupState>; when there was no old dictionary, InfoPopups is
            // set to null.
            settings.InfoPopups = value != null ? ObjectSerializer.SerializeToJson(value, JsonSourceGenerationContext.Default.DictionaryStringInfoPopupState) : null;
            settingsRepository.Write(settings);
        }
    }
}
