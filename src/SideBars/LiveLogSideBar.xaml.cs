/*
 * Streams library log messages into a sidebar list. LiveLogWriter is registered with ExcelLib and
 * buffers messages under a mutex, then adds them to an ObservableCollection through the UI
 * dispatcher at idle priority. Pause toggles whether new messages are kept or dropped. Start and
 * Stop register and unregister the writer, and the sidebar keeps the same collection across
 * writers.
 */
using ExcelLibInterop;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;


namespace Spreadsheet.SideBars
{
    internal class LiveLogWriter : LogWriter
    {
        private ObservableCollection<LogLine> _output;
        /// <summary>
        /// While true, WriteLog discards incoming messages instead of caching them.
        /// </summary>
        private bool paused = false;
        private System.Collections.Generic.List<string> cache = new System.Collections.Generic.List<string>();
        
        /// <summary>
        /// Guards cache and the output collection between logging threads and the dispatcher flush.
        /// </summary>
        private System.Threading.Mutex m = new System.Threading.Mutex();
        public LiveLogWriter(ObservableCollection<LogLine> output)
        {
            this._output = output;           
        }
        /// <summary>
        /// Only the message that finds the cache empty schedules a flush. For example, three
        /// messages before the dispatcher runs produce one BeginInvoke that adds all three.
        /// </summary>
        public override void WriteLog(string message)
        {
            bool first = false;
            m.WaitOne();
            if (!paused)
            {
                first = (cache.Count == 0);
                cache.Add(message);
            }

            m.ReleaseMutex();
            
            if (first ==true)
                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new System.Action(() =>
                {
                    m.WaitOne();
                    foreach (var msg in cache)
                    {
                        // Line numbers come from the collection's count, so they restart at 1
                        // after Clear.
                        this._output.Add(new LogLine() { lineNumber = this._output.Count + 1, message = msg });
                    }
                    cache.Clear();
                    m.ReleaseMutex();
                }));
        }
        /// <summary>
        /// Besides toggling, it flushes pending messages immediately on the calling thread, so none
        /// wait in the cache across the switch.
        /// </summary>
        public void Pause()
        {
            
            m.WaitOne();
            paused = !paused;
            foreach (var msg in cache)
            {
                this._output.Add(new LogLine() { lineNumber = this._output.Count + 1, message = msg });
            }
            cache.Clear();
            m.ReleaseMutex();
        }

        public void Clear()
        {
            m.WaitOne();
            this._output.Clear();
            m.ReleaseMutex();
        }
    }

	public class LogLine
	{
		public int lineNumber { get; set; }

		public string message { get; set; }
	}

	public partial class LiveLogSideBar : UserControl
    {
        LiveLogWriter _writer;

        ObservableCollection<LogLine> _output = new ObservableCollection<LogLine>();
        public LiveLogSideBar()
        {
            InitializeComponent();
        }

		private void GlobalControlEvents_SideBarClosed(object sender, PropertyChangedEventArgs e)
        {
            ExcelLib.RemoveLog(_writer);
            _writer = null;
        }

        /// <summary>
        /// A writer is created only when none exists, so repeated Loaded events do not register a
        /// second one.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
			if (_writer == null)
			{
				_writer = new LiveLogWriter(_output);
				LogWindow.ItemsSource = _output;
				ExcelLib.AddLog(_writer);
			}
		}

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            if (_writer != null)
                _writer?.Clear();
            else
                _output.Clear();
        }

        /// <summary>
        /// Unregistering keeps the collected lines; Start then attaches a new writer to the same
        /// collection, so numbering continues.
        /// </summary>
        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            ExcelLib.RemoveLog(_writer);
            _writer = null;
        }

        private void Start_Click(object sender, RoutedEventArgs e)
        {
            if (_writer == null)
            {
                _writer = new LiveLogWriter(_output);
                ExcelLib.AddLog(_writer);
            }
        }

        private void Pause_Click(object sender, RoutedEventArgs e)
        {
            
            _writer?.Pause();
        }
    }
}
