/*
 * Declares six selection handler signatures: two public ones taking SelectionWillChangeEventArgs
 * and SelectionChangedEventArgs, and four internal ones taking BooleanEventArgs,
 * SelectionExpandedEventArgs or plain EventArgs.
 */
using System;

namespace Spreadsheet.EventSources
{
	public delegate void SelectionBeginsToChangeEventHandler(object sender, SelectionWillChangeEventArgs e);

	public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

	internal delegate void SelectionDidChangeEventHandler(object sender, BooleanEventArgs args);

	internal delegate void SelectionExpanded(object sender, SelectionExpandedEventArgs args);

	internal delegate void SelectionUpdatedEventHandler(object sender, BooleanEventArgs args);

	internal delegate void SelectionWillChangeEventHandler(object sender, EventArgs args);
}
