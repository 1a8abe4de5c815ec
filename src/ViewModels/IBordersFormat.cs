/*
 * Groups six replaceable IBorderFormat sides: left, right, top, bottom and both diagonals.
 */
using System.ComponentModel;

namespace Spreadsheet.ViewModels;

public interface IBordersFormat : INotifyPropertyChanged
{
	IBorderFormat Left { get; set; }

	IBorderFormat Right { get; set; }

	IBorderFormat Top { get; set; }

	IBorderFormat Bottom { get; set; }

	IBorderFormat DiagonalLeft { get; set; }

	IBorderFormat DiagonalRight { get; set; }
}
