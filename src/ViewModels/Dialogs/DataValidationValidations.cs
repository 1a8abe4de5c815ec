using System;
using System.Globalization;
using ExcelLibInterop;
using OfficeSuite.Localization;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// Checks the limits of the number, date and time rules. A limit may also be a formula
    /// ("=A1"), which only has to be a valid formula; two literal limits must be in order.
    /// </summary>
    internal abstract class DataValidationValidationLimits : DataValidationValidationBase
    {
        protected abstract bool TryParse(string value, out double result);

        protected abstract string ErrorKey { get; }

        internal override object checkValue(string value, string valuename)
        {
            throw_if_null_or_empty(value, string.Format(LocalizersRegistry.Localize("DV_Err_EmptyValue"), valuename));
            if (value.StartsWith("="))
            {
                if (!ExcelLib.IsValidFormulaString(value))
                    throw new Exception(string.Format(LocalizersRegistry.Localize("DV_Err_Formula"), valuename));
                return value;
            }
            if (!TryParse(value.Trim(), out double result))
                throw new Exception(string.Format(LocalizersRegistry.Localize(ErrorKey), valuename));
            return result;
        }

        internal override void checkTwoValues(string val1, string val2, string val1name, string val2name)
        {
            object first = checkValue(val1, val1name);
            object second = checkValue(val2, val2name);
            if (first is double min && second is double max && min > max)
                throw new Exception(string.Format(LocalizersRegistry.Localize("DV_Err_MinGreaterThanMax"), val2name, val1name));
        }
    }

    internal class DataValidationValidationDouble : DataValidationValidationLimits
    {
        protected override string ErrorKey => "DV_Err_Number";

        protected override bool TryParse(string value, out double result)
        {
            return double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out result);
        }
    }

    /// <summary>
    /// Whole numbers and text lengths; the rule's name is part of the message.
    /// </summary>
    internal class DataValidationValidationInt : DataValidationValidationLimits
    {
        readonly string ruleName;

        internal DataValidationValidationInt(string ruleName)
        {
            this.ruleName = ruleName;
        }

        protected override string ErrorKey => "DV_Err_WholeNumber";

        protected override bool TryParse(string value, out double result)
        {
            bool ok = long.TryParse(value, NumberStyles.Integer | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out long number);
            result = number;
            return ok;
        }

        internal override object checkValue(string value, string valuename)
        {
            try
            {
                return base.checkValue(value, valuename);
            }
            catch (Exception ex)
            {
                throw new Exception(ruleName + ": " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Dates compare as serial days; times as the fraction of a day. A plain serial number is
    /// taken as it is.
    /// </summary>
    internal class DataValidationValidationDate : DataValidationValidationLimits
    {
        readonly bool isDate;

        internal DataValidationValidationDate(bool isDate)
        {
            this.isDate = isDate;
        }

        protected override string ErrorKey => isDate ? "DV_Err_Date" : "DV_Err_Time";

        protected override bool TryParse(string value, out double result)
        {
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out result))
                return true;
            if (!DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime time))
                return false;
            result = isDate ? time.ToOADate() : time.TimeOfDay.TotalDays;
            return true;
        }
    }

    /// <summary>
    /// The list source is a reference or formula ("=A1:A5") or literal items ("a,b,c"). It is
    /// stored the library's way: a formula without its "=", literal items in quotes.
    /// </summary>
    internal class DataValidationValidationList : DataValidationValidationBase
    {
        internal DataValidationUIOptions opt;

        internal override object checkValue(string value, string valuename)
        {
            throw_if_null_or_empty(value, string.Format(LocalizersRegistry.Localize("DV_Err_EmptyValue"), valuename));
            string source;
            if (value.StartsWith("="))
            {
                if (!ExcelLib.IsValidFormulaString(value))
                    throw new Exception(string.Format(LocalizersRegistry.Localize("DV_Err_Formula"), valuename));
                source = value.Substring(1);
            }
            else
            {
                source = "\"" + value.Trim('"') + "\"";
            }
            opt.Value1 = source;
            return source;
        }

        internal override void checkTwoValues(string val1, string val2, string val1name, string val2name)
        {
            checkValue(val1, val1name);
        }
    }

    /// <summary>
    /// A custom rule is one formula, stored without its "=".
    /// </summary>
    internal class DataValidationValidationFormula : DataValidationValidationBase
    {
        internal DataValidationUIOptions opt;

        internal override object checkValue(string value, string valuename)
        {
            throw_if_null_or_empty(value, string.Format(LocalizersRegistry.Localize("DV_Err_EmptyValue"), valuename));
            string formula = value.StartsWith("=") ? value : "=" + value;
            if (!ExcelLib.IsValidFormulaString(formula))
                throw new Exception(string.Format(LocalizersRegistry.Localize("DV_Err_Formula"), valuename));
            opt.Value1 = formula.Substring(1);
            return opt.Value1;
        }

        internal override void checkTwoValues(string val1, string val2, string val1name, string val2name)
        {
            checkValue(val1, val1name);
        }
    }
}
