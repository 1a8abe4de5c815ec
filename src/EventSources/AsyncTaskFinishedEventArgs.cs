/*
 * Carries the error code of a finished asynchronous library task as result.
 */
using System;

namespace Spreadsheet.EventSources
{
	public class AsyncTaskFinishedEventArgs : EventArgs
	{
		public int result { get; set; }
	}
}
