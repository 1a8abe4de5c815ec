/*
 * Builds, on first access, a list of function categories read from the native spreadsheet library.
 * Each category's functions are named in upper case, given a localized description and sorted by
 * name. A category's position in the list equals its FuncCategory value. The per-category
 * properties and RestFunctionCategories rely on this to find or exclude categories by casting the
 * enum to an index. Later reads return the same cached lists. FunctionUIData is a plain record of
 * name, description and a defined-name flag.
 */
using MobiSystems;
using OfficeSuite.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Spreadsheet.ViewModels
{
    public class FunctionsViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private List<FunctionCategoryUIData> categories;
        /// <summary>
        /// Builds a new list on every read, holding each category whose index is not in the
        /// dedicated set. The check compares list indexes against enum values; these agree because
        /// FunctionCategories adds category i for (FuncCategory)i.
        /// </summary>
        public List<FunctionCategoryUIData> RestFunctionCategories
        {
            get
            {
                // These categories are displayed on dedicated pages.
                // So they should not appear in the other functions category list
                var dedicated_categories = new HashSet<int>() { (int)ExcelLibInterop.FuncCategory.FUNCCAT_FINANCIAL, (int)ExcelLibInterop.FuncCategory.FUNCCAT_ALL,
                    (int)ExcelLibInterop.FuncCategory.FUNCCAT_LOGICAL, (int)ExcelLibInterop.FuncCategory.FUNCCAT_TEXT, (int)ExcelLibInterop.FuncCategory.FUNCCAT_DATETIME,
                    (int)ExcelLibInterop.FuncCategory.FUNCCAT_REFERENCE, (int)ExcelLibInterop.FuncCategory.FUNCCAT_MATH
                };
                var ret = new List<FunctionCategoryUIData>();
                for (int i = 0; i < FunctionCategories.Count ; ++i)
                {
                    if (!dedicated_categories.Contains(i))
                    {
                        ret.Add(FunctionCategories[i]);
                    }
                }
                return ret;
            }
        }

        public List<FunctionCategoryUIData> FunctionCategories
        {
            get
            {
                // Built once and cached. The native library is queried for counts, names and
                // functions only on this first call, and later changes in the library are not
                // picked up.
                if (categories == null)
                {
                    categories = new List<FunctionCategoryUIData>();
                    for (int i = 0; i < ExcelLibInterop.ExcelLib.GetFunctionCategoriesCount() ; ++i)
                    {
                        FunctionCategoryUIData category = new FunctionCategoryUIData();
                        category.Name = ExcelLibInterop.ExcelLib.GetFunctionCategoryName((ExcelLibInterop.FuncCategory)i);
                        categories.Add(category);

                        for (int j = 0; j < ExcelLibInterop.ExcelLib.GetFunctionsCount(category.Name); ++j)
                        {
                            FunctionUIData function = new FunctionUIData();
                            // The shown name is upper-cased, but the description key uses the
                            // invariant name. An invariant name "sum" therefore gives the key
                            // "Excel_func_SUM" whatever the shown name is.
                            function.Name = ExcelLibInterop.ExcelLib.GetFunctionName(category.Name, j).ToUpper();

                            function.Description = OfficeSuite.Localization.LocalizersRegistry.Localize(
                                "Excel_func_" + ExcelLibInterop.ExcelLib.GetFunctionInvariantName(category.Name, j).ToUpper());

                            category.Functions.Add(function);
                        }

                        // String.Compare with two arguments is culture-sensitive, so the order
                        // follows the current culture.
                        category.Functions.Sort((arg1, arg2) => String.Compare(arg1.Name, arg2.Name));
                    }

                }

                return categories;
            }
        }

        public List<FunctionUIData> FinancialFunctions
        {
            get
            {
                return GetCategoryFunctions(ExcelLibInterop.FuncCategory.FUNCCAT_FINANCIAL);
            }
        }
        public List<FunctionUIData> LogicalFunctions
        {
            get
            {
                return GetCategoryFunctions(ExcelLibInterop.FuncCategory.FUNCCAT_LOGICAL);
            }
        }
        public List<FunctionUIData> TextFunctions
        {
            get
            {
                return GetCategoryFunctions(ExcelLibInterop.FuncCategory.FUNCCAT_TEXT);
            }
        }
        public List<FunctionUIData> DateTimeFunctions
        {
            get
            {
                return GetCategoryFunctions(ExcelLibInterop.FuncCategory.FUNCCAT_DATETIME);
            }
        }
        public List<FunctionUIData> ReferenceFunctions
        {
            get
            {
                return GetCategoryFunctions(ExcelLibInterop.FuncCategory.FUNCCAT_REFERENCE);
            }
        }
        public List<FunctionUIData> MathFunctions
        {
            get
            {
                return GetCategoryFunctions(ExcelLibInterop.FuncCategory.FUNCCAT_MATH);
            }
        }
        public List<FunctionUIData> AllFunctions
        {
            get
            {
                // With two or fewer categories this returns a fresh empty list instead of
                // indexing. Otherwise it returns the cached list of the FUNCCAT_ALL category
                // itself, so changes made to it change the cache.
                if (FunctionCategories.Count <= 2)
                {
                    return new List<FunctionUIData>();
                }

                return FunctionCategories[(int)ExcelLibInterop.FuncCategory.FUNCCAT_ALL].Functions;
            }
        }

        /// <summary>
        /// Guards on the enum value, so a library that reports fewer categories yields an empty
        /// list rather than an out-of-range index. A found category returns its shared cached list.
        /// </summary>
        private List<FunctionUIData> GetCategoryFunctions(ExcelLibInterop.FuncCategory category)
        {
            if (FunctionCategories.Count <= (int)category)
            {
                return new List<FunctionUIData>();
            }

            return FunctionCategories[(int)category].Functions;
        }

        protected void OnPropertyChanged(string name)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    public class FunctionUIData
    {
        public string Name
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public bool IsDefinedName
        {
            get;
            set;
        }
    }
}
