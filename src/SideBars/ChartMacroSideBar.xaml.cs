/*
 * Lists the commands of a chart command file as ActionLine rows, using ChartJsonExecutor with an
 * int Ip that indexes rows directly. Start and Continue hand the whole run to the executor in one
 * synchronous call (Exec, ExecTo). In this file only Next_Click sets a row's Executed or Failed
 * flag, so the colors show only stepped commands.
 */
using Microsoft.Win32;
using Spreadsheet.ViewModels.Chart;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels;
using MobiSystems;

namespace Spreadsheet.SideBars
{
    public partial class ChartMacroSideBar : UserControl
    {
        ChartJsonExecutor _executor = null;

        public ChartMacroSideBar()
        {
            InitializeComponent();
        }

        private void Load_Click(object sender, RoutedEventArgs e)
        {

            OpenFileDialog open = new OpenFileDialog();
            if (true == open.ShowDialog())
            {
                // The path is given to the constructor. The new executor replaces the previous one,
                // and a failed Load leaves none.
                _executor = new ChartJsonExecutor(open.FileName);
                // The list is cleared only after a file is chosen, so cancelling the dialog keeps
                // the previous commands and executor.
                RecordedActions.Items.Clear();
                if (_executor.Load())
                {
                    foreach (string cmd in _executor.GetCommands())
                    {
                        RecordedActions.Items.Add(new ActionLine() { Code = cmd });
                    }
                }
                else
                {
                    _executor = null;
                }
            }

        }

        private void Start_Click(object sender, RoutedEventArgs e)
        {
            if (_executor != null)
            {
                // Rewinds to the first command and clears the Executed marks, then runs every
                // command in one call.
                Stop_Click(sender, e);
                _executor.Exec();
            }
        }

        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            _executor?.GoTo(0);
            foreach (var cmd in RecordedActions.Items)
            {
                (cmd as ActionLine).Executed = false;
            }
        }

        private void Next_Click(object sender, RoutedEventArgs e) //step mode
        {
            if (_executor == null)
                return;
            // Steps from the selected row, or from 0 when nothing is selected; the selection then
            // moves to the next row, clamped to the last row.
            _executor?.GoTo(Math.Max(0, RecordedActions.SelectedIndex));
            int ip = _executor.Ip();
            (RecordedActions.Items[ip] as ActionLine).Failed = !_executor.ExecNext();
            (RecordedActions.Items[ip] as ActionLine).Executed = true;
            RecordedActions.SelectedItem = RecordedActions.Items[Math.Min(_executor.Ip(), RecordedActions.Items.Count - 1)];
        }

        private void Continue_Click(object sender, RoutedEventArgs e) //play from cursor
        {
            if (_executor == null)
                return;
            _executor?.GoTo(Math.Max(0, RecordedActions.SelectedIndex));
            // Passing the row count as the bound runs from the selected row through the last
            // command.
            _executor.ExecTo(RecordedActions.Items.Count);
        }

        /// <summary>
        /// Copies every row's Code with CRLF after each, except commands starting with
        /// DataCheckPoint.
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
