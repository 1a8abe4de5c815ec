/*
 * Data validation options dialog that can step aside so the user picks cells for its V, V1 or V2
 * field, and is rebuilt afterwards. The browse command saves the window bounds, data context,
 * selected tab, field id and field text, sets the DialogService flags and closes with false.
 * RestoreState reapplies the bounds and context at once and defers the tab and field text to the
 * dispatcher. IsDataAreValid is bound to the view model's DataAreValid, and any change to it
 * closes the window.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using MobiSystems.Wpf.Controls;
using MobiSystems.Wpf.Dialogs;
using Spreadsheet.Services;
using System;
using System.Windows.Media.Effects;
using Spreadsheet.Controls;
using ExcelLibInterop;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for DataValidationOptionsDialog.xaml
    /// </summary>
    public partial class DataValidationOptionsDialog : DialogWindow, IStatefulDialog
    {
        #region Attributes

        /// <summary>
        /// Defaults to false; the change callback IsDataAreValidChanged is attached here.
        /// </summary>
        public static readonly DependencyProperty IsDataAreValidProperty = DependencyProperty.Register("IsDataAreValid", typeof(bool), typeof(DataValidationOptionsDialog), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, IsDataAreValidChanged));
        
        /// <summary>
        /// Non-null only from a browse until the deferred restore step clears it.
        /// </summary>
        CommonBrowseForRefsState stored_state = null;

        #endregion Attributes

        #region Properties

        public bool IsDataAreValid
        {
            get { return (bool)GetValue(IsDataAreValidProperty); }
            set { SetValue(IsDataAreValidProperty, value); }
        }

        #endregion Properties

        #region Constructor

        public DataValidationOptionsDialog()
        {
            InitializeComponent();

            // Binds to DataAreValid on whatever DataContext the window has, so a restored context
            // also drives closing.
            this.SetBinding(IsDataAreValidProperty, new Binding("DataAreValid"));
        }

        #endregion Constructor

        #region Private Handlers

        /// <summary>
        /// Runs on every change of the value, in either direction, and closes the window.
        /// </summary>
        static void IsDataAreValidChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataValidationOptionsDialog owner = d as DataValidationOptionsDialog;
            owner.Close();
        }

        #endregion Private Handlers

        #region Event Handlers

        void OkClicked(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region Private methods

        void BrowseForReference_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            stored_state = new CommonBrowseForRefsState();
            stored_state.WindowRect.Y = this.Top;
            stored_state.WindowRect.X = this.Left;
            stored_state.WindowRect.Width = this.Width;
            stored_state.WindowRect.Height = this.Height;
            stored_state.Title = this.Title;

            stored_state.DataContext = this.DataContext;

            // SelectedTab and ControlId are the keys RestoreState reads back to pick the tab and
            // the field.
            Dictionary<string, object> private_data = new Dictionary<string, object>();
            private_data.Add("SelectedTab", this.tabControl.SelectedIndex);
            private_data.Add("ControlId", e.Parameter);
            stored_state.PrivateData = private_data;

            // e.Parameter must be an id that BrowseFieldById knows, because the field's Text is
            // read straight away.
            stored_state.FieldText = BrowseFieldById(e.Parameter as string).Text;

            DialogService.WantsBrowseForArgs = true;
            // Tells the service which kind of range editing to offer while this dialog is closed.
            DialogService.BrowseForArgsMode = DialogService.RangeEditorMode.SpreadsheetDataValidationAllMixed;
            this.DialogResult = false;
        }

        public object StoreState()
        {
            return stored_state;
        }

        /// <summary>
        /// Maps a field id to its browse control inside ValidationCriteria; any other id gives
        /// null.
        /// </summary>
        internal EditWithBrowseCells BrowseFieldById(string id)
        {
            switch (id)
            {
                case "V1":
                    return this.ValidationCriteria.V1;
                case "V2":
                    return this.ValidationCriteria.V2;
                case "V":
                    return this.ValidationCriteria.V;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns false and leaves the window untouched for any state that is not a
        /// CommonBrowseForRefsState.
        /// </summary>
        public bool RestoreState(object state, bool? ret)
        {
            CommonBrowseForRefsState old_state = state as CommonBrowseForRefsState;
            if (old_state != null)
            {
                this.Top = old_state.WindowRect.Top;
                this.Left = old_state.WindowRect.Left;
                this.Width = old_state.WindowRect.Width;
                this.Height = old_state.WindowRect.Height;

                this.DataContext = old_state.DataContext;

                // Tab selection and field text are applied later at Normal priority rather than
                // inside this call.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate
                {
                    Dictionary<string, object> private_data = old_state.PrivateData;
                    this.tabControl.SelectedIndex = (int)private_data["SelectedTab"];

                    EditWithBrowseCells edit_with_browse_cells_control = BrowseFieldById(private_data["ControlId"] as string);
                    if (!string.IsNullOrEmpty(old_state.FieldText) && old_state.FieldText[0] == '=')
                    {
                        edit_with_browse_cells_control.Text = old_state.FieldText;
                    }
                    else
                    {
                        edit_with_browse_cells_control.Text = old_state.FieldText;                        
                    }

                    // Cleared last, so StoreState returns null until the next browse.
                    stored_state = null;
                }));

                return true;
            }

            return false;
        }

        #endregion
    }
}
