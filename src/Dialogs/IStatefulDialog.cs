namespace Spreadsheet.Dialogs
{
	/// <summary>
	/// Implement this interface for a window if on windows close you want to store some state
	/// and restore the window to this state on the next open.
	/// </summary>
	interface IStatefulDialog
	{
		/// <summary>
		/// Whatever is returned here comes back unchanged as the state argument of RestoreState on
		/// the next open.
		/// </summary>
		object StoreState();
		
		/// <param name="state">result from store state</param>
		/// <param name="ret">It may be null</param>
		bool RestoreState(object state, bool? ret);
	}
}
