/*
 * Shows a cell comment as an editable FlowDocument and writes the edited text back to the cell.
 * The constructor lays out an optional semibold author paragraph followed by the body.
 * ApplyDocument undoes that layout by stripping the author prefix and one trailing line break,
 * then calls ExcelLib.SetComment for the stored cell.
 */
using System;
using System.ComponentModel;
using System.Windows.Documents;
using System.Windows;
using MSAppNS;
using ExcelLibInterop;
using Spreadsheet.Utils;

namespace Spreadsheet.ViewModels
{
    class CommentEditViewModel : INotifyPropertyChanged
    {
        private const double FontSize = 13;

        public event PropertyChangedEventHandler PropertyChanged;

        private CellAddress cell;
        private string author;
        private FlowDocument commentContent;

        private DelegateCommand command;

        /// <summary>
        /// Removes only one leading line break from the body: \r\nHello and \nHello both become
        /// Hello, while \r\n\r\nHello keeps one break.
        /// </summary>
        internal CommentEditViewModel(string author, string body, CellAddress cell)
        {
            this.cell = cell;
            this.author = author;

            commentContent = new FlowDocument();
            if (!string.IsNullOrEmpty(author))
            {
                var par = new Paragraph();
                var run = new Run(author);
                // The run direction is chosen by ExcelUtils.startsWithRTL applied to the author
                // name.
                run.FlowDirection = ExcelUtils.startsWithRTL(this.author) ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
                par.Inlines.Add(run);
                par.FontWeight = FontWeights.SemiBold;
                par.FontSize = FontSize;
                // LineHeight is changed only when an author paragraph is added.
                commentContent.LineHeight = 1;
                commentContent.Blocks.Add(par);
            }
            var par2 = new Paragraph();
            par2.FontWeight = FontWeights.Regular;
            par2.FontSize = FontSize;
            var str = body;
            if (!string.IsNullOrEmpty(str))
            {
                if (str.StartsWith("\r\n"))
                {
                    str = str.Substring(2);
                }
                else if (str.StartsWith("\n"))
                {
                    str = str.Substring(1);
                }
            }
            par2.Inlines.Add(str);
            commentContent.Blocks.Add(par2);
        }

        public FlowDocument CommentContent
        {
            get { return commentContent; }
            set
            {
                if (value != commentContent)
                {
                    commentContent = value;

                    RaisePropertyChanged("CommentContent");
                }
            }
        }

        /// <summary>
        /// Created once. The parameter is cast to FlowDocument, so a non-document argument throws,
        /// while null passes through and ApplyDocument ignores it.
        /// </summary>
        public DelegateCommand ApplyCommand
        {
            get
            {
                if (null == command)
                    command = new DelegateCommand(p => this.ApplyDocument((FlowDocument)p));

                return command;
            }
        }

        /// <summary>
        /// Example: with author Ann and text Ann\r\nHello\r\n, removing the author gives
        /// \r\nHello\r\n, and removing the trailing break gives \r\nHello, which is saved with
        /// author Ann. The constructor strips that leading break on the next open. If the text no
        /// longer starts with the author, the whole text is kept and an empty author is saved.
        /// </summary>
        private void ApplyDocument(FlowDocument p)
        {
            if (null != p)
            {
                var textRange = new TextRange(p.ContentStart, p.ContentEnd);
                var text = textRange.Text;
                bool hasAuthor = false;
                if (!string.IsNullOrEmpty(author))
                {
                    if (text.StartsWith(author))
                    {
                        text = text.Remove(0, author.Length);
                        hasAuthor = true;
                    }
                }
                if (text.EndsWith("\r\n"))
                {
                    text = text.Remove(text.Length - 2, 2);
                }
                ExcelLib.SetComment(cell, text, hasAuthor ? author : string.Empty);
            }
        }

        protected void RaisePropertyChanged(string name)
        {
            var pch = PropertyChanged;
            if (pch != null)
                pch(this, new PropertyChangedEventArgs(name));
        }
    }
}
