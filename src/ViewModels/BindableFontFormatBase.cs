/*
 * Wraps a Font record as a bindable view model. Each property setter writes the matching nullable
 * field of the protected record, then calls the OnInternalDataChanged hook, then raises
 * PropertyChanged for that property and for any other property derived from the same field (Bold
 * also raises CurrentFontStyleIndex). Getters give a fallback for unset fields, such as size 11,
 * false, or black and Calibri in the OrDefault variants. Index properties map a list position onto
 * the record through the cached FontNames and FontSizes lists. Replacing the whole record through
 * Data or Set compares old and new field by field, resyncs the two cached indexes and raises only
 * the names whose values differ.
 */
using ExcelLibInterop;
using Spreadsheet.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace Spreadsheet.ViewModels
{
    public class BindableFontFormatBase : IFontFormat, INotifyPropertyChanged
    {
        #region Members and properties

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Stays null until the FontNames getter first runs, which builds and caches it.
        /// </summary>
        List<string> fontNames;
        /// <summary>
        /// Position of the font name in FontNames. The CurrentFontIndex setter and Set update it,
        /// but writing FontName directly leaves it as it was.
        /// </summary>
        int currentFontIndex;
        /// <summary>
        /// Position in fontSizes. The FontSizeIndex setter and Set update it, but writes through
        /// FontSize or FontSizeD leave it as it was.
        /// </summary>
        int fontSizeIndex;
        #region all fontsizes
        /// <summary>
        /// fontSizes and fontSizesf hold the same 16 values in the same order. FontSizeIndex
        /// indexes the string list, and Set looks up the size's ToString() in it, so a size of 11.5
        /// gives -1.
        /// </summary>
        List<string> fontSizes = new List<string>() { "8", "9", "10", "11", "12", "14", "16", "18", "20", "22", "24", "26", "28", "36", "48", "72" };
        List<float> fontSizesf = new List<float>() { 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72 };
        #endregion

        /// <summary>
        /// Every field is nullable, and an unset field reads back as the getter's fallback.
        /// Subclasses can read this field directly or replace the record through Set.
        /// </summary>
        protected Font data = new Font();

        #region IFontFormat Members

        public bool Bold
        {
            get { return data.Bold.GetValueOrDefault(false); }
            set
            {
                // The nullable is compared with a plain bool, so null != false is true. Writing
                // false to an unset Bold therefore still stores false and raises the
                // notifications.
                if (data.Bold != value)
                {
                    data.Bold = value;
                    OnInternalDataChanged();
                    OnPropertyChanged("Bold");
                    // CurrentFontStyleIndex is computed from Bold and Italic, so bindings to it
                    // must be told as well.
                    OnPropertyChanged("CurrentFontStyleIndex");
                }
            }
        }

        public byte CharSet
        {
            get { return data.Charset.GetValueOrDefault(); }
            set
            {
                if (data.Charset != value)
                {
                    data.Charset = value;
                    OnInternalDataChanged();
                    OnPropertyChanged("CharSet");
                }
            }
        }

        public Color Color
        {
            // An unset Color reads as default(Color), while ColorOrDefault reads it as black.
            get { return data.Color.GetValueOrDefault(); }
            set
            {
                if (data.Color != value)
                {
                    data.Color = value;
                    OnInternalDataChanged();
                    OnPropertyChanged("Color");
                    // ColorOrDefault reads the same field, so it is raised together with Color.
                    OnPropertyChanged("ColorOrDefault");
                }
            }
        }

        public Color ColorOrDefault { get { return data.Color.GetValueOrDefault(Colors.Black); } }

        public byte ColorIndex
        {
            get { return data.ColorIndex.GetValueOrDefault(); }
            set
            {
                if (data.ColorIndex != value)
                {
                    data.ColorIndex = value;
                    OnInternalDataChanged();
                    OnPropertyChanged("ColorIndex");
                }
            }
        }

        public EFontUnderline UnderlineKind
        {
            get { return data.UnderlineKind.GetValueOrDefault(); }
            set
            {
                if (data.UnderlineKind != value)
                {
                    data.UnderlineKind = value;
                    OnInternalDataChanged();
                    OnPropertyChanged("UnderlineKind");
                    OnPropertyChanged("UnderlineKindIndex");
                }
            }
        }

        public int UnderlineKindIndex
        {
            // Integer view of the same UnderlineKind field, obtained by casting the enum.
            get { return (int)data.UnderlineKind.GetValueOrDefault(); }
            set
            {
                // Both names are raised whichever view was written, because they share one field.
                if (data.UnderlineKind != (EFontUnderline)value)
                {
                    data.UnderlineKind = (EFontUnderline)value;
                    OnInternalDataChanged();
                    OnPropertyChanged("UnderlineKind");
                    OnPropertyChanged("UnderlineKindIndex");
                }
            }
        }

        public bool DoubleUnderline
        {
            get { return data.DoubleUnderline.GetValueOrDefault(); }
            set
            {
                if (data.DoubleUnderline != value)
                {
                    data.DoubleUnderline = value;
                    OnInternalDataChanged();
                    OnPropertyChanged("DoubleUnderline");
                }

            }
        }

        public string FontName
        {
            get
            {
                // Returns the raw name, which may be null or empty. FontNameOrDefault supplies a
                // fallback.
                var name = data.Name;
                return name;
            }
            set
            {
                if (data.Name != value)
                {
                    // A null value is ignored, so this setter cannot clear the name. Only Set can
                    // install a record whose Name is null.
                    if (value != null)
                    {
                        data.Name = value;
                        OnInternalDataChanged();
                        OnPropertyChanged("FontName");
                        OnPropertyChanged("FontNameOrDefault");
                    }
                }
            }
        }
        public string FontNameOrDefault
        {
            get
            {
                // Null and empty names both fall back to "Calibri".
                var isEmpty = String.IsNullOrEmpty(FontName);
                if (!isEmpty)
                {
                    return FontName;
                }

                return "Calibri";
            }
        }
        public List<string> FontNames
        {
            get
            {
                // The list is built once from Fonts.SystemFontFamilies, using each family's
                // Source, and is sorted with the default string comparer. It is then reused for
                // the object's lifetime, so fonts installed later do not appear.
                if (fontNames == null)
                {
                    fontNames = new List<string>();

                    foreach (FontFamily fixedFont in Fonts.SystemFontFamilies)
                        fontNames.Add(fixedFont.Source);

                    fontNames.Sort();
                }
                return fontNames;
            }
        }

        public int CurrentFontIndex
        {
            get { return currentFontIndex; }
            set
            {
                if (currentFontIndex != value)
                {
                    currentFontIndex = value;

                    // A negative index, such as -1 for no selection, is stored without touching
                    // FontName. An index at or above FontNames.Count throws
                    // ArgumentOutOfRangeException.
                    if (CurrentFontIndex >= 0)
                        FontName = FontNames[CurrentFontIndex];

                    OnPropertyChanged("CurrentFontIndex");
                }
            }
        }

        public int CurrentFontStyleIndex
        {
            get
            {
                // Italic is bit 0 and Bold is bit 1, so 0 is regular, 1 italic, 2 bold and 3 bold
                // italic.
                int Index = 0;

                if (Italic)
                    Index += 1;

                if (Bold)
                    Index += 2;

                return Index;
            }
            set
            {
                if (CurrentFontStyleIndex != value)
                {
                    // Decodes the two bits. For 3, 3/2 is 1 so Bold is set and 3%2 is 1 so Italic
                    // is set; for 2, Bold is set and Italic cleared. For 4 or more, value/2 is not
                    // 1, so Bold is cleared.
                    Bold = (value / 2 == 1);
                    Italic = (value % 2 == 1);
                    // The Bold and Italic setters have already called the hook and raised their
                    // own names when they changed. This makes one more call and raises the index
                    // name again.
                    OnInternalDataChanged();
                    OnPropertyChanged("CurrentFontStyleIndex");
                }
            }
        }

        /// <summary>
        /// Returns the live lists, so any change to their contents also changes what FontSizeIndex
        /// and Set map to.
        /// </summary>
        public List<string> FontSizes { get { return this.fontSizes; } }
        public List<float> FontSizesF { get { return this.fontSizesf; } }

        public double FontSizeD
        {
            // An unset size reads as 11.
            get { return data.Size.GetValueOrDefault(11); }
            set
            {
                // Only positive values within 10000 of the current size are stored. Notifications
                // are raised even when the value is rejected, so a bound control re-reads the
                // stored size.
                if (value > 0)
                    if (Math.Abs(data.Size.GetValueOrDefault(11) - value) < 10000)
                    {
                        // Math.Round uses midpoint-to-even, so 10.5 is stored as 10 and 11.5 as
                        // 12.
                        data.Size = Math.Round(value);
                        OnInternalDataChanged();
                    }

                OnPropertyChanged("FontSize");
                OnPropertyChanged("FontSizeD");
                OnPropertyChanged("FontSizeRibbon");
            }
        }

        public double FontSizeRibbon
        {
            // Another name for FontSizeD, backed by the same field.
            get { return FontSizeD; }
            set { FontSizeD = value; }
        }

        public string FontSize
        {
            get
            {
                double d = data.Size.GetValueOrDefault(11);
                // Formatted with the current culture, so an unset size shows as "11".
                return d.ToString();
            }
            set
            {
                var old = data.Size.GetValueOrDefault(11);
                // The string is parsed with the current culture, must exceed 1, and is stored
                // without rounding, so "10.5" stays 10.5 unlike through FontSizeD. When the size
                // is unset, writing "11" matches the old text and does nothing. "abc" fails to
                // parse, and "1" fails the > 1 test.
                if (old.ToString() != value && double.TryParse(value, out double number) && number > 1)
                {
                    data.Size = number;

                    OnInternalDataChanged();
                    OnPropertyChanged("FontSize");
                    OnPropertyChanged("FontSizeD");
                    OnPropertyChanged("FontSizeRibbon");
                }
            }
        }

        public int FontSizeIndex
        {
            get { return fontSizeIndex; }
            set
            {
                if (fontSizeIndex != value)
                {
                    fontSizeIndex = value;
                    // -1 leaves the size alone. Any other index goes through the FontSize setter,
                    // so index 3 gives "11"; an index outside 0..15 throws.
                    if (FontSizeIndex != -1)
                        FontSize = FontSizes[FontSizeIndex];
                    OnPropertyChanged("FontSizeIndex");
                }
            }
        }

        public bool Italic
        {
            // Unset reads as false, as with the other flag properties below.
            get { return data.Italic.GetValueOrDefault(); }
            set
            {
                if (data.Italic != value)
                {
                    data.Italic = value;
                    OnInternalDataChanged();
                    OnPropertyChanged("Italic");
                    OnPropertyChanged("CurrentFontStyleIndex");
                }
            }
        }

        public bool Outline
        {
            get { return data.Outline.GetValueOrDefault(); }
            set
            {
                if (data.Outline != value)
                {
                    data.Outline = value;
                    OnInternalDataChanged();
                    OnPropertyChanged("Outline");
                }
            }
        }

        public int Scheme
        {
            get { return data.Scheme.GetValueOrDefault(); }
            set
            {
                if (data.Scheme != value)
                {
                    data.Scheme = value;
                    OnInternalDataChanged();
                    OnPropertyChanged("Scheme");
                }
            }
        }

        public bool Shadow
        {
            get { return data.Shadow.GetValueOrDefault(); }
            set
            {
                if (data.Shadow != value)
                {
                    data.Shadow = value;
                    OnInternalDataChanged();
                    OnPropertyChanged("Shadow");
                }
            }
        }

        public bool StrikeThrough
        {
            get { return data.Strikethrough.GetValueOrDefault(); }
            set
            {
                if (data.Strikethrough != value)
                {
                    data.Strikethrough = value;
                    OnInternalDataChanged();
                    OnPropertyChanged("StrikeThrough");
                }
            }
        }

        public bool Underline
        {
            get { return data.Underline.GetValueOrDefault(); }
            set
            {
                if (data.Underline != value)
                {
                    data.Underline = value;
                    OnInternalDataChanged();
                    OnPropertyChanged("Underline");
                }
            }
        }

        public EFontVertAlign VerticalAlign
        {
            get { return data.VerticalAlign.GetValueOrDefault(); }
            set
            {
                if (data.VerticalAlign != value)
                {
                    data.VerticalAlign = value;
                    OnInternalDataChanged();
                    OnPropertyChanged("VerticalAlign");
                }
            }
        }

        public int Weight
        {
            get { return data.Weight.GetValueOrDefault(); }
            set
            {
                if (data.Weight != value)
                {
                    data.Weight = value;
                    OnInternalDataChanged();
                    OnPropertyChanged("Weight");
                }
            }
        }

        #endregion

        public Font Data
        {
            // Returns the live record. Changing its fields directly raises no notifications and
            // leaves the cached indexes stale.
            get { return data; }
            set { Set(value); }
        }

        /// <summary>
        /// dataToSet is dereferenced, so it must not be null. All comparisons run against the old
        /// record before the swap at the end, and the two index fields are written directly. As a
        /// result, neither FontName nor FontSize setter runs, and OnInternalDataChanged is not
        /// called at all here.
        /// </summary>
        protected void Set(Font dataToSet)
        {
            var changeTracker = new PropertyChangeTracker();
            changeTracker.Track("FontName", this.data.Name != dataToSet.Name);
            changeTracker.Track("FontNameOrDefault", this.data.Name != dataToSet.Name);
            changeTracker.Track("FontSize", this.data.Size != dataToSet.Size);
            changeTracker.Track("FontSizeD", this.data.Size != dataToSet.Size);
            changeTracker.Track("Italic", this.data.Italic != dataToSet.Italic);
            changeTracker.Track("Bold", this.data.Bold != dataToSet.Bold);
            changeTracker.Track("Underline", this.data.Underline != dataToSet.Underline);
            changeTracker.Track("DoubleUnderline", this.data.DoubleUnderline != dataToSet.DoubleUnderline);
            changeTracker.Track("StrikeThrough", this.data.Strikethrough != dataToSet.Strikethrough);
            changeTracker.Track("Weight", this.data.Weight != dataToSet.Weight);
            changeTracker.Track("Color", this.data.Color != dataToSet.Color);
            changeTracker.Track("ColorIndex", this.data.ColorIndex != dataToSet.ColorIndex);
            changeTracker.Track("Scheme", this.data.Scheme != dataToSet.Scheme);
            changeTracker.Track("CharSet", this.data.Charset != dataToSet.Charset);
            changeTracker.Track("Outline", this.data.Outline != dataToSet.Outline);
            changeTracker.Track("Shadow", this.data.Shadow != dataToSet.Shadow);
            changeTracker.Track("VerticalAlign", this.data.VerticalAlign != dataToSet.VerticalAlign);
            changeTracker.Track("UnderlineKind", this.data.UnderlineKind != dataToSet.UnderlineKind);
            changeTracker.Track("UnderlineKindIndex", this.data.UnderlineKind != dataToSet.UnderlineKind);
            changeTracker.Track("CurrentFontStyleIndex", this.data.Bold != dataToSet.Bold || this.data.Italic != dataToSet.Italic);
            changeTracker.Track("FontSizeRibbon", this.data.Size != dataToSet.Size);
            // Reads the old index through the property before the field is overwritten on the next
            // line. IndexOf gives -1 for an unknown or null name.
            changeTracker.Track("CurrentFontIndex", (this.CurrentFontIndex != FontNames.IndexOf(dataToSet.Name)));
            currentFontIndex = FontNames.IndexOf(dataToSet.Name);
            // The size is matched as text, so 12 maps to index 4 and an unset size, whose
            // ToString() is empty, maps to -1.
            changeTracker.Track("FontSizeIndex", (this.fontSizeIndex != FontSizes.IndexOf(dataToSet.Size.ToString())));
            fontSizeIndex = FontSizes.IndexOf(dataToSet.Size.ToString());
            this.data = dataToSet;

            foreach (string name in changeTracker.updatedProperties)
                OnPropertyChanged(name);

            // Raised whether or not the color differed.
            OnPropertyChanged("ColorOrDefault");
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Called when the property change events should be raised.
        /// </summary>
        /// <param name="name">The name of the changed property.</param>
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local means a handler removed between the check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Called after each accepted property write and before its notifications. It is empty here
        /// and can be overridden to react to edits.
        /// </summary>
        protected virtual void OnInternalDataChanged()
        {
        }
        #endregion
    }
}
