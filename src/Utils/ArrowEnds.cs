/*
 * Flags enum where Both (3) equals Start | End (1 | 2).
 */
using System;

namespace Spreadsheet.Utils
{
	[Flags]
	public enum ArrowEnds
	{
		None = 0,
		Start = 1,
		End = 2,
		Both = 3
	}
}
