/*
 * Backs a number-format dialog by holding one NumberFormat and exposing its parts (category,
 * decimals, thousands separator, negative style, currency, locale, variation) as bindable
 * properties. Changing most options calls GenerateFormat and assigns NumberFormat, which runs Set
 * and InternalSet. InternalSet swaps in the new format, resyncs the dependent fields and lists,
 * and returns the property names to raise. Initialize must run before any format is assigned,
 * because InternalSet searches the category list that InitResources builds. The locale dictionary,
 * the currency list and the last date locale are static, so every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Spreadsheet.Dialogs;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels.Interfaces;
using ExcelLibInterop;
using Spreadsheet;
using OfficeSuite.Localization;
using System.Windows;

namespace Spreadsheet.ViewModels.Bindables
{
    /// <summary>
    /// Each setter compares before acting, so assigning the current value raises nothing and leaves
    /// IsModified alone.
    /// </summary>
    public class BindableNumberFormatBase : INumberFormat
    {
        /// <summary>
        /// Maps every LCID reported by CultureInfo to a LocaleItem. updateLocaleInfos fills it once
        /// for all instances, and later lookups only read it.
        /// </summary>
        static Dictionary<int, LocaleItem> localeItems = new Dictionary<int, LocaleItem>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The format being edited. InternalSet replaces it as a whole instead of mutating it, and
        /// most getters read through it.
        /// </summary>
        NumberFormat data = new NumberFormat();

        /// <summary>
        /// LCID of the last chosen date locale, kept across instances; -1 means none.
        /// SetCurrentLocaleItem writes it, and ResetCachedLocales clears it for dates.
        /// </summary>
        static int _lastDtmLocale = -1;
        /// <summary>
        /// Built once by updateCurrencyList. Position 0 is the "none" entry and position 1 is the
        /// plain "$" entry, and UpdateActiveCurrencySymbolItem relies on both positions.
        /// </summary>
        static List<CurrencySymbolItem> currencySymbols = new List<CurrencySymbolItem>();
        List<LocaleItem> localesList = new List<LocaleItem>();

        /// <summary>
        /// Set by user-facing setters and by InternalSet. No code in this class clears it; only the
        /// public setter resets it.
        /// </summary>
        bool is_modified;

        public bool IsModified
        {
            get { return is_modified; }
            set
            {
                is_modified = value;
            }
        }

        /// <summary>
        /// Default precision, also used by InternalSet when the format carries no decimal count.
        /// </summary>
        int decimalPlaces = 2;

        bool useThousandsSeparator;

        /// <summary>
        /// The selection inside negativeVariants. Its index in that collection is the variant
        /// number GenerateFormat passes on.
        /// </summary>
        NegativeVariantListBoxItem negativeVariant;

        ObservableCollection<NegativeVariantListBoxItem> negativeVariants = new ObservableCollection<NegativeVariantListBoxItem>();

        List<NamedNumberFormat> variations = new List<NamedNumberFormat>();
        CurrencySymbolItem currentCurrency;

        FormatTypeTraits traits;

        /// <summary>
        /// Date locales are built once per instance and then reused. Other locale lists are rebuilt
        /// on every updateLocalesList call.
        /// </summary>
        List<LocaleItem> _dtmLocales;
        List<LocaleItem> _numLocales;
        List<NumberFormatData> numberFormatsData;

        /// <summary>
        /// The category chosen in the dialog. Time and Date share FMT_DATE and differ only by
        /// IsTime.
        /// </summary>
        NumberFormatData currentFormatData = null;
        NamedNumberFormat currentVariation;

        string sampleText;

        /// <summary>
        /// Date formats and all other formats keep separate locale selections. GetCurrentLocaleItem
        /// picks the slot by Type.
        /// </summary>
        LocaleItem _dtmLocaleItem = null;
        LocaleItem _numLocaleItem = null;

        public BindableNumberFormatBase()
        {
        }

        public string SampleText
        {
            get { return sampleText; }
            private set
            {
                if (sampleText != value)
                {
                    sampleText = value;
                    OnPropertyChanged("SampleText");
                }
            }
        }

		/// <summary>
		/// Assigning a pattern marks the object modified and raises DisplayPattern too. It does not
		/// regenerate the format or refresh the sample text.
		/// </summary>
		public string Pattern
		{
			get
			{
				return data.Pattern;
			}
			set
			{
				if ( data.Pattern != value )
				{
					IsModified = true;
					data.Pattern = value;
					OnPropertyChanged( "Pattern" );
                    OnPropertyChanged("DisplayPattern");
				}
			}
		}

        /// <summary>
        /// Shows the pattern with every backslash escape removed, so \$0.00 displays as $0.00. The
        /// setter stores the given text as the raw pattern and raises only Pattern.
        /// </summary>
        public string DisplayPattern
        {
            get
            {
                return data.Pattern?.Replace("\\", "");
            }
            set
            {
                if (DisplayPattern != value)
                {
                    IsModified = true;
                    data.Pattern = value;
                    OnPropertyChanged("Pattern");
                }
            }
        }

		public EFormatTypes Type
		{
			get
			{
				return data.Type;
			}
		}

		/// <summary>
		/// Assigning a different instance goes through Set, which rebuilds every derived field and
		/// raises the affected properties.
		/// </summary>
		public NumberFormat NumberFormat
		{
			get
			{
				return data;
			}
			set
			{
				if( value != data )
					Set(value);
			}
		}

		public ObservableCollection<NegativeVariantListBoxItem> NegativeVariants
		{
			get
			{
				return negativeVariants;
			}
			private set
			{
				if( negativeVariants != value )
				{
					IsModified = true;
					negativeVariants = value;
					OnPropertyChanged( "NegativeVariants" );
				}
			}
		}

		public List<NumberFormatData> NumberFormatNames
		{
			get
			{
				return numberFormatsData;
			}
		}

		/// <summary>
		/// Rebuilds the variation list for the type and picks its first entry. It writes the field
		/// directly, so Pattern is not touched here. Callers regenerate NumberFormat afterwards,
		/// and for date, fraction and special formats GenerateFormat reads this variation.
		/// </summary>
		void refillVariation( EFormatTypes type )
		{
			if ( HasVariations )
			{
				updateVariations( type );
				OnPropertyChanged( "Variations" );
				currentVariation = Variations[ 0 ];
				OnPropertyChanged( "CurrentVariation" );
			}
		}

		/// <summary>
		/// The order is required. currentFormatData and traits come first because refillVariation
		/// reads HasVariations and CurrentFormatData.IsTime. The variation must also be chosen
		/// before GenerateFormat, which reads CurrentVariation for date, fraction and special
		/// formats.
		/// </summary>
		public NumberFormatData CurrentFormatData
		{
			get
			{
				return currentFormatData;
			}
			set
			{
				if( value != currentFormatData )
				{
                    currentFormatData = value;
                    traits = NumberFormat.TypeTraits(currentFormatData.FormatType);

                    updateLocalesList();
                    refillVariation(currentFormatData.FormatType);
                    NumberFormat = GenerateFormat(currentFormatData.FormatType);
                    OnPropertiesChanged(new string[] { "HasSymbol", "HasDecimalPlaces", "Has1000", "HasNegatives", "HasVariations", "HasLocation", "HasTypeEditor" });
                    OnPropertyChanged( "SelectedNumberFormatName" );
                }
			}
		}

		/// <summary>
		/// Rebuilds the format for the current Type, so the new precision reaches the pattern and
		/// the sample at once.
		/// </summary>
		public int DecimalPlaces
		{
			get
			{
				return decimalPlaces;
			}
			set
			{
				if ( decimalPlaces != value )
				{
					IsModified = true;
					decimalPlaces = value;
					NumberFormat = GenerateFormat( Type );
					OnPropertyChanged( "DecimalPlaces" );
				}
			}
		}

		public bool UseThousandsSeparator
		{
			get
			{
				return useThousandsSeparator;
			}
			set
			{
				if ( useThousandsSeparator != value )
				{
					IsModified = true;
					useThousandsSeparator = value;
					NumberFormat = GenerateFormat( Type );
					OnPropertyChanged( "UseThousandsSeparator" );
				}
			}
		}

        /// <summary>
        /// Read from the current format rather than the editable field. A null flag counts as
        /// false.
        /// </summary>
        public bool ThousandsSeparateror
        {
            get { return NumberFormat.UIData.HasThousandsSeparator == true; }
        }

        public string CurrencySymbol
        {
            get
            {
                return NumberFormat.UIData.CurrencyString;
            }
        }

		/// <summary>
		/// Clearing the selection only raises the change and keeps the current format. A non-null
		/// choice regenerates it using the item's index.
		/// </summary>
		public NegativeVariantListBoxItem NegativeVariant
		{
			get
			{
				return negativeVariant;
			}
			set
			{
				if( negativeVariant != value )
				{
					IsModified = true;
					negativeVariant = value;
					if( value != null )
						NumberFormat = GenerateFormat(Type);
					OnPropertyChanged( "NegativeVariant" );
				}
			}
		}

		/// <summary>
		/// This and the following Has* flags read the traits cached for the current type.
		/// InternalSet and CurrentFormatData refresh those traits when the type changes.
		/// </summary>
		public bool HasSymbol
		{
			get
			{
				return traits.supportsCurrencySymbol;
			}
		}

		public bool HasDecimalPlaces
		{
			get
			{
				return traits.supportsPrecision;
			}
		}

		public bool Has1000
		{
			get
			{
				return traits.supports1000;
			}
		}

		public bool HasNegatives
		{
			get
			{
				return traits.supportsNegativeVariants;
			}
		}

		public bool HasVariations
		{
			get
			{
				return traits.supportsVariations;
			}
		}

		/// <summary>
		/// Unlike the other flags, this one is decided from Type directly, not from traits.
		/// </summary>
		public bool HasTypeEditor
		{
			get
			{
				return Type == EFormatTypes.FMT_CUSTOM;
			}
		}

		public bool HasLocation
		{
			get
			{
				return traits.supportsLocales;
			}
		}

		/// <summary>
		/// Replacing the list also raises CurrentVariation, because the old selection may not
		/// belong to the new list.
		/// </summary>
		public List<NamedNumberFormat> Variations
		{
			get
			{
				return variations;
			}
			set
			{
				variations = value;
				OnPropertiesChanged(new string[] { "Variations", "CurrentVariation" } );
			}
		}

		public NamedNumberFormat CurrentVariation
		{
			get
			{
				return currentVariation;
			}
			// Pattern is assigned before GenerateFormat because the custom branch copies Pattern.
			// Date, fraction and special branches read CurrentVariation, which is already updated.
			// A null variation only raises the change.
			set
			{
				if( value != currentVariation )
				{
					currentVariation = value;
					if( currentVariation != null )
					{
						Pattern = currentVariation.Pattern;
						NumberFormat = GenerateFormat(value.FormatType);
					}
					OnPropertyChanged( "CurrentVariation" );
				}
			}
		}

		/// <summary>
		/// A null currency clears the selection without regenerating the format. A non-null one
		/// rebuilds the format with that symbol or locale.
		/// </summary>
		public CurrencySymbolItem CurrentCurrency
		{
			get
			{
				return currentCurrency;
			}
			set
			{
				if( currentCurrency != value )
				{
					currentCurrency = value;
					if ( value != null )
					{
						IsModified = true;
						NumberFormat = GenerateFormat(Type);
					}
					OnPropertyChanged ("CurrentCurrency");
				}
			}
		}

		/// <summary>
		/// Returns the shared static list, so every instance shows the same entries.
		/// </summary>
		public List<CurrencySymbolItem> SupportedCurrencySymbols
		{
			get
			{
				return currencySymbols;
			}
			private set
			{
				if( value != currencySymbols )
				{
					currencySymbols = value;
					OnPropertyChanged( "SupportedCurrencySymbols" );
				}
			}
		}

		public List<LocaleItem> LocalesList
		{
			get
			{
				return localesList;
			}
			private set
			{
				if( value != localesList )
				{
					localesList = value;
					OnPropertyChanged( "LocalesList" );
				}
			}
		}

		/// <summary>
		/// FMT_DATE reads the date slot. Every other type, including currency and accounting, reads
		/// the numeric slot.
		/// </summary>
		LocaleItem GetCurrentLocaleItem()
        {
			if (Type == EFormatTypes.FMT_DATE)
				return _dtmLocaleItem;
			else
				return _numLocaleItem;
        }

		/// <summary>
		/// For dates the LCID is also stored in the static _lastDtmLocale, so a later date list can
		/// restore it. Null stores -1.
		/// </summary>
		void SetCurrentLocaleItem(LocaleItem item)
		{
			if (Type == EFormatTypes.FMT_DATE)
			{
				_dtmLocaleItem = item;
				_lastDtmLocale = item?.Lcid ?? -1;
			}
			else
				_numLocaleItem = item;
		}

		public LocaleItem CurrentLocaleItem
		{
			get
			{
				return GetCurrentLocaleItem();
			}
			// Variations are refilled before GenerateFormat because date and special variations
			// depend on the current locale's LCID, and GenerateFormat reads the variation chosen
			// there.
			set
			{
				if (GetCurrentLocaleItem() != value)
				{
					SetCurrentLocaleItem(value);

					if (value != null)
					{
						IsModified = true;
						refillVariation(Type);
						NumberFormat = GenerateFormat(Type);
					}

					OnPropertyChanged("CurrentLocaleItem");
				}
			}
		}

		/// <summary>
		/// Refreshes the currency list, the variations and the negative samples, each only when the
		/// current type's traits support it.
		/// </summary>
		protected virtual void OnInternalDataChanged()
        {
            if (HasSymbol)
                updateCurrencyList();

            if (HasVariations)
                updateVariations(Type);

            if (HasNegatives)
                updateNegativeList();
        }

        /// <summary>
        /// Builds the category list and the locale dictionary.
        /// </summary>
        public void Initialize(ExcelViewModel parent)
        {
            InitResources();
        }

        public void Shutdown(ExcelViewModel parent)
        {
        }

        /// <summary>
        /// A fresh collection sized for the current type replaces the old one and is announced
        /// before its texts are filled. updateNegativeList then picks the selection, which is
        /// raised last. The field is written directly, so IsModified is not set.
        /// </summary>
        protected void RecreateNegativeList()
        {
            if (HasNegatives)
            {
                CreateNegativeList();
                OnPropertyChanged("NegativeVariants");
                updateNegativeList();
                OnPropertyChanged("NegativeVariant");
            }
        }

        /// <summary>
        /// Keeps the existing selection when the format has no locale (0). Otherwise it tries the
        /// format's own LCID, then the current culture's LCID, then the fixed 1033. A null locale
        /// counts as 0, so the lookup uses key 0.
        /// </summary>
        void SafeUpdateLocaleItem()
        {
            updateLocalesList();

            if (data.UIData.Locale == 0 && GetCurrentLocaleItem() != null)
                return;

            if (localeItems.ContainsKey(data.UIData.Locale ?? 0))
                SetCurrentLocaleItem(localeItems[data.UIData.Locale ?? 0]);
            else if (localeItems.ContainsKey(CultureInfo.CurrentCulture.LCID))
                SetCurrentLocaleItem(localeItems[CultureInfo.CurrentCulture.LCID]);
            else
                SetCurrentLocaleItem(localeItems[1033]);
        }

        /// <summary>
        /// Installs a format and returns the names whose values may have changed. Set raises them,
        /// so the backing fields below are written directly and no setter regenerates the format in
        /// a loop. A null argument becomes an empty NumberFormat.
        /// </summary>
        protected SortedSet<string> InternalSet(NumberFormat data)
		{
			EFormatTypes oldType = Type;

            if (data == null)
                data = new NumberFormat();

			IsModified = true;

			PropertyChangeTracker pct = new PropertyChangeTracker();

			// Both comparisons run against the old data, so they must come before the swap.
			pct.Track("Pattern", this.data.Pattern != data.Pattern);
			pct.Track("Type", this.data.Type != data.Type);

			this.data = data;

			// Traits are refreshed before the Has* checks below, because those flags read traits.
			if (Type != oldType)
			{
				traits = NumberFormat.TypeTraits(Type);
				pct.updatedProperties.Add("SelectedNumberFormatName");

				if (HasLocation)
				{
					SafeUpdateLocaleItem();
					pct.updatedProperties.Add("CurrentLocaleItem");
				}
			}

			// Currency and accounting formats resync the locale on every call, even when the type
			// is unchanged.
			if (HasSymbol)
            {
                SafeUpdateLocaleItem();
                pct.updatedProperties.Add("CurrentLocaleItem");
            }

			if (HasDecimalPlaces)
			{
				// A format without a decimal count falls back to 2.
				decimalPlaces = this.data.UIData.DecimalPlaces ?? 2;
				pct.updatedProperties.Add("DecimalPlaces");
			}

			if (Has1000)
			{
				useThousandsSeparator = this.data.UIData.HasThousandsSeparator == true;
				pct.updatedProperties.Add("UseThousandsSeparator");
			}

			// The category is looked up again only after a type change or when none is set. Find
			// returns null when no entry matches. For example, FMT_DATE with UIData.IsTime true
			// matches the Time entry, and FMT_DATE with IsTime false matches the Date entry.
			if ( (Type != oldType) || ( currentFormatData == null ) )
			{
                bool isTime = Type == EFormatTypes.FMT_DATE && this.data.UIData.IsTime == true;
				currentFormatData = numberFormatsData.Find(arg => arg.FormatType == Type && isTime == arg.IsTime);

				if (HasSymbol)
				{
					updateCurrencyList();
					pct.updatedProperties.Add("SelectedLocale");
				}

				if (HasVariations)
				{
					updateVariations(Type);
					pct.updatedProperties.Add("Variations");
					// Matching ignores case and also accepts a variation that adds ";@". A pattern
					// m/d/yyyy therefore matches the variation m/d/yyyy;@. With no match the
					// selection becomes null.
					currentVariation = Variations.Find(v => string.Compare( v.Pattern, Pattern, true ) == 0
						|| string.Compare( v.Pattern, Pattern + ";@", true ) == 0);
					pct.updatedProperties.Add("CurrentVariation");
				}

				// A type change needs a collection sized for the new type. An unchanged type keeps
				// the collection and only refreshes its texts and selection.
				RecreateNegativeList();
			}
			else
			{
				updateNegativeList();
			}

            pct.updatedProperties.Add("CurrentFormatData");
            foreach (string i in new string[] { "HasSymbol", "HasDecimalPlaces", "Has1000", "HasNegatives", "HasVariations", "HasLocation", "HasTypeEditor" })
				pct.updatedProperties.Add(i);

			// The preview comes from the active cell. When that gives nothing, the sample is
			// -1234.5 formatted with the new format.
			sampleText = ExcelLib.GetPreviewForNumberFormatAndActiveCell(this.data);

			if (string.IsNullOrEmpty(sampleText))
				sampleText = NumberFormat.FormatNumber( -1234.5, this.data );

			pct.updatedProperties.Add("SampleText");

			return pct.updatedProperties;
		}

		/// <summary>
		/// Raises each name from InternalSet once it has finished, so listeners see fully
		/// consistent state.
		/// </summary>
		protected void Set(NumberFormat data)
		{
			foreach (string i in InternalSet(data))
				OnPropertyChanged(i);
		}

		/// <summary>
		/// Only currency and accounting formats change the selection. A positive locale matches by
		/// LCID. Otherwise "$" maps to the fixed entry at index 1, and any other symbol takes the
		/// first entry with that symbol. No symbol selects "none" at index 0. A failed Find leaves
		/// null, and the event is raised for every type.
		/// </summary>
		void UpdateActiveCurrencySymbolItem()
		{
			if (data.Type == EFormatTypes.FMT_CURRENCY || data.Type == EFormatTypes.FMT_ACCOUNTING)
			{
				if (data.UIData.Locale > 0)
				{
					currentCurrency = currencySymbols.Find( arg => arg.Locale != null && arg.Locale.Lcid == data.UIData.Locale );
				}
				else if (!string.IsNullOrEmpty(data.UIData.CurrencyString))
				{
					if (data.UIData.CurrencyString == "$")
						currentCurrency = currencySymbols[1];
					else
						currentCurrency = currencySymbols.Find( arg => arg.Symbol == data.UIData.CurrencyString );
				}
				else
					currentCurrency = currencySymbols[0];
			}

			OnPropertyChanged("CurrentCurrency");
		}

		/// <summary>
		/// Supported LCIDs missing from the dictionary are skipped. The rest are sorted by display
		/// name, ignoring case.
		/// </summary>
		List<LocaleItem> GetLocalesList()
		{
			List<LocaleItem> localeNames = new List<LocaleItem>();

			foreach (int i in data.SupportedLocales())
				if (localeItems.ContainsKey(i))
					localeNames.Add(localeItems[i]);
			localeNames.Sort(( arg1, arg2 ) => string.Compare( arg1.DisplayName, arg2.DisplayName, true ));

			return localeNames;
		}

		/// <summary>
		/// Branches on data.Type, the format currently installed. The first date build also
		/// restores the date selection from _lastDtmLocale, which stays null when that value is -1
		/// or not in the list.
		/// </summary>
		void updateLocalesList()
		{
			if (data.Type == EFormatTypes.FMT_DATE)
			{
				if (_dtmLocales == null)
				{
					_dtmLocales = GetLocalesList();
					_dtmLocaleItem = _dtmLocales.Find(arg => arg.Lcid == _lastDtmLocale);
				}

				LocalesList = _dtmLocales;
			}
			else
			{
				_numLocales = GetLocalesList();

				LocalesList = _numLocales;
			}
		}

        /// <summary>
        /// Runs only while the dictionary is empty. A culture that throws is skipped, and when
        /// several cultures share an LCID the first one is kept.
        /// </summary>
        void updateLocaleInfos()
        {
            if (localeItems.Count == 0)
            {
                foreach (CultureInfo i in CultureInfo.GetCultures(CultureTypes.AllCultures))
                {
                    try
                    {
                        LocaleItem item = new LocaleItem();
                        item.DisplayName = i.DisplayName;
                        item.Lcid = i.LCID;

                        if (!localeItems.ContainsKey(item.Lcid))
                            localeItems.Add(item.Lcid, item);
                    }
                    catch {}
                }
            }
        }

        /// <summary>
        /// Built once for all instances. It starts from localesList, so updateLocalesList runs
        /// first, and skips LCIDs of 100 or less. Sorting comes before inserting "none" and "$" at
        /// the front. Deduplicated ISO codes are then appended unsorted, so a code such as EUR used
        /// by many regions appears once. Every call still raises the list and resyncs the
        /// selection.
        /// </summary>
        void updateCurrencyList()
        {
            if (currencySymbols.Count == 0)
            {
                updateLocalesList();
                currencySymbols = new List<CurrencySymbolItem>();

                foreach (LocaleItem item in localesList)
                {
                    if( item.Lcid > 100 )
                    {
                        CurrencySymbolItem cItem = new CurrencySymbolItem();
                        CultureInfo ci = CultureInfo.GetCultureInfo(item.Lcid);
                        cItem.Symbol = ci.NumberFormat.CurrencySymbol;
                        cItem.DisplayName = ci.NumberFormat.CurrencySymbol + " " + ci.DisplayName;
                        cItem.Locale = item;
                        currencySymbols.Add(cItem);
                    }
                }

                currencySymbols.Sort(( arg1, arg2 ) => string.Compare( arg1.DisplayName, arg2.DisplayName, StringComparison.CurrentCultureIgnoreCase ));

                CurrencySymbolItem none = new CurrencySymbolItem();
                none.Symbol = "";
                none.DisplayName = LocalizersRegistry.Localize("NoneCurrencyFormatName");
                currencySymbols.Insert(0, none);

                CurrencySymbolItem dollarSign = new CurrencySymbolItem();
                dollarSign.Symbol = "$";
                dollarSign.DisplayName = "$";
                currencySymbols.Insert(1, dollarSign);

                HashSet<string> set = new HashSet<string>();
                foreach (CultureInfo i in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
                {
                    try
                    {
                        CurrencySymbolItem item = new CurrencySymbolItem();
                        RegionInfo ri = new RegionInfo(i.Name);
                        if (!set.Contains(ri.ISOCurrencySymbol))
                        {
                            set.Add(ri.ISOCurrencySymbol);
                            item.Symbol = ri.ISOCurrencySymbol;
                            item.DisplayName = item.Symbol;
                            currencySymbols.Add(item);
                        }
                    }
                    catch {}
                }
                
            }

            OnPropertyChanged("SupportedCurrencySymbols");
			UpdateActiveCurrencySymbolItem();
		}

		/// <summary>
		/// Five samples for numbers and eight for currency. Any other type gets an empty
		/// collection, which updateNegativeList leaves empty.
		/// </summary>
		private void CreateNegativeList()
		{
			ObservableCollection<NegativeVariantListBoxItem> items = new ObservableCollection<NegativeVariantListBoxItem>();
			switch( Type )
			{
				case EFormatTypes.FMT_NUMBER:
					for( int i = 0; i < 5; i++ )
					{
						NegativeVariantListBoxItem item = new NegativeVariantListBoxItem();
						item.AutomationId = "NeagitveVariant" + i.ToString();
						items.Add( item );
					}
					break;
				case EFormatTypes.FMT_CURRENCY:
					for( int i = 0; i < 8; i++ )
					{
						NegativeVariantListBoxItem item = new NegativeVariantListBoxItem();
						item.AutomationId = "NeagitveVariant" + i.ToString();
						items.Add( item );
					}
					break;
			}
			negativeVariants = items;
		}

		/// <summary>
		/// Expects a collection already sized by CreateNegativeList for the current type. Each item
		/// shows -1234.5 in variant i and is drawn in red when that variant marks negatives red.
		/// Number samples use the thousands setting; currency samples use the selected currency.
		/// </summary>
		void updateNegativeList()
		{
			switch (Type)
			{
				case EFormatTypes.FMT_NUMBER:
					for (int i = 0; i < 5; i++)
					{
						NumberFormat format = NumberFormat.Number(DecimalPlaces, UseThousandsSeparator, i);
                        negativeVariants[i].Text = NumberFormat.FormatNumber(-1234.5, format);
                        negativeVariants[i].Pattern = format.Pattern; 
                        negativeVariants[i].Color = new SolidColorBrush(format.UIData.IsNegativeInRed == true ? Colors.Red : Colors.Black);
					}
					break;
				case EFormatTypes.FMT_CURRENCY:

					for (int i = 0; i < 8; i++)
					{
						NumberFormat format = GenerateCurrencyFormat(currentCurrency, DecimalPlaces, i);
                        negativeVariants[i].Text = NumberFormat.FormatNumber(-1234.5, format);
                        negativeVariants[i].Pattern = format.Pattern; 
                        negativeVariants[i].Color = new SolidColorBrush(format.UIData.IsNegativeInRed == true ? Colors.Red : Colors.Black);
						}
					break;
			}

			// Starts with the first item, or null when empty. The last item whose pattern equals
			// Pattern then wins. The field is written without raising a change.
			negativeVariant = NegativeVariants != null && NegativeVariants.Count > 0 ? NegativeVariants[0] : null;
            foreach (NegativeVariantListBoxItem item in negativeVariants)
                if (item.Pattern == Pattern)
                    negativeVariant = item;
        }

		/// <summary>
		/// The variation kinds, mapped from format types in updateVariations. Date and Time both
		/// come from FMT_DATE.
		/// </summary>
		enum TypesWithVariations { Date = 0, Time, Fraction, Special, Custom };

		/// <summary>
		/// Date and time prefer the selected locale, then the last remembered date locale, then the
		/// current culture. Other kinds skip the remembered date locale.
		/// </summary>
		int GetVariationsLCID(TypesWithVariations varType)
        {
			switch (varType)
			{
				case TypesWithVariations.Date:
				case TypesWithVariations.Time:
					return GetCurrentLocaleItem() != null ? GetCurrentLocaleItem().Lcid : (_lastDtmLocale == -1 ? CultureInfo.CurrentCulture.LCID : _lastDtmLocale);
				case TypesWithVariations.Custom:
				case TypesWithVariations.Fraction:
				case TypesWithVariations.Special:
				default:
					return GetCurrentLocaleItem() != null ? GetCurrentLocaleItem().Lcid : CultureInfo.CurrentCulture.LCID;
			}
        }

        /// <summary>
        /// Builds the variation entries for one kind, numbered in AutomationId by position. Date
        /// and special entries show a fixed sample value. Time patterns containing [h] or elapsed
        /// minutes use their own sample values. Fraction names come from localized
        /// FractionFormatName0, FractionFormatName1 and so on. Custom entries show the pattern
        /// itself.
        /// </summary>
        List<NamedNumberFormat> VariationsForType( TypesWithVariations varType )
        {
			List<NamedNumberFormat> arg = new List<NamedNumberFormat>();

			switch (varType)
			{
				case TypesWithVariations.Custom:
					{
                        int i = 0;
						NumberFormat n = new NumberFormat();
						string[] variations = NumberFormat.CustomFormats();
						int dtmLCID = GetVariationsLCID(varType);

						foreach (string s in variations)
						{
							NamedNumberFormat item = new NamedNumberFormat();
							item.AutomationId = "Variaton" + i.ToString();
							item.DisplayText = s;
							item.Pattern = s;
							item.FormatType = EFormatTypes.FMT_CUSTOM;
							item.IsTime = false;
							arg.Add(item);
							i++;
						}
					}
					break;

				case TypesWithVariations.Special:
					{
						int i = 0;
						NumberFormat n = new NumberFormat();
						string[] variations = NumberFormat.PredefinedSpecialFormats(GetVariationsLCID(varType));

						foreach (string s in variations)
						{
							NamedNumberFormat item = new NamedNumberFormat();
							item.AutomationId = "Variaton" + i.ToString();
							n.Pattern = s;
							item.DisplayText = NumberFormat.FormatNumber(42177.5625, n);
							item.Pattern = s;
							item.FormatType = EFormatTypes.FMT_SPECIAL;
							item.IsTime = false;
							arg.Add(item);
							i++;
						}
					}
					break;
				case TypesWithVariations.Fraction:
					{
						int i = 0;
						string[] variations = NumberFormat.PredefinedFractionFormats();

						foreach (string s in variations)
						{
							NamedNumberFormat item = new NamedNumberFormat();
							item.AutomationId = "Variaton" + i.ToString();
							item.DisplayText = LocalizersRegistry.Localize(string.Format("FractionFormatName{0}", i));
							item.Pattern = s;
							item.FormatType = EFormatTypes.FMT_FRACTION;
							item.IsTime = false;
							arg.Add(item);
							i++;
						}
					}
					break;
				case TypesWithVariations.Date:
					{
						int i = 0;
						NumberFormat n = new NumberFormat();
						string[] variations = NumberFormat.PredefinedDateFormats(GetVariationsLCID(varType));

						foreach (string s in variations)
						{
							NamedNumberFormat item = new NamedNumberFormat();
							item.AutomationId = "Variaton" + i.ToString();
							n.Pattern = s;
							item.DisplayText = NumberFormat.FormatNumber(42177.5625, n);
							item.Pattern = s;
							item.FormatType = EFormatTypes.FMT_DATE;
							item.IsTime = false;
							arg.Add(item);
							i++;
						}
					}
					break;
				case TypesWithVariations.Time:
					{
						int i = 0;
						NumberFormat n = new NumberFormat();
						string[] variations = NumberFormat.PredefinedTimeFormats(GetVariationsLCID(varType));

						foreach (string s in variations)
						{
							n.Pattern = s;
							double val = 42177.5625;

							NamedNumberFormat item = new NamedNumberFormat();
							item.AutomationId = "Variaton" + i.ToString();

							if (s.Contains("[h]"))
								val = 1.56313888888889;
							else if (s.Contains("[mm]") || s.Contains("[m]"))
								val = 0.0214722222222222;
							
							item.DisplayText = NumberFormat.FormatNumber(val, n);
							item.Pattern = s;
							item.FormatType = EFormatTypes.FMT_DATE;
							item.IsTime = true;
							arg.Add(item);
							i++;
						}
					}
					break;
			}
            return arg;
        }

        /// <summary>
        /// Types with no variations get an empty list. For FMT_DATE, CurrentFormatData.IsTime picks
        /// time or date patterns, so the category must be set first. The field is written without
        /// notification, and callers raise Variations.
        /// </summary>
        void updateVariations( EFormatTypes type )
        {
            List<NamedNumberFormat> list = new List<NamedNumberFormat>();

            switch (type)
            {
				case EFormatTypes.FMT_SPECIAL:
					list.AddRange( VariationsForType( TypesWithVariations.Special ) );
					break;
                case EFormatTypes.FMT_FRACTION:
					list.AddRange(VariationsForType(TypesWithVariations.Fraction));
					break;
				case EFormatTypes.FMT_DATE:
					list.AddRange(VariationsForType(CurrentFormatData.IsTime ? TypesWithVariations.Time : TypesWithVariations.Date));
					break;
                case EFormatTypes.FMT_CUSTOM:
                    list.AddRange(VariationsForType(TypesWithVariations.Custom));
                    break;
            }

            variations = list;
        }

		protected void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// Fills the categories in dialog order. Time reuses FMT_DATE with IsTime true, which is
		/// how InternalSet tells it apart. It then fills the shared locale dictionary.
		/// </summary>
		void InitResources()
		{
			numberFormatsData = new List<NumberFormatData>();
            numberFormatsData.Add(new NumberFormatData { DisplayName = LocalizersRegistry.Localize("Label_NumGeneral"), FormatType = EFormatTypes.FMT_GENERAL, IsTime = false });
            numberFormatsData.Add(new NumberFormatData { DisplayName = LocalizersRegistry.Localize("Label_NumNumber"), FormatType = EFormatTypes.FMT_NUMBER, IsTime = false });
            numberFormatsData.Add(new NumberFormatData { DisplayName = LocalizersRegistry.Localize("Label_NumCurrency"), FormatType = EFormatTypes.FMT_CURRENCY, IsTime = false });
            numberFormatsData.Add(new NumberFormatData { DisplayName = LocalizersRegistry.Localize("Label_NumAccounting"), FormatType = EFormatTypes.FMT_ACCOUNTING, IsTime = false });
            numberFormatsData.Add(new NumberFormatData { DisplayName = LocalizersRegistry.Localize("Label_NumDate"), FormatType = EFormatTypes.FMT_DATE, IsTime = false });
            numberFormatsData.Add(new NumberFormatData { DisplayName = LocalizersRegistry.Localize("Label_NumTime"), FormatType = EFormatTypes.FMT_DATE, IsTime = true });
            numberFormatsData.Add(new NumberFormatData { DisplayName = LocalizersRegistry.Localize("Label_NumPercentage"), FormatType = EFormatTypes.FMT_PERCENTAGE, IsTime = false });
            numberFormatsData.Add(new NumberFormatData { DisplayName = LocalizersRegistry.Localize("Label_FractionNumberFormat"), FormatType = EFormatTypes.FMT_FRACTION, IsTime = false });
            numberFormatsData.Add(new NumberFormatData { DisplayName = LocalizersRegistry.Localize("Label_NumScientific"), FormatType = EFormatTypes.FMT_SCIENTIFIC, IsTime = false });
            numberFormatsData.Add(new NumberFormatData { DisplayName = LocalizersRegistry.Localize("Label_NumText"), FormatType = EFormatTypes.FMT_TEXT, IsTime = false });
            numberFormatsData.Add(new NumberFormatData { DisplayName = LocalizersRegistry.Localize("Label_SpecialNumberFormat"), FormatType = EFormatTypes.FMT_SPECIAL, IsTime = false });
            numberFormatsData.Add(new NumberFormatData { DisplayName = LocalizersRegistry.Localize("Label_CustomNumberFormat"), FormatType = EFormatTypes.FMT_CUSTOM, IsTime = false });

			updateLocaleInfos();
        }

        /// <summary>
        /// No item means the current culture's currency. An item tied to a locale uses that LCID.
        /// Symbol-only items ("none", "$", ISO codes) pass their symbol text.
        /// </summary>
        protected NumberFormat GenerateCurrencyFormat(CurrencySymbolItem item, int decimalPlaces, int negativeVariant)
        {
            NumberFormat format;

            if (item == null)
                format = NumberFormat.Currency(CultureInfo.CurrentCulture.LCID, decimalPlaces, negativeVariant);
            else if (item.Locale != null)
                format = NumberFormat.Currency(item.Locale.Lcid, decimalPlaces, negativeVariant);
            else
                format = NumberFormat.Currency(item.Symbol, decimalPlaces, negativeVariant);

			return format;
        }

        /// <summary>
        /// Follows the same three-way choice as the currency builder, but has no negative variant.
        /// </summary>
        protected NumberFormat GenerateAccountingFormat( CurrencySymbolItem item, int decimalPlaces )
        {
            NumberFormat format;

            if (item == null)
                format = NumberFormat.Accounting(CultureInfo.CurrentCulture.LCID, decimalPlaces);
            else if (item.Locale != null)
                format = NumberFormat.Accounting(item.Locale.Lcid, decimalPlaces);
            else
                format = NumberFormat.Accounting(item.Symbol, decimalPlaces);

			return format;
        }

        /// <summary>
        /// Builds a format from the current option fields without assigning it. The callers store
        /// the result in NumberFormat. Date, fraction and special read CurrentVariation, so a
        /// variation must already be selected for them.
        /// </summary>
        protected NumberFormat GenerateFormat( EFormatTypes type )
        {
            NumberFormat format;

            switch (type)
            {
                case EFormatTypes.FMT_GENERAL:
                    format = NumberFormat.General();
                    break;
                case EFormatTypes.FMT_NUMBER:
                    // The index in the list is the negative-variant number when the list was built
                    // for this type. A missing selection or a list of another size means variant 0.
                    int negativeNumberVariant = ( this.NegativeVariant == null || NegativeVariants.Count != 5 ) ? 0 : NegativeVariants.IndexOf(this.NegativeVariant);
                    format = NumberFormat.Number(DecimalPlaces, UseThousandsSeparator, negativeNumberVariant);
                    break;
                case EFormatTypes.FMT_CUSTOM:
                    format = new NumberFormat();
                    format.Type = type;
                    format.Pattern = Pattern;
                    break;
                case EFormatTypes.FMT_PERCENTAGE:
                    format = NumberFormat.Percentage(DecimalPlaces);
                    break;
                case EFormatTypes.FMT_SCIENTIFIC:
                    format = NumberFormat.Scientific(DecimalPlaces);
                    break;
                case EFormatTypes.FMT_TEXT:
                    format = NumberFormat.Text();
                    break;
                case EFormatTypes.FMT_CURRENCY:
                    // The selection's position in the current collection is the currency negative
                    // variant, and no selection means variant 0.
                    int negativeCurrencyVariant = ( this.NegativeVariant == null ) ? 0 : NegativeVariants.IndexOf(this.NegativeVariant);
                    format = GenerateCurrencyFormat(currentCurrency, DecimalPlaces, negativeCurrencyVariant);
                    break;
                case EFormatTypes.FMT_ACCOUNTING:
                    format = GenerateAccountingFormat(currentCurrency, DecimalPlaces);
					break;
				case EFormatTypes.FMT_DATE:
					
					if (CurrentVariation.IsTime)
						format = NumberFormat.Time(CurrentVariation.Pattern);
					else
						format = NumberFormat.Date(CurrentVariation.Pattern);

					break;
				case EFormatTypes.FMT_FRACTION:
					format = NumberFormat.Fraction(CurrentVariation.Pattern);
					break;
				case EFormatTypes.FMT_SPECIAL:
					format = NumberFormat.Special(CurrentVariation.Pattern);
					break;

				default:
					format = new NumberFormat();
					break;
            }

            return format;
        }

        void OnPropertiesChanged( string[] names )
        {
            foreach (string j in names)
                OnPropertyChanged(j);
        }

		/// <summary>
		/// For dates this clears the remembered locale. The next date list built and the variation
		/// LCID fallback then start without it. Other types are left unchanged.
		/// </summary>
		internal void ResetCachedLocales(EFormatTypes type)
		{
			if (type == EFormatTypes.FMT_DATE)
				_lastDtmLocale = -1;
		}
	}
}
