/*
 * Loads a recorded command file into a JsonExecutor and lists each command as an ActionLine row in
 * RecordedActions, so the commands can be replayed all at once, from the selected row, or one step
 * at a time. A replay runs one command per dispatcher callback at ApplicationIdle priority, and
 * each callback queues the next one. replayOp holds the pending callback so Stop, Load and
 * Continue can abort it. The executor's Ip is used directly as a row index, so rows must stay in
 * GetCommands order.
 */
using ExcelLibInterop;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels;
using System.ComponentModel;
using MobiSystems;

namespace Spreadsheet.SideBars
{
    /// <summary>
    /// Row model for one recorded command. Both flags raise a change only for ExecColor, the
    /// derived property that depends on them; Code and the flags themselves raise nothing.
    /// </summary>
    class ActionLine : INotifyPropertyChanged
    {
        bool _failed = false;
        bool _executed = false;
        public event PropertyChangedEventHandler PropertyChanged;
        void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public string Code { get; set; }

        public bool Failed
        {
            get { return _failed; }
            set { if (value != _failed) { _failed = value; RaisePropertyChanged("ExecColor"); } }
        }

        public bool Executed
        {
            get { return _executed; }
            set { if (value != _executed) { _executed = value; RaisePropertyChanged("ExecColor"); } }
        }

        public Brush ExecColor
        {
            // Failed wins over Executed: a row that ran and failed is red, one that ran without
            // failing is green, and one not yet run is black.
            get { return Failed ? Brushes.Red : (Executed ? Brushes.Green : Brushes.Black); }
        }
    }

    /// <summary>
    /// Interaction logic for ActionsSideBar.xaml
    /// </summary>
    public partial class ActionsSideBar : UserControl
    {
        JsonExecutor executor = null;
        DispatcherOperation replayOp = null;

        public ActionsSideBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Requires a loaded executor. It runs the command at Ip and stores the result on that row,
        /// moves the selection, then queues itself again instead of looping, so rendering and input
        /// are handled between steps. It ends once IsFinished is true.
        /// </summary>
        void ReplayRecursive()
        {
            if (!executor.IsFinished())
            {
                uint ip = executor.Ip();

                (RecordedActions.Items[(int)ip] as ActionLine).Failed = !executor.ExecNext();
                (RecordedActions.Items[(int)ip] as ActionLine).Executed = true;
                // The index is clamped to the last row so a finished run keeps a valid selection;
                // with 5 rows, if Ip becomes 5 after the last step, Min(5, 4) selects row 4.
                RecordedActions.SelectedItem = RecordedActions.Items[Math.Min((int)executor.Ip(), RecordedActions.Items.Count - 1)];

                replayOp = Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    ReplayRecursive();
                }));
            }
        }

        private void Start_Click(object sender, RoutedEventArgs e)
        {
            if (executor != null)
            {
                // Stop aborts any queued step, rewinds to 0 and clears all row marks, so the
                // replay always starts fresh from the first command.
                Stop_Click(sender, e);

                replayOp = Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    ReplayRecursive();
                }));
            }
        }

        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            // The pending callback is aborted before rewinding; otherwise the queued step would
            // keep running from the new position.
            replayOp?.Abort();
            replayOp = null;
            executor?.GoTo(0);
            foreach (var cmd in RecordedActions.Items)
            {
                (cmd as ActionLine).Executed = false;
                (cmd as ActionLine).Failed = false;
            }
        }

        private void Next_Click(object sender, RoutedEventArgs e) //step mode
        {
            if (executor == null)
                return;
            // The step starts at the selected row, or at 0 when nothing is selected (SelectedIndex
            // -1), so the user can pick any command, and the selection then moves on to the
            // following row.
            executor?.GoTo((uint)Math.Max(RecordedActions.SelectedIndex, 0));
            uint ip = executor.Ip();
            (RecordedActions.Items[(int)ip] as ActionLine).Failed = !executor.ExecNext();
            (RecordedActions.Items[(int)ip] as ActionLine).Executed = true;
            RecordedActions.SelectedItem = RecordedActions.Items[Math.Min((int)executor.Ip(), RecordedActions.Items.Count - 1)];
        }
        private void Load_Click(object sender, RoutedEventArgs e)
        {
            // Old state is cleared first, so a cancelled dialog or a failed load leaves no
            // executor and an empty list, and the other handlers return early.
            replayOp?.Abort();
            replayOp = null;
            RecordedActions.Items.Clear();
            executor = null;
            OpenFileDialog open = new OpenFileDialog();
            if (true == open.ShowDialog())
            {
                executor = ExcelLib.GetJsonExecutor();
                if (null != executor && executor.Load(open.FileName))
                {
                    foreach (string cmd in executor.GetCommands())
                    {
                        RecordedActions.Items.Add(new ActionLine() { Code = cmd });
                    }
                }
                else
                {
                    executor = null;
                }
            }
        }

        /// <summary>
        /// Unlike Start, earlier row marks are kept and the first step runs synchronously here;
        /// only the steps after it are queued.
        /// </summary>
        private void Continue_Click(object sender, RoutedEventArgs e) //play from cursor
        {
            if (executor == null)
                return;
            replayOp?.Abort();
            replayOp = null;
            executor?.GoTo((uint)Math.Max(RecordedActions.SelectedIndex, 0));
            ReplayRecursive();
        }

        /// <summary>
        /// Joins the Code of every row with CRLF after each, skipping commands that start with
        /// DataCheckPoint; with no rows the clipboard gets an empty string.
        /// </summary>
        private void Copy_Click(object sender, RoutedEventArgs e) //copy to clipboard
        {
            string cmds = String.Empty;
            foreach (var cmd in RecordedActions.Items)
            {
                if (cmd as ActionLine != null && !(cmd as ActionLine).Code.StartsWith("DataCheckPoint"))
                {
                    cmds += (cmd as ActionLine).Code;
                    cmds += "\r\n";
                }
            }
            Clipboard.SetText(cmds);
        }
    }
}
