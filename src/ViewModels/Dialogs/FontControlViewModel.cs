/*
 * Backs a font-editing dialog with two Font objects: _original, which the getters and preview
 * values read, and _modified, which is returned as Result. Each font setter writes the same value
 * into both, sets IsModified and raises notifications for the properties derived from it. In
 * conditional-formatting mode the result starts as a clone of the incoming font and CanChangeFont
 * is false. Otherwise it starts as a new Font and carries only what setters assigned. FontSizeD,
 * ScriptMargin and TextDecoration are recomputed from _original on each read.
 */
using ExcelLibInterop;
using MSAppNS;
using Spreadsheet.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Spreadsheet.ViewModels.Dialogs;

internal class FontControlViewModel : INotifyPropertyChanged
{
	private ICommand _fontColorCommand;

	internal bool IsModified { get; set; }

	private Font _original = new Font();
	private Font _modified = new();
	/// <summary>
	/// Preset sizes in points for the size list; FontSize also accepts other typed values.
	/// </summary>
	private List<string> fontSizes = new()
		{
			"8",
			"9",
			"10",
			"11",
			"12",
			"14",
			"16",
			"18",
			"20",
			"22",
			"24",
			"26",
			"28",
			"36",
			"48",
			"72"
		};

	private bool _canChangeFont = true;

	internal FontControlViewModel(Format data, bool conditionalFormatting = false)
	{
		CanChangeFont = !conditionalFormatting;

		if (data != null && data.Font !=null)
			_original = data.Font;

		// Cloning after _original is chosen makes the result start with every incoming property,
		// not just the changed ones.
		if (conditionalFormatting)
			_modified = _original.Clone();
	}

	public string PreviewFontName
	{
		get
		{
			return _original.Name ?? "Calibri";
		}
	}

	public string FontName
	{
		get
		{
			return _original.Name;
		}
		set
		{
			if (_original.Name != value)
			{
				_original.Name = value;
				_modified.Name = value; 
				IsModified = true;
				RaisePropertyChanged("FontName");
				RaisePropertyChanged("PreviewFontName");
				RaisePropertyChanged("PreviewText");
			}
		}
	}

	public double FontSizeD
	{
		get
		{
			double sz = _original.Size ?? 11d;

			// An unset size counts as 11 pt. Script text is previewed at a third of the size but
			// never under 8 pt, then converted at 96/72 to device-independent pixels: 36 pt gives
			// 12 pt, which is 16 px, and 11 pt gives 8 pt, about 10.67 px.
			if (IsSubscrtipt || IsSuperscript)
			{
				sz /= 3;
				sz = Math.Max(8, sz);
			}

			return sz * 96 / 72;
		}
	}

	public string FontSize
	{
		get
		{
			return _original.Size?.ToString();
		}
		set
		{
			// Unparsable, zero or negative text stores nothing, but the notifications below still
			// fire so bound controls re-read the stored size.
			if (Double.TryParse(value, out double sz))
			{
				if (sz > 0)
				{
					// An unset size counts as 11, so typing 11 for a font with no size stores
					// nothing. Larger values are capped, so "500" stores 409.
					double old = _original.Size ?? 11d;
					sz = Math.Min(sz, 409);

					if (sz != old)
					{
						_original.Size = sz;
						_modified.Size = sz;

						IsModified = true;
					}
				}
			}

			RaisePropertyChanged("FontSize");
			RaisePropertyChanged("FontSizeD");
			RaisePropertyChanged("ScriptMargin");
		}
	}

	public List<string> FontSizes
	{
		get
		{
			return this.fontSizes;
		}
	}

	public static Color AutomaticTextColor => Colors.Black;

	public Color FontColor
	{
		get
		{
			return _original.Color ?? AutomaticTextColor;
		}
		set
		{
			if (_original.Color != value)
			{
				_original.Color = value;
				_modified.Color = value;
				IsModified = true;
				RaisePropertyChanged("FontColor");
			}
		}
	}

	public bool? IsBold
	{
		get
		{
			// Reads never return null, but a stored null differs from false, so setting false on
			// an unset Bold counts as a change.
			return (_original.Bold ?? false);
		}
		set
		{
			if (_original.Bold != value)
			{
				_original.Bold = value;
				_modified.Bold = value;
				IsModified = true;
				RaisePropertyChanged("IsBold");
			}
		}
	}

	public bool CanChangeFont
	{
		get
		{
			return _canChangeFont;
		}
		internal set
		{
			if (_canChangeFont != value)
			{
				_canChangeFont = value;
				RaisePropertyChanged("CanChangeFont");
			}
		}
	}

	public bool? IsItalic
	{
		get
		{
			return _original.Italic ?? false;
		}
		set
		{
			if (_original.Italic != value)
			{
				_original.Italic = value;
				_modified.Italic = value;
				IsModified = true;
				RaisePropertyChanged("IsItalic");
			}
		}
	}

	public bool? IsUnderline
	{
		get
		{
			return _original.Underline ?? false;
		}
		set
		{
			if (_original.Underline != value)
			{
				_original.Underline = value;
				_modified.Underline = value;

				// Single and double underline exclude each other: setting either one clears the
				// other in both fonts.
				_original.DoubleUnderline = null;
				_modified.DoubleUnderline = null;
				IsModified = true;

				RaisePropertyChanged("IsUnderline");
				RaisePropertyChanged("TextDecoration");
				RaisePropertyChanged("IsDoubleUnderline");
			}
		}
	}

	public bool IsSuperscript
	{
		get
		{
			return _original.VerticalAlign == EFontVertAlign.VertAlignSuperscript;
		}
		set
		{
			// Superscript and subscript share VerticalAlign, so setting one true replaces the
			// other. Setting it false returns to baseline only if it was on.
			if (IsSuperscript != value)
			{
				_original.VerticalAlign = value ? EFontVertAlign.VertAlignSuperscript : EFontVertAlign.VertAlignBaseline;
				_modified.VerticalAlign = _original.VerticalAlign;
				IsModified = true;
				RaisePropertyChanged("IsSuperscript");
				RaisePropertyChanged("IsSubscrtipt");
				RaisePropertyChanged("FontSizeD");
				RaisePropertyChanged("ScriptMargin");
			}
		}
	}

	public bool IsSubscrtipt
	{
		get
		{
			return _original.VerticalAlign == EFontVertAlign.VertAlignSubscript;
		}
		set
		{
			if (IsSubscrtipt != value)
			{
				_original.VerticalAlign = value ? EFontVertAlign.VertAlignSubscript : EFontVertAlign.VertAlignBaseline;
				_modified.VerticalAlign = _original.VerticalAlign;
				IsModified = true;
				RaisePropertyChanged("IsSuperscript");
				RaisePropertyChanged("IsSubscrtipt");
				RaisePropertyChanged("FontSizeD");
				RaisePropertyChanged("ScriptMargin");
			}
		}
	}

	/// <summary>
	/// Make sure the preview can place all pieces in
	/// </summary>
	public Thickness ScriptMargin
	{
		get
		{
			// The bottom margin is 24, shifted by FontSizeD for scripts: at 36 pt (FontSizeD 16) a
			// superscript gets 40 and a subscript gets 8.
			if (IsSubscrtipt)
				return new Thickness(0d, 0d, 0d, 24 - FontSizeD);
			if (IsSuperscript)
				return new Thickness(0d, 0d, 0d, 24 + FontSizeD);
			return new Thickness(0d, 0d, 0d, 24);
		}
	}

	public bool? IsDoubleUnderline
	{
		get
		{
			return _original.DoubleUnderline ?? false;
		}
		set
		{
			if (_original.DoubleUnderline != value)
			{
				_original.DoubleUnderline = value;
				_modified.DoubleUnderline = value;

				_original.Underline = null;
				_modified.Underline = null;
				IsModified = true;

				RaisePropertyChanged("IsUnderline");
				RaisePropertyChanged("IsDoubleUnderline");
				RaisePropertyChanged("TextDecoration");
			}
		}
	}

	/// <summary>
	/// Created on first read; the parameter must be a boxed Color or the cast throws.
	/// </summary>
	public ICommand SetFontColorCommand =>
		this._fontColorCommand ?? (this._fontColorCommand = new DelegateCommand(new Action<object>((p) => { FontColor = (Color)p; })));

	public string PreviewText
	{
		get
		{
			return PreviewFontName ?? "AaBbCcYyZz";
		}
	}

	public TextDecorationCollection TextDecoration
	{
		get
		{
			// Built fresh on each read from IsUnderline and IsStrikeOut; double underline adds no
			// decoration here.
			TextDecorationCollection textD = new TextDecorationCollection();

			if (IsUnderline ?? false)
				textD.Add(TextDecorations.Underline);

			if (IsStrikeOut ?? false)
				textD.Add(TextDecorations.Strikethrough);

			return textD;
		}
	}

	public bool? IsStrikeOut
	{
		get
		{
			return _original.Strikethrough ?? false;
		}
		set
		{
			if (_original.Strikethrough != value)
			{
				_original.Strikethrough = value;
				_modified.Strikethrough = value;
				IsModified = true;

				RaisePropertyChanged("IsStrikeOut");
				RaisePropertyChanged("TextDecoration");
			}
		}
	}

	public Font Result
	{
		get
		{
			return _modified;
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	private void RaisePropertyChanged(string propertyName)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
}
