/*
 * Lets the user choose which edges of the selection (top row, left or right column, bottom row)
 * supply names, then asks ExcelLib to create names from the selection. All four check boxes read
 * and write one bit mask: 1 top, 2 physical left, 4 bottom, 8 physical right. On a right-to-left
 * sheet the LeftColumn and RightColumn properties swap to the opposite physical bit. OK passes the
 * mask to the library together with an AsyncTaskCallbackUpdateDefinedNames callback.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MobiSystems.Wpf.Dialogs;
using Spreadsheet.LibAsyncs;

namespace Spreadsheet.Dialogs
{
    public partial class DefineNamesFromSelectionDialog : DialogWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts from the library's current flags, so the check boxes open in their last state.
        /// </summary>
        uint _mask;

        public DefineNamesFromSelectionDialog()
        {
            InitializeComponent();

            _mask = ExcelLibInterop.ExcelLib.GetCreateNamesFromSelectionFlags();
            // The window is its own binding source for the four check box properties.
            this.DataContext = this;
        }

        /// <summary>
        /// TopRow check box check state (source/destination)
        /// </summary>
        public bool TopRow
        {
            get
            {
                return (_mask & 1u) != 0;
            }
            set
            {
                // Comparing first avoids raising PropertyChanged when a binding writes back an
                // unchanged value.
                if (value != TopRow)
                {
                    if (value == true)
                        _mask |= 1u;
                    else
                        _mask &= ~1u;

                    RaisePropertyChanged("TopRow");
                }
            }
        }

        /// <summary>
        /// Real state for LeftColumn check box depending on RTL
        /// </summary>
        bool RealLeftColumn
        {
            get
            {
                return (_mask & 2u) != 0;
            }
            set
            {
                // The physical bits raise no notification; the public LeftColumn and RightColumn
                // setters do.
                if (value != RealLeftColumn)
                {
                    if (value == true)
                        _mask |= 2u;
                    else
                        _mask &= ~2u;
                }
            }
        }

        /// <summary>
        /// LeftColumn check box check state (source/destination)
        /// </summary>
        public bool LeftColumn
        {
            get
            {
                // Example: on a right-to-left sheet with mask 0, setting LeftColumn to true sets
                // bit 8, so the mask becomes 8 and RightColumn, which reads bit 2, stays false.
                return ExcelLibInterop.ExcelLib.IsActiveSheetRtl ? RealRightColumn : RealLeftColumn;
            }
            set
            {
                // The comparison uses the same RTL mapping as the getter, so it checks the bit
                // that would change.
                if (value != LeftColumn)
                {
                    if (ExcelLibInterop.ExcelLib.IsActiveSheetRtl)
                        RealRightColumn = value;
                    else
                        RealLeftColumn = value;

                    RaisePropertyChanged("LeftColumn");
                }
            }
        }

        /// <summary>
        /// RightColumn check box check state (source/destination)
        /// </summary>
        public bool RightColumn
        {
            get
            {
                return ExcelLibInterop.ExcelLib.IsActiveSheetRtl ? RealLeftColumn : RealRightColumn;
            }
            set
            {
                if (value != RightColumn)
                {
                    if (ExcelLibInterop.ExcelLib.IsActiveSheetRtl)
                        RealLeftColumn = value;
                    else
                        RealRightColumn = value;

                    RaisePropertyChanged("RightColumn");
                }
            }
        }

        /// <summary>
        /// BottomRow check box check state (source/destination)
        /// </summary>
        public bool BottomRow
        {
            get
            {
                return (_mask & 4u) != 0;
            }
            set
            {
                if (value != BottomRow)
                {
                    if (value == true)
                        _mask |= 4u;
                    else
                        _mask &= ~4u;

                    RaisePropertyChanged("BottomRow");
                }
            }
        }

        /// <summary>
        /// Real state for RightColumn check box depending on RTL
        /// </summary>
        bool RealRightColumn
        {
            get
            {
                return (_mask & 8u) != 0;
            }
            set
            {
                if (value != RealRightColumn)
                {
                    if (value == true)
                        _mask |= 8u;
                    else
                        _mask &= ~8u;
                }
            }
        }

        void OkClicked(object sender, RoutedEventArgs e)
        {            
            // The mask is sent to the library only on OK; cancelling leaves the library's flags as
            // they were.
            this.DialogResult = true;

            ExcelLibInterop.ExcelLib.CreateNamesFromSelection(_mask, new AsyncTaskCallbackUpdateDefinedNames());
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string name)
        {
            // With no subscribers the event is null and nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
