/*
 * Single-member enum; ChartOperation is explicitly zero, the default value.
 */
namespace Spreadsheet.Utils
{
	public enum ChartEvents
	{
		ChartOperation = 0
	}
}
