/*
 * Internal handler signature; the second parameter, args, is plain EventArgs.
 */
using System;

namespace Spreadsheet.EventSources
{
	internal delegate void ConditionalFormatsChangedHandler(object sender, EventArgs args);
}
