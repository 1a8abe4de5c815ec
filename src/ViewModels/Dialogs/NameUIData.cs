using System;
using System.ComponentModel;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// Represents the name data in the view layer - contains handles to the model identifying the defined name, and provides events
    /// for updating the user interface.
    /// </summary>
    internal class NameUIData : INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        /// Raised when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Data members 

        /// <summary>
        /// Nothing in this class copies values between these fields and InternalData. They change
        /// independently.
        /// </summary>
        private string comment;
        private string name;
        private string range;
        /// <summary>
        /// SheetIndex starts at 0 until it is set.
        /// </summary>
        private int sheet_index;

        /// <summary>
        /// The view model's handle to the data represented here - the model handle
        /// </summary>
        internal ExcelLibInterop.NameData InternalData;

        #endregion

        #region Properties 

        /// <summary>
        /// Gets or sets the comment associated with the name
        /// </summary>
        public string Comment
        {
            get { return comment; }
            set
            {
                // Each setter compares before assigning, so writing an unchanged value raises no
                // notification.
                if (value != comment)
                {
                    comment = value;
                    RaisePropertyChanged("Comment");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Name associated with the name.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                if (value != name)
                {
                    name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets or sets the range beloning to the name.
        /// </summary>
        public string Range
        {
            get { return range; }
            set
            {
                if (value != range)
                {
                    range = value;
                    RaisePropertyChanged("Range");
                }
            }
        }

        /// <summary>
        /// Gets or sets the sheet index for the name.
        /// </summary>
        public int SheetIndex
        {
            get { return sheet_index; }
            set
            {
                if (value != sheet_index)
                {
                    sheet_index = value;
                    RaisePropertyChanged("SheetIndex");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this name represents a table.
        /// </summary>
        public bool IsTable
        {     
            // Reads InternalData directly, so it throws NullReferenceException while InternalData
            // is unset. No change notification is ever raised for IsTable.
            get { return InternalData.IsTableName; }
        }

        #endregion

        #region Methods

        protected void RaisePropertyChanged(string name)
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot cause a null invoke.
            PropertyChangedEventHandler temp = this.PropertyChanged;
            if (temp != null)
            {
                temp(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

    }
}
