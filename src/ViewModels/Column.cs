/*
 * Holds the state of one column in a bound column list: its number format, a display name derived
 * from that format, the EndPos and NumChars values, and skip and selection flags, raising
 * PropertyChanged so bindings refresh. The ChangeType command replaces the format from a string
 * argument, then recomputes Name and re-raises every flag that depends on it. SkipColumn toggles
 * the skip flag. PosArrows is a Column preset to the General format.
 */
using ExcelLibInterop;
using MSAppNS;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;

namespace Spreadsheet.ViewModels
{
	public class Column : System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Raises PropertyChanged only when the value actually differs, as NumChars, IsSkipped and
		/// IsSelected also do.
		/// </summary>
		public int EndPos
		{
			get { return end_pos; }
			set
			{
				if (end_pos != value)
				{
					end_pos = value;
					RaisePropertyChanged("EndPos");
				}
			}
		}
		public int NumChars
		{
			get { return num_chars; }
			set
			{
				if (num_chars != value)
				{
					num_chars = value;
					RaisePropertyChanged("NumChars");
				}
			}
		}

		/// <summary>
		/// Width and NumFormat are plain auto-properties with no notification. Assigning NumFormat
		/// directly refreshes neither Name nor the Is* flags; only DoChangeType does that.
		/// </summary>
		public double Width { get; set; }
		public NumberFormat NumFormat { get; set; }
		public bool IsGeneral
		{
			get
			{
				return NumFormat.Pattern == "General";
			}
		}
		public bool IsText
		{
			get
			{
				return NumFormat.Pattern == "@";
			}
		}

		/// <summary>
		/// Compares the display Name, not the pattern. Name equals the pattern for any format other
		/// than General or Text, so a custom pattern of exactly "DMY" makes this true.
		/// </summary>
		public bool IsDMY
		{
			get
			{
				return Name == "DMY";
			}
		}

		public bool IsMDY
		{
			get
			{
				return Name == "MDY";
			}
		}

		public bool IsYMD
		{
			get
			{
				return Name == "YMD";
			}
		}

		public string Name { get; set; }

        private bool _skipped;
        public bool IsSkipped
        {
            get => _skipped;
            set
            {
                if (value != _skipped)
                {
                    _skipped = value;
                    this.RaisePropertyChanged("IsSkipped");
                }
            }
        }

        private bool _selected;
        public bool IsSelected
        {
            get => _selected;
            set
            {
                if (value != _selected)
                {
                    _selected = value;
                    this.RaisePropertyChanged("IsSelected");
                }
            }
        }

        public ICommand ChangeType { get; private set; }
		public ICommand SkipColumn { get; private set; }

		/// <summary>
		/// UpdateName must run after NumFormat is assigned, because Name is derived from it.
		/// </summary>
		public Column(NumberFormat nf)
		{
			NumFormat = nf;
			UpdateName();
			ChangeType = new DelegateCommand((obj) => DoChangeType(obj));
			SkipColumn = new DelegateCommand((obj) => DoSkipColumn());
		}

        private void DoSkipColumn()
        {
            IsSkipped = !IsSkipped;
            RaisePropertyChanged("IsSkipped");
        }

		/// <summary>
		/// General and Text get fixed names; every other format type shows its raw pattern as the
		/// name.
		/// </summary>
		private void UpdateName()
		{
			switch (NumFormat.Type)
			{
				case EFormatTypes.NUM_FMT_General: Name = "General"; break;
				case EFormatTypes.NUM_FMT_Text: Name = "Text"; break;
				default: Name = NumFormat.Pattern; break;
			}
		}

		/// <summary>
		/// A string that parses as an EFormatTypes value switches to the General or Text format.
		/// Any other parsed value, including a numeric string that Enum.TryParse accepts, leaves
		/// NumFormat unchanged. A string that does not parse, such as "dd/mm/yyyy", becomes a new
		/// Custom format with that pattern.
		/// </summary>
		private void DoChangeType(object obj)
		{
			EFormatTypes new_type;
			if (Enum.TryParse(obj as string, out new_type))
			{
				switch (new_type)
				{
					case EFormatTypes.NUM_FMT_General:
						NumFormat = NumberFormat.General();
							break;
					case EFormatTypes.NUM_FMT_Text:
						NumFormat = NumberFormat.Text();
							break;
					default: break;
				}
			}
			else
			{
				NumFormat = new NumberFormat { Type = EFormatTypes.NUM_FMT_Custom, Pattern = obj as string };
			}
			// Name is a plain auto-property and the Is* flags are computed, so all of their
			// notifications are raised here by hand.
			UpdateName();
			RaisePropertyChanged("Name");
			RaisePropertyChanged("IsGeneral");
			RaisePropertyChanged("IsText");
            RaisePropertyChanged("IsDMY");
            RaisePropertyChanged("IsMDY");
            RaisePropertyChanged("IsYMD");
        }

		private int end_pos;
		private int num_chars;

		#region INotifyPropertyChanged Members
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string property_name)
		{
			if (null != this.PropertyChanged)
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property_name));
		}
		#endregion

	}


	/// <summary>
	/// Built with the General format, so Name starts as "General".
	/// </summary>
	public class PosArrows : Column
	{
		public PosArrows() : base(NumberFormat.General())
		{

		}
	}


}
