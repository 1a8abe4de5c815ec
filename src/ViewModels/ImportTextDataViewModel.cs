/*
 * Drives a text-import dialog by editing one shared TextImportOptions object in place as the user
 * picks delimited or fixed-width splitting, the delimiters, the text qualifier and the encoding.
 * Each relevant change calls ExcelLib.GetPreviewData with arguments 0 and 100, which fills the
 * options' DelimitedPreview. That data is then exposed either as a grid with per-column headers or
 * as plain text for fixed-width mode. Fixed-width breaks live in FixedPosItems, are mirrored into
 * the options' SplitPositions and are shown as editable text in SplitPositionsText. Reading Result
 * writes the current column settings back into the options before returning them.
 */
using System;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Spreadsheet.EventSources;
using Spreadsheet.ViewModels.Dialogs;
using System.Windows.Input;
using MSAppNS;
using DialogResult = System.Windows.Forms.DialogResult;
using System.Windows;
using ExcelLibInterop;
using System.Runtime.InteropServices;
using OfficeSuite.Localization;

namespace Spreadsheet.ViewModels
{
    class ImportTextDataViewModel : INotifyPropertyChanged
	{
		//by reference
		TextImportOptions _data;

		/// <summary>
		/// Shares the same options object; it is created last in the constructor, after the first
		/// preview has been built.
		/// </summary>
		ImportTextDataAdvancedOptionsViewModel _advancedOptions;

		System.Text.EncodingInfo[] _encodings;

		/// <summary>
		/// The first cell of each preview row, joined with newlines; rebuilt by
		/// UpdateFixedWidthPreview.
		/// </summary>
		string _fixedPreview;

		/// <summary>
		/// Break positions as text, separated by the current culture's list separator; kept in step
		/// with FixedPosItems in both directions.
		/// </summary>
		string _splitPositionsText;

		/// <summary>
		/// When set, AllowDestinationChange reports false.
		/// </summary>
		bool _isForLoadFile;

		string _fileName;

		public event PropertyChangedEventHandler PropertyChanged;

		[DllImport("Kernel32")]
		[return: MarshalAs(UnmanagedType.Bool)]
		static extern bool IsValidCodePage(uint codePage);

		#region Properties

		/// <summary>
		/// Break arrows sorted by EndPos. The first arrow created is a marker at 200000 that stays
		/// last while breaks lie below it, and every loop that exports breaks stops before the last
		/// item.
		/// </summary>
		public ObservableCollection<PosArrows> FixedPosItems { get; set; }

		ICommand _AddBreakCommand;
		public ICommand AddBreakCommand { get { return _AddBreakCommand; } private set { this._AddBreakCommand = value; } }

		ICommand _DeleteBreakCommand;
		public ICommand DeleteBreakCommand { get { return _DeleteBreakCommand; } private set { this._DeleteBreakCommand = value; } }

		List<string> _DataTypes;
		public List<string> DataTypes { get { return _DataTypes; } private set { this._DataTypes = value; } }

		List<string> _TextQualifiers;
		public List<string> TextQualifiers { get { return _TextQualifiers; } private set { this._TextQualifiers = value; } }

		/// <summary>
		/// Kept here rather than in the options; UpdateDelimitedPreview reads it to decide whether
		/// CustomDelimiters take part in the preview. It starts as true when the options already
		/// hold custom delimiters.
		/// </summary>
		bool _useCustomDelimiters;

		string _selectedTextQualifier;
		public string SelectedTextQualifier
		{
			get { return _selectedTextQualifier; }
			set
            {
                if (value != _selectedTextQualifier)
                {
                    _selectedTextQualifier = value;

					// The localized "no qualifier" entry is stored as an empty string, so the
					// options never carry the display text itself.
					this._data.TextQualifier = 
						this._selectedTextQualifier == LocalizersRegistry.Localize("noTextQualifier") ? 
							string.Empty : this._selectedTextQualifier;

					this.RaisePropertyChanged("SelectedTextQualifier");
					this.UpdatePreview();
                }
            }
		}

		public string FixedPreview { get { return _fixedPreview; } }

		public ImportTextDataAdvancedOptionsViewModel AdvancedOptionsViewModel { get { return this._advancedOptions; } }

		public List<List<string>> DelimitedPreview { get; set; }

		public List<Column> DelimitedPreviewHeaders { get; set; }

		public bool AllowDestinationChange { get { return !this._isForLoadFile; } }

		#region Splitters
		/// <summary>
		/// Each splitter property writes straight into the shared options and rebuilds the
		/// delimited preview only when the value actually changes.
		/// </summary>
		public bool SplitByTabs 
		{
			get { return this._data.SplitByTabs; }
			set 
			{
				if (this._data.SplitByTabs != value)
				{
					this._data.SplitByTabs = value;
					this.RaisePropertyChanged("SplitByTabs");
					this.UpdateDelimitedPreview();
				}
			}
		}

		public bool SplitByColons
		{
			get { return this._data.SplitByColons; }
			set 
			{
				if (this._data.SplitByColons != value)
				{
					this._data.SplitByColons = value;
					this.RaisePropertyChanged("SplitByColons");
					this.UpdateDelimitedPreview();
				}
			}
		}

		public bool SplitBySpaces
		{
			get { return this._data.SplitBySpaces; }
			set 
			{
				if (this._data.SplitBySpaces != value)
				{
					this._data.SplitBySpaces = value;
					this.RaisePropertyChanged("SplitBySpaces");
					this.UpdateDelimitedPreview();
				}
			}
		}

		public bool SplitByCommas
		{
			get { return this._data.SplitByCommas; }
			set 
			{
				if (this._data.SplitByCommas != value)
				{
					this._data.SplitByCommas = value;
					this.RaisePropertyChanged("SplitByCommas");
					this.UpdateDelimitedPreview();
				}
			}
		}

		public bool UseCusomDelimiters
		{
			get { return this._useCustomDelimiters; }
			set 
			{
				if (this._useCustomDelimiters != value)
				{
					this._useCustomDelimiters = value;
					this.RaisePropertyChanged("UseCusomDelimiters");
					this.UpdateDelimitedPreview();
				}
			}
		}

		public string CustomDelimiters
		{
			get { return this._data.CustomDelimiters; }
			set 
			{
				if (this._data.CustomDelimiters != value)
				{
					this._data.CustomDelimiters = value;
					this.RaisePropertyChanged("CustomDelimiters");
					this.UpdateDelimitedPreview();
				}
			}
		}

		public bool TreatMultipleDelimitersAsOne
		{
			get { return this._data.TreatMultipleDelimitersAsOne; }
			set 
			{
				if (this._data.TreatMultipleDelimitersAsOne != value)
				{
					this._data.TreatMultipleDelimitersAsOne = value;
					this.RaisePropertyChanged("TreatMultipleDelimitersAsOne");
					this.UpdateDelimitedPreview();
				}
			}
		}

		public string SplitPositionsText
		{
			get { return this._splitPositionsText; }
			set
			{
				if (value != this._splitPositionsText)
				{
					// Parsing happens before the notification so bound views already see the
					// rebuilt arrows.
					this._splitPositionsText = value;
					this.ParseSplitPositionsText();
					this.RaisePropertyChanged("SplitPositionsText");
				}
			}
		}

		/// <summary>
		/// Rebuilds the arrows from the text. For example, with "," as separator, "5, 12" yields
		/// breaks 5 and 12 before the 200000 marker, with widths 5, 7 and 199988.
		/// </summary>
		void ParseSplitPositionsText()
		{
			this.FixedPosItems.Clear();
			this.FixedPosItems.Add(new PosArrows() { EndPos = 200000, NumChars = 200000 });
			this.FixedPosItems[0].PropertyChanged += this.Item_PropertyChanged;

            // Only the first character of the list separator is used to split. Entries that don't
            // parse as integers are dropped, and repeated positions are rejected by AddSorted.
            foreach (string split_position in this._splitPositionsText.Split(
				new char[] { System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator[0] }))
            {
                int pos = 0;
                if (int.TryParse(split_position.Trim(), out pos))
                {
					AddSorted(new PosArrows() { EndPos = pos });
                }
            }

            // This also rewrites _splitPositionsText in normalized form, for example "5,12"
            // becomes "5, 12".
            this.UpdateWidths();
		}

		#endregion

		/// <summary>
		/// DataTypes[0] means delimited and DataTypes[1] fixed width; setting any string other than
		/// DataTypes[0] selects fixed width.
		/// </summary>
		public string SelectedDataType 
		{
			get
			{
                if (this._data.SplitByDelimiters)
                {
                    return this.DataTypes[0];
                }
                else
                {
                    return this.DataTypes[1];
                }
			}
			set
			{
				if (this._data.SplitByDelimiters == (value == this.DataTypes[0]))
				{
					return;
				}

                this._data.SplitByDelimiters = value == this.DataTypes[0];

                this.RaisePropertyChanged("SelectedDataType");
				this.RaisePropertyChanged("IsDelimited");

				// The mode has changed, so the other kind of preview has to be built.
				this.UpdatePreview();
			}
		}

		public bool IsDelimited { get { return this._data.SplitByDelimiters; } }

		public System.Text.EncodingInfo[] Encodings { get { return this._encodings; } }
        public System.Text.EncodingInfo SelectedEncoding
        {
            get { return this._selectedEncoding; }
            set
            {
                if (value != this._selectedEncoding)
                {
                    // A match on Unicode's encoding name is stored as "utf-16le"; the constructor
                    // maps that value back when it selects the initial entry.
                    if (value.Name == System.Text.Encoding.Unicode.EncodingName)
                    {
                        this._data.Encoding = "utf-16le";
                    }
                    else
                    {
                        this._data.Encoding = value.Name;
                    }

                    this._selectedEncoding = value;

                    this.RaisePropertyChanged("SelectedEncoding");
                    this.UpdatePreview();
                }
            }
        }

        System.Text.EncodingInfo _selectedEncoding;


        #endregion

        /// <summary>
        /// Flushes the column settings for the current mode into the options and returns the same
        /// object that was passed to the constructor.
        /// </summary>
        public TextImportOptions Result
		{
			get
			{
				if (this.IsDelimited)
                {
					this.ApplyColumnsToData();
				}
                else
                {
					this.UpdateFixedWidths();
                }
				return this._data;
			}
		}

		public ImportTextDataViewModel(
			string FileName,
			TextImportOptions data,
			bool isForLoadFile = false)
		{
            this._isForLoadFile = isForLoadFile;

			this._fileName = FileName;
			this._data = data;

            #region Init data types

            this.DataTypes = new List<string>();
            this.DataTypes.Add(LocalizersRegistry.Localize("DelimitedDataType"));
            this.DataTypes.Add(LocalizersRegistry.Localize("FixedWidthDataType"));

            #endregion

            this.FixedPosItems = new ObservableCollection<PosArrows>();
			this.FixedPosItems.Add(new PosArrows() { EndPos = 200000, NumChars = 200000 });
			this.FixedPosItems[0].PropertyChanged += this.Item_PropertyChanged;

            this.AddBreakCommand = new DelegateCommand(new Action<object>((object obj) => { this.DoAddBreak(obj); }));
            this.DeleteBreakCommand = new DelegateCommand(new Action<object>((object obj) => { this.DoDeleteBreak(obj); }));

            // Only encodings the import library accepts are offered, ordered by EncodingComparer.
            this._encodings = System.Text.Encoding.GetEncodings().Where(enc =>
                ExcelLib.SupportsEncoding(enc.Name)).ToArray();

            Array.Sort(this._encodings, new EncodingComparer());

            if (data.Encoding != null)
            {
                // The stored name is lowercased before it is compared with EncodingInfo.Name. If
                // nothing matches, the selection stays null.
                string enc_lwr = this._data.Encoding.ToLower();
                if (enc_lwr == "utf-16le")
                {
                    enc_lwr = System.Text.Encoding.Unicode.HeaderName;
                }

                this._selectedEncoding = this._encodings.FirstOrDefault(enc => enc.Name == enc_lwr);
            }
            else
            {
                // When the options name no encoding, the ASCII entry is selected if it is in the
                // list.
                this._selectedEncoding = this._encodings.FirstOrDefault(enc => enc.Name == System.Text.Encoding.ASCII.HeaderName);
            }

            #region Init TextQualifiers

            this.TextQualifiers = new List<string>();

            this.TextQualifiers.Add("\"");
            this.TextQualifiers.Add("'");
            this.TextQualifiers.Add(LocalizersRegistry.Localize("noTextQualifier"));

            // An empty qualifier selects the "no qualifier" entry. Any other value selects the
            // matching list entry, or null when the stored qualifier is neither quote character.
            this._selectedTextQualifier = string.IsNullOrEmpty(this._data.TextQualifier) ? this.TextQualifiers[2] : 
				this.TextQualifiers.FindLast(str => { return str == this._data.TextQualifier; });

            #endregion

            this._useCustomDelimiters = !string.IsNullOrEmpty(this._data.CustomDelimiters);

            // Runs before _advancedOptions exists; the preview path does not touch it.
            this.UpdatePreview();

            #region Advanced options initialization

            this._advancedOptions = new ImportTextDataAdvancedOptionsViewModel(this._data);

            #endregion
        }

        /// <summary>
        /// Dragging or editing any arrow recomputes all widths and the position text.
        /// </summary>
        void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			this.UpdateWidths();
			this.UpdateSplitPositionsText();
		}

		void DoDeleteBreak(object obj)
		{
			// obj is the index in FixedPosItems. The same index is removed from SplitPositions so
			// both lists stay parallel, and the handler is detached so the removed arrow no longer
			// triggers updates.
			this.FixedPosItems[(int)obj].PropertyChanged -= this.Item_PropertyChanged;
			this.FixedPosItems.RemoveAt((int)obj);
			this._data.SplitPositions.RemoveAt((int)obj);

			this.UpdateWidths();
		}

		void DoAddBreak(object obj)
		{
			// obj is the character position. A position that already has a break is ignored, so
			// widths are only recomputed after a real insert.
			int OldPos = (int)obj;
			if (this.AddSorted(new PosArrows() { EndPos = OldPos }))
			{
				this.UpdateWidths();
			}
		}

		protected void RaisePropertyChanged(string property_name)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(property_name));
			}
		}

		/// <summary>
		/// Width is the distance from the previous break: breaks 5, 12 and 200000 give NumChars 5,
		/// 7 and 199988.
		/// </summary>
		void UpdateWidths()
		{
			int LastPos = 0;
			foreach (PosArrows Arrows in this.FixedPosItems)
			{
				Arrows.NumChars = Arrows.EndPos - LastPos;
				LastPos = Arrows.EndPos;
			}

			//set the right text in the box
			this.UpdateSplitPositionsText();
        }

		//returns false if insertion failed
		bool AddSorted(PosArrows item)
		{
			// The insertion index is the count of arrows with a smaller EndPos, and an equal
			// EndPos returns false. For example, inserting 12 into 5 and 200000 gives index 1, and
			// the same index is used in SplitPositions. The new arrow is then subscribed so its
			// edits refresh widths.
			int InsertPos = 0;
			//Find the right spot to insert the arrow
			foreach (PosArrows Arrows in this.FixedPosItems)
			{
				if (Arrows.EndPos > item.EndPos)
				{
					break;
				}
				else if (Arrows.EndPos < item.EndPos)
				{
					InsertPos++;
				}
				else
				{
					return false;
				}
			}

			//EndPos should be added at index InsertPos
			if (InsertPos >= this.FixedPosItems.Count)
			{
				this.FixedPosItems.Add(item);
                this._data.SplitPositions.Add(item.EndPos);
			}
			else
			{
				this.FixedPosItems.Insert(InsertPos, item);
				this._data.SplitPositions.Insert(InsertPos, item.EndPos);
			}

			item.PropertyChanged += this.Item_PropertyChanged;

            return true;
        }

		void UpdateSplitPositionsText()
		{
			//construct the string
			string NewString = string.Empty;

			bool first = true;
			// Skips the last arrow, the 200000 marker. The field is written directly rather than
			// through the setter, so the text is not parsed again.
			for (int i = 0; i < this.FixedPosItems.Count - 1; i++)
			{
				PosArrows Arrow = this.FixedPosItems[i];

				if (!first)
				{
					NewString += System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator + " ";
				}

				first = false;

				NewString += Arrow.EndPos.ToString();
			}

			this._splitPositionsText = NewString;
			this.RaisePropertyChanged("SplitPositionsText");
		}

		void UpdatePreview()
		{
			if (this.IsDelimited)
            {
				this.UpdateDelimitedPreview();
            }
            else
            {
				this.UpdateFixedWidthPreview();
            }
		}

		/// <summary>
		/// In fixed-width mode, this rebuilds SplitPositions, the number formats keyed by column
		/// index and the skipped-column list from every arrow except the last. In delimited mode it
		/// only empties SplitPositions.
		/// </summary>
		void UpdateFixedWidths()
		{
			this._data.SplitPositions.Clear();

			if (!this.IsDelimited)
			{
				this._data.SkippedColumns.Clear();
				this._data.NumberFormats.Clear();

				for (int i = 0; i < this.FixedPosItems.Count - 1; i++)
				{
					PosArrows Arrow = this.FixedPosItems[i];

					this._data.SplitPositions.Add(Arrow.EndPos);
					this._data.NumberFormats.Add(i, Arrow.NumFormat);

					if (Arrow.IsSkipped)
					{
						this._data.SkippedColumns.Add(i);
					}
				}
			}
		}

		void UpdateFixedWidthPreview()
        {
			// The current break positions must be in the options before the library call, because
			// the call fills DelimitedPreview with one row per line.
			this.UpdateFixedWidths();

            ExcelLib.GetPreviewData(this._fileName, 0, 100, this._data);

			this._fixedPreview = string.Empty;

            for (int i = 0; i < this._data.DelimitedPreview.Count; i++)
            {
                if (i > 0)
                {
					this._fixedPreview += "\n";
                }
                if (this._data.DelimitedPreview[i].Count > 0)
                {
					this._fixedPreview += this._data.DelimitedPreview[i][0];
                }
            }

			this.RaisePropertyChanged("FixedPreview");
        }

		/// <summary>
		/// Copies each header's skip flag and number format into the options by column index. Both
		/// collections are cleared even when there is no preview, and nothing is copied back then.
		/// </summary>
		void ApplyColumnsToData()
		{
			this._data.NumberFormats.Clear();
			this._data.SkippedColumns.Clear();

            if (this.DelimitedPreview!=null && this.DelimitedPreview.Count>0)
            {
				for (int i = 0; i < this.DelimitedPreviewHeaders.Count; i++)
                {
					if (this.DelimitedPreviewHeaders[i].IsSkipped)
					{
						this._data.SkippedColumns.Add(i);
					}

					//always add, we'll use it in Delimited preview, not only data import
					this._data.NumberFormats.Add(i, this.DelimitedPreviewHeaders[i].NumFormat);
				}
            }
        }

        void UpdateDelimitedPreview()
        {
			// Runs first so the header choices made in the old preview are carried into the
			// options and then into the rebuilt headers.
			this.ApplyColumnsToData();

			string saved = this._data.CustomDelimiters;

			//for updating the preview, don't check for custom delimiters
			if (!this._useCustomDelimiters)
			{
				// The custom text is blanked only for the library call and restored afterwards, so
				// unchecking the option does not lose what the user typed.
				this._data.CustomDelimiters = string.Empty;
			}

			//make "API" call
			ExcelLib.GetPreviewData(this._fileName, 0, 100, this._data);

			//restore value for custom delimiters
			if (!this._useCustomDelimiters)
			{
				this._data.CustomDelimiters = saved;
			}

			List<Column> headers = new List<Column>();
			// Header count follows the first preview row. Each column takes its skip flag and
			// format from the options, or General when no format is stored for that index.
			if (this._data.DelimitedPreview.Count > 0)
			{
                for (int i = 0; i < this._data.DelimitedPreview[0].Count; i++)
                {
					var IsSkipped = !this._data.SkippedColumns.IndexOf(i).Equals(-1);
					if (this._data.NumberFormats.ContainsKey(i))
					{
						headers.Add(new Column(this._data.NumberFormats[i]) { IsSkipped = IsSkipped });
					}
					else
					{
						headers.Add(new Column(NumberFormat.General()) { IsSkipped = IsSkipped });
					}
				}
			}

			//create a copy
			List<List<string>> pre = new List<List<string>>();
            // Builds a new outer list; the inner row lists are the same objects as in the options.
            for (int i = 0; i < this._data.DelimitedPreview.Count; i++)
            {
				pre.Add(this._data.DelimitedPreview[i]);
			}

			this.DelimitedPreview = pre;
			this.DelimitedPreviewHeaders = headers;

			this.RaisePropertyChanged("DelimitedPreviewHeaders");
			this.RaisePropertyChanged("DelimitedPreview");
		}
    }
}
