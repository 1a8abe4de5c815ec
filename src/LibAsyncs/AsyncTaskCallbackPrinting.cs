/*
 * Links a library print job to a task and to a print progress tracker. The tracker is handed out
 * as the progress bar. End closes the tracker and then completes the task with the job's result,
 * and Cancel forwards to the tracker's cancel command.
 */
using ExcelLibInterop;
using Spreadsheet.ProgressTrackers;
using System.Threading.Tasks;

namespace Spreadsheet.LibAsyncs
{
    public class AsyncTaskCallbackPrinting : AsyncTaskCallback
    {
        /// <summary>
        /// Created together with the instance, so one instance can complete its task only once.
        /// </summary>
        public TaskCompletionSource<bool> taskCompletionSource = new TaskCompletionSource<bool>();
        private PrintProgressTrackerWithDialog _progress;
        public int Error { get; set; }

        public AsyncTaskCallbackPrinting(PrintProgressTrackerWithDialog progress)
        {
            _progress = progress;
        }

        public void End(bool result)
        {
            // The tracker is ended before SetResult, so code awaiting the task resumes only after
            // the tracker's End has run.
            _progress.End();
            taskCompletionSource.SetResult(result);
        }

        public ProgressBar Progress()
        {
            return _progress;
        }

        public bool Start()
        {
            return true;
        }

        public void SetError(int error)
        {
            Error = error;
        }

        public void Cancel()
        {
            _progress?.CancelCommand.Execute(this);
        }
    }
}
