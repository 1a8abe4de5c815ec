/*
 * Code-behind for the find-and-replace panel. Its dependency properties let a host collapse the
 * search options and show or hide the replace, replace-all and previous buttons. One plain
 * property, ReplaceVisibility, raises PropertyChanged itself. Return in the find box runs the
 * find-next button's command with the string "true" as parameter, and Return in the replace box
 * runs the replace button's command with null. Both handlers check CanExecute with the same
 * parameter they execute with, and do nothing when the button has no command.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for FindAndReplaceContent.xaml
    /// </summary>
    public partial class FindAndReplaceContent : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty IsSearchOptionsCollapsedProperty = DependencyProperty.Register(
           "IsSearchOptionsCollapsed",
           typeof(bool),
           typeof(FindAndReplaceContent), new PropertyMetadata(false));

        public bool IsSearchOptionsCollapsed
        {
            get => (bool)GetValue(IsSearchOptionsCollapsedProperty);
            set => SetValue(IsSearchOptionsCollapsedProperty, value);
        }

        public static readonly DependencyProperty ReplaceButtonVisibilityProperty = DependencyProperty.Register(
            "ReplaceButtonVisibility",
            typeof(Visibility),
            typeof(FindAndReplaceContent), new PropertyMetadata(Visibility.Visible));

        public Visibility ReplaceButtonVisibility
        {
            get => (Visibility)GetValue(ReplaceButtonVisibilityProperty);
            set => SetValue(ReplaceButtonVisibilityProperty, value);
        }

        public static readonly DependencyProperty ReplaceAllButtonVisibilityProperty = DependencyProperty.Register(
            "ReplaceAllButtonVisibility",
            typeof(Visibility),
            typeof(FindAndReplaceContent), new PropertyMetadata(Visibility.Visible));

        public Visibility ReplaceAllButtonVisibility
        {
            get => (Visibility)GetValue(ReplaceAllButtonVisibilityProperty);
            set => SetValue(ReplaceAllButtonVisibilityProperty, value);
        }

        public static readonly DependencyProperty PreviouseButtonVisibilityProperty = DependencyProperty.Register(
            "PreviouseButtonVisibility",
            typeof(Visibility),
            typeof(FindAndReplaceContent), new PropertyMetadata(Visibility.Visible));

        public Visibility PreviouseButtonVisibility
        {
            get => (Visibility)GetValue(PreviouseButtonVisibilityProperty);
            set => SetValue(PreviouseButtonVisibilityProperty, value);
        }

        /// <summary>
        /// Starts Hidden, unlike the three button visibilities above, which default to Visible; the
        /// setter raises PropertyChanged only when the value really changes.
        /// </summary>
        private Visibility replaceVisibility = Visibility.Hidden;
        public Visibility ReplaceVisibility
        {
            get
            {
                return this.replaceVisibility;
            }
            set
            {
                if (value != this.replaceVisibility)
                {
                    this.replaceVisibility = value;
                    RaisePropertyChanged("ReplaceVisibility");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// ReplaceVisibility is a plain property with no dependency-property notification, so
        /// bindings learn of its changes only through this event.
        /// </summary>
        protected void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public FindAndReplaceContent()
        {
            InitializeComponent();
        }

        private void xFindText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;

            // Marking Return handled stops it from routing any further once the find panel has
            // acted on it.
            e.Handled = true;

            ICommand cmd = this.FindNextButton.Command;
            if (cmd != null && cmd.CanExecute("true"))
                cmd.Execute("true");
        }

        private void xReplaceText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;

            // Unlike the find box, Return here is not marked handled, so it keeps routing after
            // the replace command runs.
            var cmd = this.ReplaceButton.Command;
            if (cmd != null && cmd.CanExecute(null))
                cmd.Execute(null);
        }
    }
}
