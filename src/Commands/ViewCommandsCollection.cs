/*
 * Exposes WPF ICommand objects for moving and widening the selection and stepping the active cell,
 * grouped as model commands, plus one view-only command for opening a drop-down. Every member is a
 * get-only property, so implementers supply the command instances and callers can bind to them but
 * cannot replace them through this interface.
 */
using System.Windows;
using System.Windows.Input;

namespace Spreadsheet.Commands
{
	public interface ViewCommandsCollection
	{
		#region Model Commands List
		ICommand MoveSelectionDown { get; }

		ICommand MoveSelectionUp { get; }

		ICommand MoveSelectionLeft { get; }

		ICommand MoveSelectionRight { get; }

		ICommand MoveSelectionPageDown { get; }

		ICommand MoveSelectionPageUp { get; }

		ICommand MoveSelectionPageLeft { get; }

		ICommand MoveSelectionPageRight { get; }

		ICommand MoveSelectionToBeginOfRow { get; }

		ICommand MoveSelectionToBeginSheet { get; }

		ICommand MoveSelectionNext { get; }

		ICommand GotoSelectedCell { get; }

		ICommand ExpandSelectionToColumns { get; }

		ICommand ExpandSelectionToRows { get; }

		ICommand SelectAll { get; }

		ICommand MoveActiveCellDown { get; }

		ICommand MoveActiveCellUp { get; }

		ICommand MoveActiveCellPrev { get; }

		ICommand MoveActiveCellNext { get; }

		#endregion

		#region View Commands List (not present in model)

		ICommand OpenDropDown { get; }

		#endregion
	}
}
