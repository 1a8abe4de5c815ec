namespace Spreadsheet.EventSources
{
	/// <summary>
	/// Current mode
	/// 
	/// "Select" stands for regular mode
	/// "FormatPainter" stands for mode after formatPainter button click
	/// "QuickTextToColumns" stands for mode after QuickTextToColumns button click
	/// </summary>
	internal enum CurrentMode
	{
		/// <summary>
		/// Default mode; the others are entered from a ribbon button.
		/// </summary>
		Select,
		/// <summary>
		/// Entered from the format painter button.
		/// </summary>
		FormatPainter,
		/// <summary>
		/// Entered from the QuickTextToColumns button.
		/// </summary>
		QuickTextToColumns,
	};
}
