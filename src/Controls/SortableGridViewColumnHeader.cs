/*
 * Grid view column header that, when clicked, runs its bindable SortCommand with a null parameter
 * if the command is set and allows execution, then carries on with the normal header click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Spreadsheet.Controls
{
    public class SortableGridViewColumnHeader : GridViewColumnHeader
    {
        public ICommand SortCommand
        {
            get { return (ICommand)GetValue(SortCommandProperty); }
            set { SetValue(SortCommandProperty, value); }
        }

        public static readonly DependencyProperty SortCommandProperty =

            DependencyProperty.Register(nameof(SortCommand), typeof(ICommand),
                      typeof(SortableGridViewColumnHeader),
                      new FrameworkPropertyMetadata(null,
                      FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// The command runs before base.OnClick raises the Click event.
        /// </summary>
        protected override void OnClick()
        {
            if (SortCommand != null && SortCommand.CanExecute(null))
            {
                SortCommand.Execute(null);
            }

            base.OnClick();
        }
    }
}
