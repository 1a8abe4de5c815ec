/*
 * Code-behind for the header and footer editing page. It tracks which text box is being edited and
 * publishes that through IsEditing and ActiveTextId change notifications, saves the box's text on
 * focus so Escape can restore it, and lets buttons insert field codes at the caret of the focused
 * text box. Each code is written as an ampersand followed by a bracketed, localized field name.
 */
using OfficeSuite.Localization;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for PageSetupHeaderFooter.xaml
    /// </summary>
    public partial class PageSetupHeaderFooter : UserControl, INotifyPropertyChanged
    {
        private bool _isEditing;
        private string _activeTextId;
        /// <summary>
        /// Text of the focused box as it was when focus arrived; null while nothing is being
        /// edited.
        /// </summary>
        private string oldText;

        public event PropertyChangedEventHandler PropertyChanged;

        public PageSetupHeaderFooter()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes, as ActiveTextId does.
        /// </summary>
        public bool IsEditing
        {
            get { return _isEditing; }
            private set
            {
                if (value != _isEditing)
                {
                    _isEditing = value;
                    RaisePropertyChanged("IsEditing");
                }
            }
        }

        public string ActiveTextId
        {
            get { return _activeTextId; }
            private set
            {
                if (value != _activeTextId)
                {
                    _activeTextId = value;
                    RaisePropertyChanged("ActiveTextId");
                }
            }
        }

        /// <summary>
        /// Builds a field-code string from the clicked button's CommandParameter and puts it in
        /// place of the selection in whichever text box holds keyboard focus; nothing happens if
        /// either one is missing.
        /// </summary>
        private void SpecialCode_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            var t = Keyboard.FocusedElement as TextBox;

            if (button != null && t != null)
            {
                var cmdTemplate = button.CommandParameter as string;

                var str = "";
                // Each recognized letter, in either case, maps to one field name and any other
                // character is dropped; for example "pN" becomes "&[Page]&[Pages]" when no
                // localized names exist.
                foreach (var c in cmdTemplate)
                {
                    // Localize if possible
                    string val = null;
                    switch (c)
                    {
                        case 'P':
                        case 'p':
                            {
                                val = "Page";
                                break;
                            }

                        case 'N':
                        case 'n':
                            {
                                val = "Pages";
                                break;
                            }

                        case 'D':
                        case 'd':
                            {
                                val = "Date";
                                break;
                            }

                        case 'T':
                        case 't':
                            {
                                val = "Time";
                                break;
                            }

                        case 'F':
                        case 'f':
                            {
                                val = "File";
                                break;
                            }

                        case 'Z':
                        case 'z':
                            {
                                val = "Path";
                                break;
                            }

                        case 'A':
                        case 'a':
                            {
                                val = "Tab";
                                break;
                            }
                    }
                    if (val != null)
                    {
                        var str1 = "Excel_hf_" + val;
                        // A localized name found under a prefixed key replaces the English one.
                        var localized_val = LocalizersRegistry.Localize(str1);
                        if (localized_val != null)
                            val = localized_val;
                        str += "&[" + val + "]";
                    }
                }

                // Setting SelectedText leaves the inserted text selected, so its end is where the
                // caret goes; collapsing the selection there lets further typing or codes follow
                // it.
                t.SelectedText = str;
                var selected_input = t.SelectionStart + t.SelectionLength;
                t.Select(selected_input, 0);
            }
        }

        /// <summary>
        /// Runs for each editable box; the box's Name becomes ActiveTextId.
        /// </summary>
        private void Edit_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            oldText = (sender as TextBox).Text;
            ActiveTextId = (sender as TextBox)?.Name;
            IsEditing = true;
        }

        /// <summary>
        /// Clears all edit state, including the saved text.
        /// </summary>
        private void Edit_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ActiveTextId = null;
            IsEditing = false;
            oldText = null;
        }

        private void RaisePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void RadButton_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Escape restores the text saved on focus, then moves focus to this control. The restore
        /// must come before ClearFocus, because losing focus runs Edit_LostKeyboardFocus, which
        /// discards oldText.
        /// </summary>
        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (Keyboard.FocusedElement is TextBox t)
                {
                    t.Text = oldText;
                    Keyboard.ClearFocus();
                    Focus();
                    // Marking the key handled stops Escape from routing on to outer elements.
                    e.Handled = true;
                }
            }
        }
    }
}
