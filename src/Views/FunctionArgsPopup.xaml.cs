/*
 * A WPF popup that exposes one bindable string, FunctionsDescriptor, and uses itself as its
 * DataContext, so its XAML binds straight to that property. The setter raises PropertyChanged only
 * when the new string differs from the stored one.
 */
namespace Spreadsheet.Views
{
    using Spreadsheet.ViewModels;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Logica de interactiune pentru FunctionArgsPopup.xaml.
    /// </summary>
    public partial class FunctionArgsPopup : Popup, INotifyPropertyChanged
    {
        private string functionsDescriptor;

        public FunctionArgsPopup()
        {
            this.InitializeComponent();
            // Makes bindings in the popup's XAML resolve against this instance, which is how they
            // reach FunctionsDescriptor.
            this.DataContext = this;
        }

        public string FunctionsDescriptor
        {
            get => this.functionsDescriptor;
            set
            {
                if (this.functionsDescriptor != value)
                {
                    this.functionsDescriptor = value;
                    this.OnPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the caller's name, so the call from the setter reports
        /// "FunctionsDescriptor".
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
