/*
 * Explicitly numbered directions: Down 0, Right 1, Up 2, Left 3.
 */
namespace Spreadsheet.Utils
{
	public enum KeyDirection
	{
		Down = 0,
		Right = 1,
		Up = 2,
		Left = 3
	}
}
