using System;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

namespace Spreadsheet.Views
{
    /// <summary>
    /// Popup that edits a cell comment. The comment document is edited in place in RTB;
    /// ApplyChanges hands the edited document to Command, which stores it on the cell.
    /// </summary>
    public partial class CommentEditor : Popup
    {
        public CommentEditor()
        {
            InitializeComponent();
        }

        public ICommand Command { get; set; }

        public FlowDocument CommentContent
        {
            get { return RTB.Document; }
            set { RTB.Document = value; }
        }

        public void ApplyChanges()
        {
            if (Command != null && Command.CanExecute(RTB.Document))
            {
                Command.Execute(RTB.Document);
            }
        }

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            RTB.Focus();
        }
    }
}
