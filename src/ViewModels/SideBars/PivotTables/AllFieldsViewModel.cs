/*
 * Keeps a list of pivot field items in step with the field data that comes from the spreadsheet
 * library. The list is updated in place by position, so existing items are reused rather than
 * rebuilt. GetField finds an item by name.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace Spreadsheet.ViewModels.SideBars.PivotTables
{
    public class AllFieldsViewModel : INotifyPropertyChanged
    {
        private FieldsViewModel parent;
        private ObservableCollection<PivotField> pivot_fields = new ObservableCollection<PivotField>();

        public AllFieldsViewModel(FieldsViewModel Parent)
        {
            parent = Parent;
        }

        public ObservableCollection<PivotField> PivotFields
        {
            get { return pivot_fields; }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        #region Update UI methods
        /// <summary>
        /// Existing PivotField objects are reused by position, and only the count is adjusted. With
        /// 3 items and 5 incoming fields, items 0 to 2 are updated and 2 are appended; with 2
        /// incoming fields, items 0 and 1 are updated and the item at index 2 is removed. Each item
        /// also gets its index and the toggle command. Null data leaves the list as it was.
        /// </summary>
        internal void UpdateFromModel(ExcelLibInterop.PivotBuildUIData data, ICommand toggleField)
        {
            if (data != null)
            {
                int index = 0;
                foreach(ExcelLibInterop.PivotFieldUIData item in data.FieldsData)
                {
                    if (index == PivotFields.Count)
                        PivotFields.Add(new PivotField());

                    PivotFields[index].Set(item, (uint)index, toggleField);

                    index++;
                }

                while (index < PivotFields.Count)
                    PivotFields.RemoveAt(index);
            }
        }
        #endregion


        /// <summary>
        /// Returns the first field whose Name matches exactly. Where never yields null, so when no
        /// field has that name, First throws instead of returning null.
        /// </summary>
        internal PivotField GetField(string field_name)
        {
            var list = PivotFields.Where(c => c.Name == field_name)?.ToList();
            return list?.First();
        }
    }
}
