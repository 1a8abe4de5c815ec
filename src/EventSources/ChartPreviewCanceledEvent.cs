using System;

namespace Spreadsheet.EventSources
{
	/// <summary>
	/// Event Handler for Chart Preview Action Canceled
	/// </summary>
	internal delegate void ChartPreviewCanceledHandler(object sender, System.EventArgs e);
}
