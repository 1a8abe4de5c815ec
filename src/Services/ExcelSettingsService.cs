/*
 * Stores the user's print and editing preferences in the application settings repository as binary
 * blobs. Each getter reads the settings, deserializes the matching byte array into its settings
 * type, and returns null when nothing is stored. Each setter serializes the value, or uses null
 * for a null value, and assigns the result inside a Write callback. No value is kept in this
 * object between calls.
 */
using System.Text.Json;
using MobiSystems.Serialization;
using ExcelLibInterop;
using OfficeSuite.Settings;
using Spreadsheet.Utils;
using MobiSystems.Configuration.LocalStorageSettings;
using Spreadsheet.Settings;

namespace Spreadsheet.Services
{
    internal class ExcelSettingsService : IExcelSettingsService
    {
        /// <summary>
        /// The only state here; all preferences live in the repository.
        /// </summary>
        private readonly IApplicationSettingsRepository applicationSettingsRepository;

        public ExcelSettingsService(IApplicationSettingsRepository applicationSettingsRepository)
            => this.applicationSettingsRepository = applicationSettingsRepository;

        public MarginSettings LastUserMargins
        {
            get
            {
                // Stays null, and is returned as null, when no bytes are stored or the array is
                // empty, as before any margins were saved.
                MarginSettings lastUserMargins = null;
                // Reads the settings on every get; nothing is cached between calls.
                var settings = applicationSettingsRepository.Read<Spreadsheet.Settings.IApplicationSettings>();
                var lastUserMarginsBytes = settings.LastUserMargins;
                // Both checks are needed: a missing value gives null and a stored empty array
                // gives zero length, and neither is passed to the deserializer.
                if (lastUserMarginsBytes != null && lastUserMarginsBytes.Length > 0)
                {
                    lastUserMargins = ObjectSerializer.DeserializeFromBinary<MarginSettings>(lastUserMarginsBytes);
                }
                return lastUserMargins;
            }
            set
            {
                // A null value is written as null, so assigning null clears the saved margins and
                // the next get returns null.
                var valueBytes = value != null ? ObjectSerializer.SerializeToBinary(value) : null;
                // The lambda assigns only LastUserMargins.
                applicationSettingsRepository.Write(settings => settings.LastUserMargins = valueBytes);
            }
        }

        /// <summary>
        /// Same read and write pattern as LastUserMargins, for the last print scaling.
        /// </summary>
        public PrintScaleSettings LastUserPrintScaling
        {
            get
            {
                PrintScaleSettings lastUserPrintScaling = null;
                var settings = applicationSettingsRepository.Read<Spreadsheet.Settings.IApplicationSettings>();
                var lastUserPrintScalingBytes = settings.LastUserPrintScaling;
                if (lastUserPrintScalingBytes != null && lastUserPrintScalingBytes.Length > 0)
                {
                    lastUserPrintScaling = ObjectSerializer.DeserializeFromBinary<PrintScaleSettings>(lastUserPrintScalingBytes);
                }

                return lastUserPrintScaling;
            }
            set
            {
                // Writes null for a null scaling, so a later get also returns null.
                var valueBytes = value != null ? ObjectSerializer.SerializeToBinary(value) : null;
                applicationSettingsRepository.Write(settings => settings.LastUserPrintScaling = valueBytes);
            }
        }

        /// <summary>
        /// Changes to a returned object reach storage only when the object is assigned back through
        /// this setter.
        /// </summary>
        public PageSettings LastUserPageSettings
        {
            get
            {
                PageSettings lastUserPageSettings = null;
                var settings = applicationSettingsRepository.Read<Spreadsheet.Settings.IApplicationSettings>();
                var lastUserPageSettingsBytes = settings.LastUserPageSettings;
                if (lastUserPageSettingsBytes != null && lastUserPageSettingsBytes.Length > 0)
                {
                    lastUserPageSettings = ObjectSerializer.DeserializeFromBinary<PageSettings>(lastUserPageSettingsBytes);
                }

                return lastUserPageSettings;
            }
            set
            {
                var valueBytes = value != null ? ObjectSerializer.SerializeToBinary(value) : null;
                applicationSettingsRepository.Write(settings => settings.LastUserPageSettings = valueBytes);
            }
        }

        /// <summary>
        /// Null until a direction has been saved.
        /// </summary>
        public EnterKeyDirectionSetting KeyEnterDirection
        {
            get
            {
                EnterKeyDirectionSetting keyEnterDirection = null;
                var settings = applicationSettingsRepository.Read<Spreadsheet.Settings.IApplicationSettings>();
                // An empty array counts as unset, the same as null.
                var keyEnterDirectionBytes = settings.KeyEnterDirection;
                if (keyEnterDirectionBytes != null && keyEnterDirectionBytes.Length > 0)
                {
                    keyEnterDirection = ObjectSerializer.DeserializeFromBinary<EnterKeyDirectionSetting>(keyEnterDirectionBytes);
                }

                return keyEnterDirection;
            }
            set
            {
                var valueBytes = value != null ? ObjectSerializer.SerializeToBinary(value) : null;
                applicationSettingsRepository.Write(settings => settings.KeyEnterDirection = valueBytes);
            }
        }

        /// <summary>
        /// Round-tripped through the same binary serializer as the other settings.
        /// </summary>
        public CanInsertPasteCellsSetting InsertPasteSettings
        {
            get
            {
                CanInsertPasteCellsSetting insertPasteSettings = null;
                var settings = applicationSettingsRepository.Read<Spreadsheet.Settings.IApplicationSettings>();
                var insertPasteSettingsBytes = settings.InsertPasteSettings;
                if (insertPasteSettingsBytes != null && insertPasteSettingsBytes.Length > 0)
                {
                    insertPasteSettings = ObjectSerializer.DeserializeFromBinary<CanInsertPasteCellsSetting>(insertPasteSettingsBytes);
                }

                return insertPasteSettings;
            }
            set
            {
                // Serialization happens before Write, so the callback only stores the finished
                // bytes.
                var valueBytes = value != null ? ObjectSerializer.SerializeToBinary(value) : null;
                applicationSettingsRepository.Write(settings => settings.InsertPasteSettings = valueBytes);
            }
        }

        /// <summary>
        /// A null assignment removes the stored value, as for every property here.
        /// </summary>
        public AutoCompleteSettings AutoComplete
        {
            get
            {
                AutoCompleteSettings autocomplete = null;
                var settings = applicationSettingsRepository.Read<Spreadsheet.Settings.IApplicationSettings>();
                var autocompleteBytes = settings.AutoComplete;
                if (autocompleteBytes != null && autocompleteBytes.Length > 0)
                {
                    autocomplete = ObjectSerializer.DeserializeFromBinary<AutoCompleteSettings>(autocompleteBytes);
                }

                return autocomplete;
            }
            set
            {
                var valueBytes = value != null ? ObjectSerializer.SerializeToBinary(value) : null;
                applicationSettingsRepository.Write(settings => settings.AutoComplete = valueBytes);
            }
        }

        public UseLocalizedFunctionsSettings UseLocalizedFunctions
        {
            get
            {
                UseLocalizedFunctionsSettings useLocalizedFunctions = null;
                var settings = applicationSettingsRepository.Read<Spreadsheet.Settings.IApplicationSettings>();
                // Takes the UseLocalizedFunctions byte array from the settings just read.
                var useLocalizedFunctionsBytes = settings.UseLocalizedFunctions;
                if (useLocalizedFunctionsBytes != null && useLocalizedFunctionsBytes.Length > 0)
                {
                    useLocalizedFunctions = ObjectSerializer.DeserializeFromBinary<UseLocalizedFunctionsSettings>(useLocalizedFunctionsBytes);
                }

                return useLocalizedFunctions;
            }
            set
            {
                var valueBytes = value != null ? ObjectSerializer.SerializeToBinary(value) : null;
                applicationSettingsRepository.Write(settings => settings.UseLocalizedFunctions = valueBytes);
            }
        }

        public ShowLocalizationSettingsBanderolSettings ShowLocalizationSettingsBanderol
        {
            get
            {
                ShowLocalizationSettingsBanderolSettings showFunctionsNameLocalizationBanderol = null;
                var settings = applicationSettingsRepository.Read<Spreadsheet.Settings.IApplicationSettings>();
                var showFunctionsNameLocalizationBanderolBytes = settings.ShowLocalizationSettingsBanderol;
                if (showFunctionsNameLocalizationBanderolBytes != null && showFunctionsNameLocalizationBanderolBytes.Length > 0)
                {
                    showFunctionsNameLocalizationBanderol = ObjectSerializer.DeserializeFromBinary<ShowLocalizationSettingsBanderolSettings>(showFunctionsNameLocalizationBanderolBytes);
                }

                return showFunctionsNameLocalizationBanderol;
            }
            set
            {
                // Stores the serialized banderol setting, or null.
                var valueBytes = value != null ? ObjectSerializer.SerializeToBinary(value) : null;
                applicationSettingsRepository.Write(settings => settings.ShowLocalizationSettingsBanderol = valueBytes);
            }
        }
    }
}
