/*
 * Declares ExternalFilesChangedHandler, taking a sender and plain EventArgs only.
 */
using System;

namespace Spreadsheet.EventSources
{
	internal delegate void ExternalFilesChangedHandler(object sender, EventArgs e);
}
