using System;
using System.Threading.Tasks;
using ExcelLibInterop;

namespace Spreadsheet
{
	/// <summary>
	/// Bridges the library's progress callbacks to a task; Start, Detail and Increase return false
	/// once canceled, which the library can read as a request to stop.
	/// </summary>
	public class LibAsyncProgressTrackerBase : AsyncProgressTracker
	{
		private TaskCompletionSource<bool> source;

		/// <summary>
		/// The action must trigger the operation that reports back through this tracker; members
		/// used before Execute would hit a null source.
		/// </summary>
		public Task<bool> Execute(Action action)
		{
			source = new TaskCompletionSource<bool>();
			action.Invoke();

			return source.Task;
		}

		public bool IsCanceled { get => source.Task.IsCanceled; }

		public bool IsCompleted { get => source.Task.IsCompleted; }

		public void Cancel()
		{
			if (!source.Task.IsCompleted)
			{
				try
				{
					ExcelLib.SetOperationCancelled();
					source.SetCanceled();
					// Waiting on a canceled task throws AggregateException, caught below, so this
					// only confirms the canceled state.
					source.Task.Wait();
				}
				catch (AggregateException)
				{
					//? do not report a task was cancelled, is a valid way to terminate it
				}

				// this will serve as a force clear of the operation panel
				OnFinished(); // without setting the AsyncProgressTracker to finished, we get the Pause button forever stuck (OSP-6913)
			}
		}

		public override bool Detail(string value)
		{
			return !source.Task.IsCanceled;
		}

		public override bool Finish(bool succeeded)
		{
			// Skipping an already completed task keeps SetResult from throwing after Cancel.
			if (!source.Task.IsCompleted)
			{
				source.SetResult(succeeded);
			}

			OnFinished();

			return true;
		}

		public override bool Start(AsyncOperationType operation)
		{
			return !source.Task.IsCanceled;
		}

		public override void Track(uint value)
		{
		}

		public override bool Increase(uint value)
		{
			return !source.Task.IsCanceled;
		}

		public override void Track()
		{
		}

		public override void Track(double value)
		{
		}

		protected virtual void OnFinished()
		{
		}
	}
}
