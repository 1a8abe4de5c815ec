using System;
using System.Collections.Generic;
using System.Text;

namespace Spreadsheet.ViewModels
{
	/// <summary>
	/// IComparer interface implementation for <see cref="System.Text.EncodingInfo"/>
	/// </summary>
	class EncodingComparer : IComparer<System.Text.EncodingInfo>
	{
		/// <summary>
		/// Orders by DisplayName with current-culture comparison. Neither argument may be null.
		/// </summary>
		public int Compare(System.Text.EncodingInfo x, System.Text.EncodingInfo y)
		{
			return x.DisplayName.CompareTo(y.DisplayName);
		}
	}
}
