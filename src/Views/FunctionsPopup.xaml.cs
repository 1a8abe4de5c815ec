/*
 * A popup that lists function names as text blocks. A left click on one closes the popup and
 * raises a global insert-function request carrying that block's text, with SentByPopup set to
 * true. A flag set on mouse down and checked on mouse up makes only a press that began on a text
 * block send the request.
 */
namespace Spreadsheet.Views
{
    using Spreadsheet.EventSources;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    /// <summary>
    /// Logica de interactiune pentru FunctionsPopup.xaml.
    /// </summary>
    public partial class FunctionsPopup : Popup
    {
        /// <summary>
        /// Set by a mouse down on a text block and cleared once the matching mouse up has sent the
        /// request.
        /// </summary>
        private bool close_popup_and_send_selected_item = false;

        public FunctionsPopup()
        {
            this.InitializeComponent();
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.close_popup_and_send_selected_item = true;
            // Marking the press handled stops it from bubbling to the popup's other handlers.
            e.Handled = true;
        }

        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A mouse up with no prior press on a text block does nothing.
            if (this.close_popup_and_send_selected_item)
            {
                this.IsOpen = false;
                GlobalControlEvents.OnRequestInsertFunction(this, new RequestInsertFunctionEventArgs()
                {
                    Name = (sender as TextBlock).Text,
                    SentByPopup = true
                });
                // Reset so a later mouse up without a new press cannot send the request again.
                this.close_popup_and_send_selected_item = false;
            }
        }
    }
}
