/*
 * Holds the choices for exporting sheet data as delimited text: column, decimal and thousands
 * separators, text qualifier, line ending and encoding. The lists of allowed values come from one
 * TextDataSeparators instance. Defaults come from the current culture, and the encoding list is
 * narrowed to those the library supports and then sorted. Most setters rebuild a preview by
 * building options through Result and asking the library for preview lines. Result is also what
 * the caller reads to run the export.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using ExcelLibInterop;
using System.Linq;
using System.Runtime.InteropServices;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal class ExportTextDataViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Supplies the option lists and converts between display strings and the library's
        /// separator and line-ending values.
        /// </summary>
        private TextDataSeparators _separators = new TextDataSeparators();

        public List<string> ThousandSeparators
        {
            get { return _separators.ThousandSeparators; }
        }
        public List<string> DecimalSeparators
        {
            get { return _separators.DecimalSeparators; }
        }
        public List<string> ColumnSeparators
        {
            get { return _separators.ColumnSeparators; }
        }
        public List<string> TextQualifiers
        {
            get { return _separators.TextQualifiers; }
        }
        public List<string> EOLs
        {
            get { return _separators.EOLs; }
        }

        private string _decimalSeparator;
        private string _thousandSeparator;
        private string _eol;
        private EncodingInfo _selectedEncoding;
        private string _columnSeparator;
        private string _textQualifier = "\"";
        private string _previewText;
        private EncodingInfo[] _encodings;

        public ExportTextDataViewModel()
        {
            _decimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            _thousandSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
            // Uses the first character of the culture's list separator in its display form; a null
            // or empty separator is kept unchanged.
            if (!string.IsNullOrEmpty(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator))
            {
                _columnSeparator = _separators.SeparatorCharToString(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator[0]);
            }
            else
            {
                _columnSeparator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            }
            _encodings = Encoding.GetEncodings();
            // Only encodings the library reports as supported are offered.
            _encodings = _encodings.Where(enc => ExcelLib.SupportsEncoding(enc.Name)).ToArray();
            Array.Sort(_encodings, new EncodingComparer());
            // Defaults to UTF-8, matched by name without regard to case; stays null if that
            // encoding was filtered out.
            _selectedEncoding = _encodings.FirstOrDefault(enc => string.Compare(enc.Name, "utf-8", true) == 0);
            // The first line-ending entry is the default.
            _eol = _separators.EOLs[0];

            _textQualifier = "\"";
            // Called last because UpdatePreview reads every default through Result.
            UpdatePreview();
        }

        [DllImport("Kernel32", EntryPoint = "IsValidCodePage")]
        private static extern bool IsValidCodePage(uint codePage);

        public EncodingInfo[] Encodings
        {
            get { return _encodings; }
        }

        public EncodingInfo SelectedEncoding
        {
            get { return _selectedEncoding; }
            set
            {
                if (value != _selectedEncoding)
                {
                    _selectedEncoding = value;
                    RaisePropertyChanged("SelectedEncoding");
                    UpdatePreview();
                }
            }
        }

        public string EOL
        {
            get { return _eol; }
            // Unlike the other separator setters, changing the line ending does not rebuild the
            // preview.
            set
            {
                if (value != _eol)
                {
                    _eol = value;
                    RaisePropertyChanged("EOL");
                }
            }
        }
        public string ColumnSeparator
        {
            get { return _columnSeparator; }
            set
            {
                if (value != _columnSeparator)
                {
                    _columnSeparator = value;
                    RaisePropertyChanged("ColumnSeparator");
                    UpdatePreview();
                }
            }
        }
        public string TextQualifier
        {
            get { return _textQualifier; }
            set
            {
                if (value != _textQualifier)
                {
                    _textQualifier = value;
                    RaisePropertyChanged("TextQualifier");
                    UpdatePreview();
                }
            }
        }
        public string DecimalSeparator
        {
            get { return _decimalSeparator; }
            set
            {
                if (value != _decimalSeparator)
                {
                    _decimalSeparator = value;
                    RaisePropertyChanged("DecimalSeparator");
                    UpdatePreview();
                }
            }
        }
        public string ThousandSeparator
        {
            get { return _thousandSeparator; }
            set
            {
                if (value != _thousandSeparator)
                {
                    _thousandSeparator = value;
                    RaisePropertyChanged("ThousandSeparator");
                    UpdatePreview();
                }
            }
        }

        public string PreviewText
        {
            get { return _previewText; }
            set
            {
                if (value != _previewText)
                {
                    _previewText = value;
                    RaisePropertyChanged("PreviewText");
                }
            }
        }
        public TextExportOptions Result
        {
            get
            {
                TextExportOptions res = new TextExportOptions();
                res.ColumnsSeparator = _separators.StringToSeparator(_columnSeparator);
                res.DecimalSeparator = _decimalSeparator;
                res.Eol = _separators.StringToLineEnding(_eol);
                res.ThousandsSeparator = _thousandSeparator;
                res.TextQualifier = _textQualifier;
                // Encoding.Unicode's web name, utf-16, is sent as the explicit UTF-16LE label; any
                // other encoding is sent by its own name, or null when none is selected.
                if (_selectedEncoding?.Name == Encoding.Unicode.WebName)
                {
                    res.Encoding = "UTF-16LE";
                }
                else
                {
                    res.Encoding = _selectedEncoding?.Name;
                }
                return res;
            }
        }

        private void UpdatePreview()
        {
            // The library fills opts.ExportPreview, and its lines are joined with a newline after
            // each one, the last included.
            TextExportOptions opts = Result;
            ExcelLib.GetPreviewData(1, 50, opts);
            string txt = string.Empty;
            foreach(string line in opts.ExportPreview)
            {
                txt += line;
                txt += "\n";
            }

            PreviewText = txt;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

    }
}
