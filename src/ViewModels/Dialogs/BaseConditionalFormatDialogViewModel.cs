/*
 * Base view model for conditional-format dialogs. Subclasses keep their choices in data through
 * UpdateData, and this class renders a preview, applies the result to the current selection and
 * opens a format dialog. Reading CFData always runs UpdateData first, so the preview and the apply
 * step see the latest choices. Clearing PreviewImage makes the next read render again, which is
 * how subclasses and the format editor refresh the preview.
 */
using ExcelLibInterop;
using Spreadsheet.Dialogs;
using Spreadsheet.Services;
using System;
using System.ComponentModel;
using ExcelLibInterop.WpfPort;
using MSAppNS;
using OfficeSuite.Localization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using MSAppNS.Utils;
using Size = System.Windows.Size;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal abstract class BaseConditionalFormatDialogViewModel : INotifyPropertyChanged
    {
        private DelegateCommand cmdApplyChanges;
        private DelegateCommand cmdEditFormat;

        /// <summary>
        /// Shared with subclasses, which fill it in UpdateData; it starts as an empty
        /// ConditionalFormatData and a subclass may replace it with one passed in.
        /// </summary>
        internal ConditionalFormatData data = new ConditionalFormatData();
        protected abstract void UpdateData();
        protected abstract void FormatChanged();
        protected ImageSource previewImage;

        protected BaseConditionalFormatDialogViewModel()
        {
        }

        public ImageSource PreviewImage
        {
            get
            {
                // Rendered only when the cache is empty, at 328 by 48 with the current DPI for
                // both axes, and mirrored when the main window flows right to left.
                if (previewImage == null)
                {
                    previewImage = ExcelLib.GetPreviewForConditionalFormat(
                                                                new Size(328, 48),
                                                                CFData, 
                                                                UIHelper.GetCurrentDPI(),
                                                                UIHelper.GetCurrentDPI(),
                                                                Application.Current.MainWindow?.FlowDirection == FlowDirection.RightToLeft);
                }
                return previewImage;
            }
            set
            {
                if (value != previewImage)
                {
                    previewImage = value;
                }
                // Notifies even when the value is unchanged, so assigning null to an already
                // cleared cache still makes bindings read again and trigger a new render.
                NotifyPropertyChanged("PreviewImage");
            }
        }

        internal ConditionalFormatData CFData
        {
            get
            {
                // Runs on every read so the subclass can copy its current selections into data
                // before the caller uses it.
                UpdateData();
                return data;
            }
        }

        public ICommand ApplyChanges
        {
            get
            {
                return cmdApplyChanges ?? (cmdApplyChanges = new DelegateCommand(arg =>
                {
                    DoApplyChanges();
                }));
            }
        }

        public ICommand EditFormat
        {
            get
            {
                return cmdEditFormat ?? (cmdEditFormat = new DelegateCommand(arg =>
                {
                    DoEditFormat();
                }));
            }
        }

        /// <summary>
        /// Virtual so a subclass can reject its input; here every input passes.
        /// </summary>
        internal virtual bool IsValid()
        {
            return true;
        }

        internal virtual bool Validate()
        {
            return true;
        }

        protected virtual void DoApplyChanges()
        {
            ErrorInfo err = new ErrorInfo();

            ExcelLib.ApplyConditionalFormatToSelection(CFData, err);
        }

        void DoEditFormat()
        {
            // Creates a Format on first use so the format dialog always gets an object to work on.
            if (data.Format == null)
            {
                data.Format = new Format();
            }

            ConditionalFormatCellsdialog dialog = new ConditionalFormatCellsdialog(data.Format);
            ConditionalFormatCellsdialogViewModel vm = new ConditionalFormatCellsdialogViewModel();
            
            dialog.DataContext = vm;

            // Only when the child dialog reports success is the preview cleared and FormatChanged
            // called; a cancelled dialog leaves both as they are.
            if (DialogService.ShowChildDialog(dialog, null))
            {
                this.PreviewImage = null;
                FormatChanged();
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
