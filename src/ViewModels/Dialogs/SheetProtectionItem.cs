/*
 * A checkable sheet-protection option with a localized label; IsChecked raises PropertyChanged on
 * change so a bound check box stays in step.
 */
using OfficeSuite.Localization;
using System.ComponentModel;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal class SheetProtectionItem : INotifyPropertyChanged
    {
        private bool isChecked;

        internal SheetProtectionItem(bool isChecked, string name)
        {
            this.isChecked = isChecked;
            // name is a localization key; DisplayText holds the looked-up text and, as an
            // auto-property, raises no change notification.
            DisplayText = LocalizersRegistry.Localize(name);
        }

        public virtual bool IsChecked
        {
            get
            {
                return isChecked;
            }

            set
            {
                if (value != isChecked)
                {
                    isChecked = value;
                    RaisePropertyChanged("IsChecked");
                }
            }
        }

        public string DisplayText { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string v)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(v));
        }
    }
}
