namespace Spreadsheet.EventSources
{
	/// <summary>
	/// Event Handler for RequestMovePageBreak asking user if he/she really wants to move pagebreak
	/// </summary>
	internal delegate void RequestMovePageBreakHandler(object sender, RequestMovePageBreakArg args);
}
