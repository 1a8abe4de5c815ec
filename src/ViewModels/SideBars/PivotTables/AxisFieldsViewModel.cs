/*
 * Holds the fields placed on one pivot table axis and handles dropping, moving, renaming and
 * deleting them. Each axis keeps two lists: ActualFields is the working list that edits change and
 * that FieldsViewModel reads back into the build data, while Fields is the bound collection that
 * SyncUIList brings in step with it by position. Moves go through MoveField, which on the values
 * axis (the one built with UseKindForName true) hands off to MoveFieldToValues. Both ask the
 * parent FieldsViewModel to mark the source field checked and to take it off the other axes. Most
 * edits end in the parent's ApplyChanges.
 */
using ExcelLibInterop;
using OfficeSuite.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Spreadsheet.Utils;

namespace Spreadsheet.ViewModels.SideBars.PivotTables
{
    public class AxisFieldsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Owning FieldsViewModel; cross-axis work such as clearing other selections, removing a
        /// field from other axes, checking source fields and applying changes is delegated to it.
        /// </summary>
        FieldsViewModel parent;
        private string caption;
        private ImageSource icon;
        /// <summary>
        /// Working list that moves and deletes edit. A load with data replaces it with a new list,
        /// so references to an older list go stale, and Fields shows its changes only after
        /// SyncUIList.
        /// </summary>
        public List<AxisField> ActualFields { get; internal set; }
        /// <summary>
        /// Collection bound to the view; SyncUIList mirrors ActualFields into it position by
        /// position.
        /// </summary>
        public ObservableCollection<AxisField> Fields { get; set; }

        /// <summary>
        /// True for the values axis as FieldsViewModel builds them; it routes drops through
        /// MoveFieldToValues, is copied to UseKindForName of fields added by AddField, and makes
        /// RemoveField calls flagged as new do nothing.
        /// </summary>
        bool useKindForName;

        public AxisFieldsViewModel(FieldsViewModel Parent, bool UseKindForName)
        {
            parent = Parent;

            useKindForName = UseKindForName;
            Fields = new ObservableCollection<AxisField>();
        }

        AxisField _selectedField;

        /// <summary>
        /// Indicates the selected pivot table field.
        /// </summary>
        public AxisField SelectedField
        {
            get
            {
                return _selectedField;
            }
            set
            {
                if (value != _selectedField)
                {
                    _selectedField = value;

                    RaisePropertyChanged("SelectedField");

                    // Only a non-null selection clears the other axes; ClearOtherSelectedFields
                    // sets their selections to null, which takes this branch nowhere, so the calls
                    // do not bounce between axes.
                    if (_selectedField != null)
                    {
                        // Deselect fields on other axis.
                        parent.ClearOtherSelectedFields(this);
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        string automationId;

        /// <summary>
        /// Gives c a CustomName only when another entry of col with the same field index (other
        /// than ignored) already shows the name c.AutoGenName() gives. It then tries suffixes 1, 2,
        /// 3 and so on, keeping the first that no such entry displays; a '_' goes before the number
        /// when the custom name, or Name if there is none, ends in a digit, so a name ending in '2'
        /// gets '_1', '_2'. In that case Name must be non-empty.
        /// </summary>
        public void GenerateUniqueName(AxisField c, IEnumerable<AxisField> col, AxisField ignored)
        {
            // Lazy query, re-run each time Count() or the nested Where is evaluated, so each check
            // sees current display names.
            var name_conflicts = col.Where(el => el.Index == c.Index &&
                                                 el != ignored);

            if (name_conflicts != null && name_conflicts.Count() > 0)
            {
                string new_name = c.AutoGenName();

                var conflicts = name_conflicts.Where(el => el.DisplayName == new_name &&
                                                          el != ignored);
                if (conflicts != null && conflicts.Count() > 0)
                {
                    bool is_number_end = false;

                    if (!string.IsNullOrEmpty(c.CustomName))
                        is_number_end = Char.IsDigit(c.CustomName[c.CustomName.Length - 1]);
                    else
                        is_number_end = Char.IsDigit(c.Name[c.Name.Length - 1]);

                    string separator = is_number_end ? "_" : String.Empty;

                    int idx = 1;

                    do
                    {
                        new_name = c.AutoGenName(separator + idx.ToString());

                        conflicts = name_conflicts.Where(el => el.DisplayName == new_name &&
                                                               el != ignored);
                        idx++;
                    } while (conflicts != null && conflicts.Count() > 0);

                    // When the first auto name is free, CustomName is left untouched.
                    c.CustomName = new_name;
                }
            }
        }

        /// <summary>
        /// Queued on the dispatcher, so it runs after the drop returns: it first rebuilds the
        /// source axis's Fields from its ActualFields, which the refused move left untouched, then
        /// shows the localized wrong-area message.
        /// </summary>
        private void ShowMoveError(AxisField c)
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(delegate
            {
                c.Owner?.SyncUIList();

                MSAppNS.MSMessageBox.Show(LocalizersRegistry.Localize("Err_WrongPivotArea"), LocalizersRegistry.Localize("Sheets"));
            }));
        }

        /// <summary>
        /// Puts an AxisField built from c onto the values axis at insertIndex and advances
        /// insertIndex past it; the synthetic values field is refused. The field loses its number
        /// format and is named by kind, and when it comes from another axis or is new it gets a
        /// unique name among value entries of the same source field, so one source field can be
        /// summarised more than once. Returns true when the list changed.
        /// </summary>
        private bool MoveFieldToValues(AxisField c, ref int insertIndex)
        {
            if (c.IsValuesField)
            {
                ShowMoveError(c);
                return false;
            }

            // The values field was refused above, so this is a position into
            // AllFieldsViewModel.PivotFields.
            int model_idx = (int)UInt32.Parse(c.Index);

            var is_new_axis_field = c.Owner == null;
            var is_same_axis = c.Owner == this;


            // Set before remove_from_other_axes is read, so for a new field that flag is always
            // true; the removal block below still skips new fields.
            if (is_new_axis_field)
                parent.AllFieldsViewModel.PivotFields[model_idx].IsChecked = true;

            // Index 0 and any negative index skip the IsChecked lookup and count as checked.
            bool remove_from_other_axes = model_idx > 0 ? parent.AllFieldsViewModel.PivotFields[model_idx].IsChecked : true;

            c.Owner = this;
            c.NumberFormat = null;
            c.UseKindForName = true;

            // A reorder within the values axis keeps the existing name.
            if (!is_same_axis || is_new_axis_field)
                GenerateUniqueName(c, ActualFields, null);

            // On a same-axis reorder the old entry goes first. Example: moving the entry at 0 to
            // insertIndex 3 removes position 0, later entries shift down, so the insert goes to 2.
            if (remove_from_other_axes && !is_new_axis_field)
            {
                if (is_same_axis)
                {
                    int oldIndex = RemoveField(c);

                    if (oldIndex > -1 && insertIndex >= oldIndex)
                        insertIndex = insertIndex - 1;
                }

                // The values axis is the sender, so this takes the field off filters, rows and
                // columns; RemoveFieldFromAxes never touches the values axis, so the true flag
                // blocks nothing on those three.
                parent.RemoveFieldFromAxes(c.Index, this, true);
            }

            // Positions outside 0..Fields.Count append. After an insert insertIndex moves one on,
            // so several items dropped at 1 land at 1, 2, 3 in drag order.
            if (insertIndex < 0 || insertIndex > Fields.Count)
                ActualFields.Add(new AxisField(c));
            else
            {
                ActualFields.Insert(insertIndex, new AxisField(c));
                insertIndex = insertIndex + 1;
            }

            return true;
        }

        /// <summary>
        /// Moves or adds one dragged field to this axis. Null fails, the values axis delegates to
        /// MoveFieldToValues, and the filters axis refuses the synthetic values field with an
        /// error. Returns whether ActualFields changed.
        /// </summary>
        private bool MoveField(AxisField c, ref int insertIndex)
        {
            if (c != null)
            {
                if (useKindForName)
                {
                    return MoveFieldToValues(c, ref insertIndex);
                }
                else
                {
                    if (this == parent.FiltersViewModel && c.IsValuesField)
                    {
                        ShowMoveError(c);
                        return false;
                    }

                    int model_idx = (int)UInt32.Parse(c.Index);

                    bool is_new_field = c.Owner == null;

                    // Read before IsChecked is set below, so a new, still unchecked field takes
                    // the removal path only when its index is 0 or lower.
                    bool remove_from_other_axes = model_idx > 0 ? parent.AllFieldsViewModel.PivotFields[model_idx].IsChecked : true;

                    if (is_new_field)
                        parent.AllFieldsViewModel.PivotFields[model_idx].IsChecked = true;

                    // A value-axis entry whose field already sits on filters, rows or columns is
                    // replaced by a fresh entry with only Index and Name. That entry has no Owner,
                    // so nothing is removed from the values axis and the value entry stays;
                    // otherwise c keeps its Owner and is taken out of that owner's list below.
                    if (c.UseKindForName && parent.InAxesExceptValues(c.Index))
                        c = new AxisField()
                        {
                            Index = c.Index,
                            Name = c.Name,
                        };

                    // RemoveField(c) matches by index and display name, so only this entry leaves
                    // the old axis.
                    if (c.Owner != this)
                    {
                        c.Owner?.RemoveField(c);
                        c.Owner = this;
                    }

                    c.UseKindForName = false;

                    if (remove_from_other_axes)
                    {
                        // Drops the first entry of the same field already on this axis, adjusting
                        // insertIndex as in MoveFieldToValues, then clears the field from
                        // whichever of filters, rows and columns is not this axis.
                        int oldIndex = RemoveField(c.Index);

                        if (oldIndex > -1 && insertIndex >= oldIndex)
                            insertIndex = insertIndex - 1;

                        parent.RemoveFieldFromAxes(c.Index, this, is_new_field);
                    }

                    // Same append-or-insert rule as in MoveFieldToValues.
                    if (insertIndex < 0 || insertIndex > Fields.Count)
                        ActualFields.Add(new AxisField(c));
                    else
                    {
                        ActualFields.Insert(insertIndex, new AxisField(c));
                        insertIndex = insertIndex + 1;
                    }

                    return true;
                }
            }
            return false;
        }

        internal bool HasValuesFields()
        {
            return -1 != ValuesFieldsPos();
        }

        /// <summary>
        /// Position of the synthetic values field in ActualFields, or -1; DoUpdatePivotTable sends
        /// this as the values field's position.
        /// </summary>
        internal int ValuesFieldsPos()
        {
            for (int i = 0; i < ActualFields.Count; ++i)
                if (ActualFields[i].IsValuesField)
                    return i;

            return -1;
        }

        /// <summary>
        /// Removes the first entry for the given field index and returns its old position, or -1.
        /// With is_new set on the values axis nothing is removed, so value entries survive.
        /// </summary>
        internal int RemoveField(string index, bool is_new = false)
        {
            if (is_new && useKindForName) return -1;

            var rm = ActualFields.FirstOrDefault(v => v.Index == index);

            if (rm != null)
            {
                var pos = ActualFields.IndexOf(rm);
                ActualFields.RemoveAt(pos);
                return pos;
            }

            return -1;
        }

        /// <summary>
        /// Returns the removed position or -1; callers use it to shift their insert index.
        /// </summary>
        internal int RemoveField(AxisField c, bool is_new = false)
        {
            if (is_new && useKindForName) return -1;

            // The entry is found in ActualFields by field index and display name, so the position
            // does not depend on Fields being in step with ActualFields.
            var pos = ActualFields.FindIndex(v => v.Index == c.Index && v.DisplayName == c.DisplayName);

            if (pos > -1)
                ActualFields.RemoveAt(pos);

            return pos;
        }

        /// <summary>
        /// Stops at the first values field; returning straight after Remove keeps the foreach from
        /// continuing over the changed list, which List&lt;T&gt; would reject.
        /// </summary>
        internal bool RemoveValuesField()
        {
            foreach (var item in ActualFields)
            {
                if (item.IsValuesField)
                {
                    ActualFields.Remove(item);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Items that are not AxisField become null and MoveField skips them. insertIndex is passed
        /// by ref, so each moved item advances the position for the next. The |= operator still
        /// calls MoveField for every item after one succeeds, and ApplyChanges runs once, only if
        /// something moved.
        /// </summary>
        internal void Drop(IEnumerable draggedItems, int insertIndex)
        {
            bool has_changed = false;

            foreach (var item in draggedItems)
            {
                var field = item as AxisField;

                has_changed |= MoveField(field, ref insertIndex);
            }

            if (has_changed)
            {
                parent.ApplyChanges();
            }
        }

        #region Commands

        public string Caption
        {
            get
            {
                return caption;
            }
            set
            {
                if (value != caption)
                {
                    caption = value;
                    RaisePropertyChanged("Caption");
                }
            }
        }

        public ImageSource Icon
        {
            get
            {
                return this.icon;
            }
            set
            {
                if (value != this.icon)
                {
                    this.icon = value;
                    this.RaisePropertyChanged("Icon");
                }
            }
        }

        public string AutomationId
        {
            get
            {
                return automationId;
            }
            set
            {
                if (value != automationId)
                {
                    automationId = value;
                    RaisePropertyChanged("AutomationId");
                }
            }
        }

        /// <summary>
        /// Only the values axis reports settings.
        /// </summary>
        public bool HasSettings => useKindForName;

        /// <summary>
        /// Mirrors the parent's DeferUpdates on each read; no change notification is raised for it
        /// here.
        /// </summary>
        public bool DefersUpdates => parent.DeferUpdates;


        /// <summary>
        /// Loads filters, rows or columns from the source-field positions in the build data. Each
        /// position looks up pivotFields by position, checks that field and defaults to Sum for
        /// numeric fields and Count otherwise. SelectedField is cleared first so no selection
        /// survives into the rebuilt list.
        /// </summary>
        internal void UpdateFromModel(ObservableCollection<PivotField> pivotFields, List<uint> data)
        {
            SelectedField = null;

            if (pivotFields != null && data != null)
            {
                ActualFields = new List<AxisField>();

                foreach (var item in data)
                {
                    // uint.MaxValue - 1 marks the values field; any other value at or above 2^31
                    // casts to a negative int and is skipped.
                    if (item == uint.MaxValue - 1)
                        ActualFields.Add(new AxisField()
                        {
                            Index = item.ToString(),
                            Name = LocalizersRegistry.Localize("PivotValuesField"),
                            SubtotalKind = SubtotalType.Sum,
                            Owner = this,
                            IsValuesField = true
                        });
                    else if ((int)item >= 0)
                    {
                        var field = pivotFields.ElementAt((int)item);
                        field.IsChecked = true;

                        ActualFields.Add(new AxisField()
                        {
                            Index = item.ToString(),
                            Name = field.Name,
                            SubtotalKind = field.IsNumeric ? SubtotalType.Sum : SubtotalType.Count,
                            Owner = this,
                            NumberFormat = field.NumberFormat
                        });
                    }
                }

                // Fields is refreshed once, after the whole list is built.
                SyncUIList();
            }
            else 
            {
                ActualFields.Clear();
                Fields.Clear();
            }
        }

        /// <summary>
        /// Mirrors ActualFields into Fields by position: existing items are updated in place
        /// through Set, missing ones appended and extras removed. Example: 3 actual fields and 5 UI
        /// items update items 0 to 2, then remove position 3 twice. Only length changes raise
        /// collection add or remove notifications.
        /// </summary>
        public void SyncUIList()
        {
            int index = 0;

            foreach (var actual in ActualFields)
            {
                if (Fields.Count == index)
                {
                    Fields.Add(new AxisField());
                }

                Fields[index].Set(actual);
                index++;
            }

            while (index < Fields.Count)
                Fields.RemoveAt(index);
        }

        /// <summary>
        /// Loads the values axis from the data-field records. Each entry keeps its subtotal kind,
        /// number format and custom name and is named by kind. No values field marker is handled
        /// here, and indices of 2^31 or more are skipped.
        /// </summary>
        internal void UpdateFromModel(ObservableCollection<PivotField> pivotFields, List<PivotDataFieldUIData> data)
        {
            SelectedField = null;

            if (pivotFields != null && data != null)
            {
                ActualFields = new List<AxisField>();

                foreach (var item in data)
                {
                    if ((int)item.Index >= 0)
                    {
                        var field = pivotFields.ElementAt((int)item.Index);
                        field.IsChecked = true;

                        ActualFields.Add(new AxisField()
                        {
                            Index = item.Index.ToString(),
                            Name = field.Name,
                            SubtotalKind = item.SubtotalKind,
                            UseKindForName = true,
                            NumberFormat = item.NumberFormat,
                            Owner = this,
                            CustomName = item.CustomName,
                        });
                    }
                }

                SyncUIList();
            }
            else // reset data.
            {
                // As in the loader for the other areas, a reset leaves both lists empty.
                Fields.Clear();
                ActualFields = new List<AxisField>();
            }
        }

        #endregion

        #region Operation

        /// <summary>
        /// Appends to the end of this axis without removing the field elsewhere or applying
        /// changes; callers such as AddValuesField and DoToggleField do that. Value-axis entries
        /// take no number format.
        /// </summary>
        public void AddField(PivotField field)
        {
            if (field.Index == uint.MaxValue - 1) // the index for the values field is -2.
                ActualFields.Add(new AxisField()
                {
                    Index = field.Index.ToString(),
                    Name = LocalizersRegistry.Localize("PivotValuesField"),
                    SubtotalKind = SubtotalType.Sum,
                    Owner = this,
                    IsValuesField = true
                });
            else
            {
                ActualFields.Add(new AxisField()
                {
                    Index = field.Index.ToString(),
                    Name = field.Name,
                    SubtotalKind = SubtotalType.Sum,
                    UseKindForName = useKindForName,
                    NumberFormat = useKindForName ? null : field.NumberFormat,
                    Owner = this
                });
            }
        }

        /// <summary>
        /// ToList takes a snapshot first, so removing from ActualFields does not disturb the query.
        /// Every entry for the field goes, including repeats on the values axis.
        /// </summary>
        public void RemoveAll(PivotField field)
        {
            var idx = field.Index.ToString();

            var remove_candidates =
                ActualFields.Where(c => c.Index == idx).ToList();

            foreach (var item in remove_candidates)
                ActualFields.Remove(item);
        }

        public bool HasField(int field_index)
        {
            string idx = field_index.ToString();
            var idx_fields = ActualFields.Where(c => c.Index == idx).ToList();

            return idx_fields.Count > 0;
        }

        /// <summary>
        /// Built fresh on each read; changes to the returned list do not reach ActualFields.
        /// </summary>
        public List<AxisField> FieldsWithoutValuesField =>
            ActualFields.Where(c => !c.IsValuesField).ToList();
            
        /// <summary>
        /// new_index is read against the list after removal. Example: with 4 entries, moving 0 to 3
        /// leaves 3 entries, so 3 &gt;= Count appends at the end.
        /// </summary>
        internal void MoveFieldTo(int index, int new_index)
        {
            var item = ActualFields[index];
            ActualFields.RemoveAt(index);

            if (new_index >= ActualFields.Count)
            {
                ActualFields.Add(item);
            }
            else
            {
                ActualFields.Insert(new_index, item);
            }

            this.ApplyChanges();
        }

        /// <summary>
        /// Deleting the synthetic values field empties the whole values axis through the parent
        /// before the entry itself is removed. Pass apply false to batch several deletes before one
        /// ApplyChanges.
        /// </summary>
        internal void DeleteField(int index, bool apply = true)
        {
            if (ActualFields[index].IsValuesField)
                parent.ClearValues();
            ActualFields.RemoveAt(index);

            if (apply)
                this.ApplyChanges();
        }

        /// <summary>
        /// Finds the field in Fields and uses that position in ActualFields, which relies on
        /// SyncUIList having left both lists in the same order.
        /// </summary>
        internal void DeleteField(AxisField field, bool apply)
        {
            var pos = Fields.IndexOf(field);
            if (pos > -1)
            {
                DeleteField(pos, apply);
            }
        }

        /// <summary>
        /// Deletes the first UI entry whose index text matches the source field.
        /// </summary>
        internal void DeleteField(PivotField field, bool apply)
        {
            int pos = -1;

            for (int i = 0; i < Fields.Count; ++i)
            {
                if (Fields[i].Index == field.Index.ToString())
                {
                    pos = i;
                    break;
                }
            }

            if (pos > -1)
            {
                DeleteField(pos, apply);
            }
        }

        public void ApplyChanges()
        {
            parent.ApplyChanges();
        }

        #endregion

        #region Drag&Drop Services

        internal bool CanMoveToValues(IEnumerable items)
        {
            // Reference comparison: only a drag from the values list itself is refused. The other
            // CanMoveTo methods follow the same rule for their own lists.
            return parent.ValuesViewModel.Fields != items;
        }

        internal void MoveToValues(AxisField item)
        {
            // Appends at the end of the values axis.
            int column_pos = parent.ValuesViewModel.Fields.Count;

            if (parent.ValuesViewModel.MoveField(item, ref column_pos))
                this.ApplyChanges();
        }

        internal bool CanMoveToRowLabels(IEnumerable items)
        {
            return parent.RowsViewModel.Fields != items;
        }

        internal void MoveToRowLabels(AxisField item)
        {
            int column_pos = parent.RowsViewModel.Fields.Count;

            if (parent.RowsViewModel.MoveField(item, ref column_pos))
                this.ApplyChanges();
        }

        internal bool CanMoveToColumnLabels(IEnumerable items)
        {
            return parent.ColumnsViewModel.Fields != items;
        }

        internal void MoveToColumnLabels(AxisField item)
        {
            int column_pos = parent.ColumnsViewModel.Fields.Count;

            if (parent.ColumnsViewModel.MoveField(item, ref column_pos))
                this.ApplyChanges();
        }

        internal bool CanMoveToFilters(IEnumerable items)
        {
            return parent.FiltersViewModel.Fields != items;
        }

        internal void MoveToFilters(AxisField item)
        {
            int column_pos = parent.FiltersViewModel.Fields.Count;

            // A null item makes the comparison null rather than false, so null items and the
            // values field are both skipped, without the error message the Drop path shows.
            if (item?.IsValuesField == false && parent.FiltersViewModel.MoveField(item, ref column_pos))
                this.ApplyChanges();
        }

        #endregion

        /// <summary>
        /// Swaps the entry at axisField's Fields position for result in ActualFields, relying on
        /// the same positional match as DeleteField.
        /// </summary>
        internal void ReplaceField(AxisField axisField, AxisField result)
        {
            var pos = Fields.IndexOf(axisField);

            ActualFields[pos] = result;
            this.ApplyChanges();
        }
    }
}
