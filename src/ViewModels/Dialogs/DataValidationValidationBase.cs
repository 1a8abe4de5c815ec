/*
 * Abstract base for data validation checks: subclasses check one value or a pair, and
 * throw_if_null_or_empty throws an Exception carrying the given message for null or empty text.
 */
using System;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal abstract class DataValidationValidationBase
    {
        internal abstract void checkTwoValues(string val1, string val2, string val1name, string val2name);

        internal abstract object checkValue(string value, string valuename);

        internal void throw_if_null_or_empty(string value, string v)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new Exception(v);
            }
        }
    }
}
