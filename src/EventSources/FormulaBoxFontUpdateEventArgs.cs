/*
 * Describes one font change in the formula box. Operation names the change, and the constructor
 * used decides the payload: a string value, a double value, or none. SelectionStart and
 * SelectionLength mark the text range the change applies to. When no number is given, DoubleValue
 * is NaN, so a receiver can use double.IsNaN to tell an absent number from 0. No constructor sets
 * ColorValue or FontValue; a caller assigns them after construction.
 */
using ExcelApp;
using MSAppNS;
using System;
using System.Windows;
using System.Windows.Media;

namespace Spreadsheet.EventSources
{
    class FormulaBoxFontUpdateEventArgs : EventArgs
    {
        public enum FontUpdateOperation
        {
            ToggleBold, ToggleItalic, ToggleUnderline, ToggleStrikethrough, ToggleDoubleUnderline, 
            IncreaseFontSize, DecreaseFontSize, ChangeFontSize, ChangeFontFamily, ChangeFontColor,
            ChangeFont
        }
        public FontUpdateOperation Operation;
        public Color ColorValue;
        public double DoubleValue;
        public String StringValue;
        public ExcelLibInterop.Font FontValue;
        public int SelectionStart;
        public int SelectionLength;
        public FormulaBoxFontUpdateEventArgs(FontUpdateOperation oper, String stringVal,int selectionStart, int selectionLength)
        {
            Operation = oper;
            StringValue = stringVal;
            DoubleValue = Double.NaN;
            SelectionStart = selectionStart;
            SelectionLength = selectionLength;
        }
        public FormulaBoxFontUpdateEventArgs(FontUpdateOperation oper, double doubleVal, int selectionStart, int selectionLength)
        {
            Operation = oper;
            StringValue = null;
            DoubleValue = doubleVal;
            SelectionStart = selectionStart;
            SelectionLength = selectionLength;
        }
        public FormulaBoxFontUpdateEventArgs(FontUpdateOperation oper, int selectionStart, int selectionLength)
        {
            Operation = oper;
            StringValue = null;
            DoubleValue = Double.NaN;
            SelectionStart = selectionStart;
            SelectionLength = selectionLength;
        }
    }
}
