/*
 * Exposes the Enter-key move direction as a list index for a settings selector and keeps it in
 * step with the shared setting both ways. The constructor builds the four localized choices and
 * loads the current direction. The setter writes a new shared setting when the index changes, and
 * the SharedSettingsChanged handler reloads the value when that setting is reported changed.
 */
using System.ComponentModel;
using System.Collections.Generic;
using OfficeSuite.Localization;
using Spreadsheet.EventSources;
using Spreadsheet.Utils;

namespace Spreadsheet.ViewModels {

    public class FileMenuSettingsDirectionViewModel : INotifyPropertyChanged
    {
        public FileMenuSettingsDirectionViewModel()
        {
            // List order must match the numeric KeyDirection values, because SelectedEnterIndex
            // casts positions straight to and from that enum.
            displayEnterValues = new List<string> { LocalizersRegistry.Localize("EnterMoveDown"), LocalizersRegistry.Localize("EnterMoveRight"), LocalizersRegistry.Localize("EnterMoveUp"), LocalizersRegistry.Localize("EnterMoveLeft") };
            selectedEnterIndex = ExcelSharedSettings.KeyEnterDirection.Key;
            GlobalControlEvents.SharedSettingsChanged += GlobalControlEvents_SharedSettingsChanged;
        }

        private void GlobalControlEvents_SharedSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "KeyEnterDirection")
            {
                // The field is set directly rather than through the setter, so a reload does not
                // write the setting back.
                selectedEnterIndex = ExcelSharedSettings.KeyEnterDirection.Key;
                RaisePropertyChanged("SelectedEnterIndex");
            }       
        }

        public event PropertyChangedEventHandler PropertyChanged;
        
        public List<string> DisplayEnterValues { get { return displayEnterValues; } }

        public int SelectedEnterIndex { get { return (int)selectedEnterIndex; } set
            {
                // An unchanged index writes nothing and raises no notification.
                if (value != (int)selectedEnterIndex)
                {
                    selectedEnterIndex = (KeyDirection)value;
                    ExcelSharedSettings.KeyEnterDirection = new EnterKeyDirectionSetting() { Key = selectedEnterIndex };
                    RaisePropertyChanged("SelectedEnterIndex");
                }
            }
        }

        protected void RaisePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private List<string> displayEnterValues;

        private KeyDirection selectedEnterIndex;
    }
}
