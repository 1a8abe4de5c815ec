/*
 * Adds a Sheets preferences page to the shared file-menu settings and exposes its options: the
 * data-loss banderol switch, cell autocomplete and localized function names. Autocomplete and
 * localized functions are read from and written to shared Excel settings.
 * SheetsPreferencesViewModel also listens to a global settings-changed event, so changes made
 * elsewhere refresh its bindings.
 */
using System;
using System.Collections.ObjectModel;
using MSAppNS.Controls.FileMenuWindow.Settings.ViewModels;
using OfficeSuite.Localization;
using Spreadsheet.EventSources;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels.Ribbon;
using Color = System.Drawing.Color;
using ColorTranslator = System.Drawing.ColorTranslator;

namespace Spreadsheet.ViewModels.FileMenu.Settings
{
    public class SheetsFileMenuSettingsViewModel : FileMenuSettingsViewModel
    {
        public SheetsFileMenuSettingsViewModel(bool enableUpdateOptions, bool enableReceiveNotificationsOption)
            : base(enableUpdateOptions, enableReceiveNotificationsOption)
        { }

        protected override ObservableCollection<SettingsViewModelBase> GenerateOptions()
        {
            // Keeps the base options in their order and appends the Sheets page last.
            var options = base.GenerateOptions();
            options.Add(new SheetsPreferencesViewModel());

            return options;
        }
    }

    public class SheetsPreferencesViewModel : SelectableItemViewModel
    {
        private readonly MSAppNS.Banderols.UI.PossibleDataLossBanderol.PossibleDataLossBanderolSettngs _dataLossSettings;
        private bool _restartDialogShown = false;

        public SheetsPreferencesViewModel()
            : base(string.Format(LocalizersRegistry.Localize("FileMenuSettings_CurrentApp_Preferences"),
                                 LocalizersRegistry.Localize("SheetsShortApplicationName")),
                   "SheetsPreferences")
        {
            _dataLossSettings = new MSAppNS.Banderols.UI.PossibleDataLossBanderol.PossibleDataLossBanderolSettngs();
            // Subscribes to a static event and never unsubscribes in the shown code, so the event
            // keeps each instance reachable.
            GlobalControlEvents.SharedSettingsChanged += GlobalControlEvents_SharedSettingsChanged;
        }

        private void GlobalControlEvents_SharedSettingsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // The shared setting is named "AutoComplete", but the bound property is
                // ShouldAutoComplete, so the name is translated here.
                case "AutoComplete":
                    RaisePropertyChanged(nameof(ShouldAutoComplete));
                    break;
                case nameof(UseLocalizedFunctions):
                    RaisePropertyChanged(nameof(UseLocalizedFunctions));
                    break;
            }
        }

        /// <summary>
        /// The option is hidden only when the localized flag string is exactly "0".
        /// </summary>
        public bool IsUseLocalizedFunctionsVisible => LocalizersRegistry.Localize("SheetsHasLocalizedFunctions") != "0";

        public bool ShouldDisplayDataLossBanderol
        {
            get { return !_dataLossSettings.IsDisabled; }
            set
            {
                // The stored flag is inverted: showing the banderol means it is not disabled.
                _dataLossSettings.IsDisabled = !value;
                RaisePropertyChanged(nameof(ShouldDisplayDataLossBanderol));
            }
        }

        public bool ShouldAutoComplete
        {
            get { return ExcelSharedSettings.AutoComplete.AutoComplete; }
            set
            {
                // Replaces the whole settings object rather than mutating it, so the shared
                // settings setter sees a new value.
                ExcelSharedSettings.AutoComplete = new AutoCompleteSettings { AutoComplete = value };
                RaisePropertyChanged(nameof(ShouldAutoComplete));
            }
        }

        public bool UseLocalizedFunctions
        {
            get { return ExcelSharedSettings.UseLocalizedFunctions.UseLocalizedFunctions; }
            set
            {
                // Acts only on a real change, so rebinding the same value neither writes the
                // setting nor shows the restart message.
                if (value != ExcelSharedSettings.UseLocalizedFunctions.UseLocalizedFunctions)
                {
                    ExcelSharedSettings.UseLocalizedFunctions = new UseLocalizedFunctionsSettings { UseLocalizedFunctions = value };
                    RaisePropertyChanged(nameof(UseLocalizedFunctions));

                    // The restart notice appears at most once per view-model instance, however
                    // many times the option is toggled.
                    if (!_restartDialogShown)
                    {
                        _restartDialogShown = true;
                        // The message box is queued on the dispatcher, so the setter and its
                        // property-changed notification finish before the box opens.
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        { MSAppNS.MSMessageBox.Show(OfficeSuite.Localization.LocalizersRegistry.Localize("miSettingsSystemRestart"), OfficeSuite.Localization.LocalizersRegistry.Localize("SheetsApplicationName")); }));
                    }
                }
            }
        }
    }
}
