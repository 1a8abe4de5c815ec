/*
 * Keeps spreadsheet user preferences behind static properties that read and write
 * IExcelSettingsService, resolved from CommonServiceLocator on every access, so nothing is cached
 * here. Each small [Serializable] class wraps one preference and offers ValueEquals for comparison
 * by value. The getters for editing preferences substitute a shared default object when the
 * service holds null, while the last-used margin, scaling and page properties return the stored
 * value as is. Setters first read the current value and write only when the new one differs both
 * by reference and by ValueEquals. The static constructor subscribes to the application settings
 * repository and re-raises every changed property name on the UI thread through
 * GlobalControlEvents.OnSharedSettingsChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ExcelLibInterop;
using MobiSystems;
using Spreadsheet.EventSources;
using Spreadsheet.Services;
using Spreadsheet.Settings;

namespace Spreadsheet.Utils
{
    [Serializable]
    public class CanInsertPasteCellsSetting
    {
        public bool CanInsertPaste { get; set; }

        /// <summary>
        /// Returns false for null or for any other type; otherwise compares the flag.
        /// </summary>
        public bool ValueEquals(object obj)
        {
            CanInsertPasteCellsSetting settings = obj as CanInsertPasteCellsSetting;
            return settings != null && settings.CanInsertPaste == CanInsertPaste;
        }
    }
    [Serializable]
    public class EnterKeyDirectionSetting
    {
        public KeyDirection Key { get; set; }

        public bool ValueEquals(object obj)
        {
            EnterKeyDirectionSetting keyEnterDirectionSetting = obj as EnterKeyDirectionSetting;
            return keyEnterDirectionSetting != null && keyEnterDirectionSetting.Key == Key;
        }
    }

    [Serializable]
    public class PrintScaleSettings
    {
        public bool FitToPage { get; set; }
        public uint FitToWidth { get; set; }
        public uint FitToHeight { get; set; }
        public double Scale { get; set; }

        /// <summary>
        /// Every field must match exactly, Scale included, with no tolerance on the double.
        /// </summary>
        public bool ValueEquals(object obj)
        {
            PrintScaleSettings settings = obj as PrintScaleSettings;
            return settings != null
                && settings.FitToPage == FitToPage
                && settings.FitToWidth == FitToWidth
                && settings.FitToHeight == FitToHeight
                && settings.Scale == Scale;
        }
    }
    [Serializable]
    public class PageSettings
    {
        public double Width { get; set; }
        public double Height { get; set; }

        /// <summary>
        /// Width and height count as equal within 0.0001, so 210.00005 matches 210, while a gap of
        /// 0.001 does not.
        /// </summary>
        public bool ValueEquals(object obj)
        {
            PageSettings pageSettings = obj as PageSettings;
            return pageSettings != null && Math.Abs(pageSettings.Width - Width) < 0.0001 && Math.Abs(pageSettings.Height - Height) < 0.0001;
        }
    }

    [Serializable]
    public class AutoCompleteSettings
    {
        public bool AutoComplete { get; set; }

        public bool ValueEquals(object obj)
        {
            AutoCompleteSettings autoCompleteSettings = obj as AutoCompleteSettings;
            return autoCompleteSettings != null && autoCompleteSettings.AutoComplete == AutoComplete;
        }
    }

    [Serializable]
    public class UseLocalizedFunctionsSettings
    {
        public bool UseLocalizedFunctions { get; set; }

        public bool ValueEquals(object obj)
        {
            UseLocalizedFunctionsSettings localizedFunctionsSettings = obj as UseLocalizedFunctionsSettings;
            return localizedFunctionsSettings != null && localizedFunctionsSettings.UseLocalizedFunctions == UseLocalizedFunctions;
        }
    }

    [Serializable]
    public class ShowLocalizationSettingsBanderolSettings
    {
        public bool Show { get; set; }

        public bool ValueEquals(object obj)
        {
            ShowLocalizationSettingsBanderolSettings showLocalizationSettingsBanderolSettings = obj as ShowLocalizationSettingsBanderolSettings;
            return showLocalizationSettingsBanderolSettings != null && showLocalizationSettingsBanderolSettings.Show == Show;
        }
    }

    public class ExcelSharedSettings
    {
        /// <summary>
        /// These defaults are handed out by the getters below when the service has no value. The
        /// same instance is returned each time, so a change to it changes what every later caller
        /// sees.
        /// </summary>
        static EnterKeyDirectionSetting _defaultKey = new EnterKeyDirectionSetting() { Key = KeyDirection.Down };
        static CanInsertPasteCellsSetting _defInsertPasteSettings = new CanInsertPasteCellsSetting() { CanInsertPaste = false };
        static AutoCompleteSettings _defAutoComplete = new AutoCompleteSettings() { AutoComplete = true };
        static UseLocalizedFunctionsSettings _defUseLocalizedFunctions = new UseLocalizedFunctionsSettings() { UseLocalizedFunctions = true };
        static ShowLocalizationSettingsBanderolSettings _defShowLocalizationSettingsBanderol = new ShowLocalizationSettingsBanderolSettings() { Show = true };

        private static IExcelSettingsService GetSettingsService()
        {
            return CommonServiceLocator.ServiceLocator.Current.GetInstance<IExcelSettingsService>();
        }

        private static OfficeSuite.Settings.IApplicationSettingsRepository GetSettingsRepository()
        {
            return CommonServiceLocator.ServiceLocator.Current.GetInstance<OfficeSuite.Settings.IApplicationSettingsRepository>();
        }

        /// <summary>
        /// Runs once, on the first use of any static member, and resolves the repository at that
        /// point, so the service locator has to be configured by then.
        /// </summary>
        static ExcelSharedSettings()
        {
            OfficeSuite.Settings.IApplicationSettingsRepository repo = GetSettingsRepository();
            IApplicationSettingsExtensions.SubscribeForNotifications<IApplicationSettings>(repo, ApplicationSettings_PropertiesChanged, null);
        }

        /// <summary>
        /// Only static members are used, and the constructor is private so that no instance is
        /// made.
        /// </summary>
        private ExcelSharedSettings() { }

        private static void ApplicationSettings_PropertiesChanged(IEnumerable<string> propertyNames)
        {
            // InvokeAsync moves the events to the UI thread and returns at once. The name sequence
            // is enumerated there later, and each name is raised as its own event with a null
            // sender.
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                foreach (string propertyName in propertyNames)
                {
                    GlobalControlEvents.OnSharedSettingsChanged(null, new PropertyChangedEventArgs(propertyName));
                }
            });
        }

        internal static MarginSettings LastUserMargins
        {
            get
            {
                // Last-used values have no default, so a null from the service is returned as is.
                IExcelSettingsService settingsService = GetSettingsService();
                return settingsService.LastUserMargins;
            }
            set
            {
                // ValueEquals is tried only on a non-null value, so setting null while a value is
                // stored writes null to the service.
                MarginSettings curVal = LastUserMargins;
                if (value == curVal || (value != null && value.ValueEquals(curVal)))
                    return;

                IExcelSettingsService settingsService = GetSettingsService();
                settingsService.LastUserMargins = value;
            }
        }

        internal static PrintScaleSettings LastUserPrintScaling
        {
            get
            {
                IExcelSettingsService settingsService = GetSettingsService();
                return settingsService.LastUserPrintScaling;
            }
            set
            {
                PrintScaleSettings curVal = LastUserPrintScaling;
                if (value == curVal || (value != null && value.ValueEquals(curVal)))
                    return;

                IExcelSettingsService settingsService = GetSettingsService();
                settingsService.LastUserPrintScaling = value;
            }
        }

        internal static PageSettings LastUserPageSettings
        {
            get
            {
                IExcelSettingsService settingsService = GetSettingsService();
                return settingsService.LastUserPageSettings;
            }
            set
            {
                PageSettings curValue = LastUserPageSettings;
                if (value == curValue || (value != null && value.ValueEquals(curValue)))
                    return;

                IExcelSettingsService settingsService = GetSettingsService();
                settingsService.LastUserPageSettings = value;
            }
        }

        internal static EnterKeyDirectionSetting KeyEnterDirection
        {
            get
            {
                IExcelSettingsService settingsService = GetSettingsService();
                // With nothing stored, this returns the shared Down default. A later set with Key
                // = Down matches it by ValueEquals, so nothing is written and the service keeps
                // null.
                return settingsService.KeyEnterDirection ?? _defaultKey;
            }
            set
            {
                // The comparison is against the getter's result, default included, not against the
                // raw stored value.
                EnterKeyDirectionSetting curValue = KeyEnterDirection;
                if (value == curValue || (value != null && value.ValueEquals(curValue)))
                    return;

                IExcelSettingsService settingsService = GetSettingsService();
                settingsService.KeyEnterDirection = value;
            }
        }

        internal static CanInsertPasteCellsSetting InsertPasteSettings
        {
            get
            {
                IExcelSettingsService settingsService = GetSettingsService();
                return settingsService.InsertPasteSettings ?? _defInsertPasteSettings;
            }
            set
            {
                CanInsertPasteCellsSetting curValue = InsertPasteSettings;
                if (value == curValue || (value != null && value.ValueEquals(curValue)))
                    return;

                IExcelSettingsService settingsService = GetSettingsService();
                settingsService.InsertPasteSettings = value;
            }
        }

        internal static AutoCompleteSettings AutoComplete
        {
            get
            {
                IExcelSettingsService settingsService = GetSettingsService();
                return settingsService.AutoComplete ?? _defAutoComplete;
            }
            set
            {
                AutoCompleteSettings curValue = AutoComplete;
                if (value == curValue || (value != null && value.ValueEquals(curValue)))
                    return;

                IExcelSettingsService settingsService = GetSettingsService();
                settingsService.AutoComplete = value;
            }
        }

        public static UseLocalizedFunctionsSettings UseLocalizedFunctions
        {
            get
            {
                IExcelSettingsService settingsService = GetSettingsService();
                // ExcelLibInterface.Initialize passes the flag from this getter to
                // ExcelLib.Initialize.
                return settingsService.UseLocalizedFunctions ?? _defUseLocalizedFunctions;
            }
            set
            {
                UseLocalizedFunctionsSettings curValue = UseLocalizedFunctions;
                if (value == curValue || (value != null && value.ValueEquals(curValue)))
                    return;

                IExcelSettingsService settingsService = GetSettingsService();
                settingsService.UseLocalizedFunctions = value;
            }
        }

        public static ShowLocalizationSettingsBanderolSettings ShowLocalizationSettingsBanderol
        {
            get
            {
                IExcelSettingsService settingsService = GetSettingsService();
                return settingsService.ShowLocalizationSettingsBanderol ?? _defShowLocalizationSettingsBanderol;
            }
            set
            {
                ShowLocalizationSettingsBanderolSettings curValue = ShowLocalizationSettingsBanderol;
                if (value == curValue || (value != null && value.ValueEquals(curValue)))
                    return;

                IExcelSettingsService settingsService = GetSettingsService();
                settingsService.ShowLocalizationSettingsBanderol = value;
            }
        }
    }
}
