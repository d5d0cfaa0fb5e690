/*
 * Validates one imported spreadsheet row against per-column rules. CompareDictionary maps each
 * expected column header to a regex and two flags. IsRowValid walks the table's columns in order
 * and looks each one up there. It checks required cells for content and other non-empty cells
 * against the pattern, then returns Warning, Error or Valid on the first decisive result.
 */
using IxdaLor.ERP.Core.Models.Enum.Excel;
using IxdaLor.ERP.Core.Resources;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace IxdaLor.ERP.Wpf.Helpers.Export
{
    public class RegexCompare
    {
        public string? ColumnName { get; set; }
        public string? Pattern { get; set; }
        /// <summary>
        /// When true the cell must match Pattern, when false it must not; every entry below sets it
        /// to true.
        /// </summary>
        public bool PositveNegative { get; set; } = false; 
        /// <summary>
        /// A required cell that is null or whitespace makes the row an Error; an empty optional
        /// cell is skipped without a regex check.
        /// </summary>
        public bool Required { get; set; } = false;
        /// <summary>
        /// Keys are matched against DataColumn.ColumnName with the default case-sensitive comparer,
        /// so headers must equal the Titles text exactly. The initializer calls Add, so two Titles
        /// sharing one text would throw when the class is first used.
        /// </summary>
        public static Dictionary<string, RegexCompare> CompareDictionary = new Dictionary<string, RegexCompare>()
        {
            //العنوان و اسم الصنف
            { Titles.ItemName, new() { ColumnName = Titles.ItemName, Pattern = _stringPattren, PositveNegative = true , Required = true }},
            { Titles.CountryMode, new() { ColumnName = Titles.CountryMode, Pattern = _stringPattren, PositveNegative = true , Required = false }},
            { Titles.WeightBox, new() { ColumnName = Titles.WeightBox, Pattern = _flotePattren, PositveNegative = true , Required = false } },
            { Titles.Boxescontainer20, new() { ColumnName = Titles.Boxescontainer20, Pattern = _intPattren, PositveNegative = true , Required = false } },
            { Titles.Boxescontainer40, new() { ColumnName = Titles.Boxescontainer40, Pattern = _intPattren, PositveNegative = true , Required = false } },
            { Titles.ItemNumber, new() { ColumnName = Titles.ItemNumber, Pattern = _intPattren, PositveNegative = true , Required = true}},
            { Titles.Tariff, new() { ColumnName = Titles.Tariff, Pattern = _stringPattren, PositveNegative = true , Required = false } },
            { Titles.MinimumQuantity, new() { ColumnName = Titles.MinimumQuantity, Pattern = _intPattren, PositveNegative = true , Required = false } },
            { Titles.BoxesBalaita, new() { ColumnName = Titles.BoxesBalaita, Pattern = _intPattren, PositveNegative = true , Required = false} },


            { Titles.CategoryName, new() { ColumnName = Titles.CategoryName, Pattern = _stringPattren, PositveNegative = true , Required = true } },
            { Titles.FirstMeasureUnitName, new() { ColumnName = Titles.FirstMeasureUnitName, Pattern = _stringPattren, PositveNegative = true , Required = true } },
            { Titles.FirstPrise, new() { ColumnName = Titles.FirstPrise, Pattern = _decimlPattren, PositveNegative = true , Required = true } },
            { Titles.FirstQuantity, new() { ColumnName = Titles.FirstQuantity, Pattern = _intPattren, PositveNegative = true, Required = true } },
            { Titles.FirstBarcode, new() { ColumnName = Titles.FirstBarcode, Pattern = _stringPattren, PositveNegative = true , Required = false} },
            { Titles.SecondMeasureUnit, new() { ColumnName = Titles.SecondMeasureUnit, Pattern = _stringPattren, PositveNegative = true , Required = false } },
            { Titles.SecondPrice, new() { ColumnName = Titles.SecondPrice, Pattern = _decimlPattren, PositveNegative = true, Required = false  } },
            { Titles.SecondQuntity, new() { ColumnName = Titles.SecondQuntity, Pattern = _intPattren, PositveNegative = true, Required = false  } },
            { Titles.SecondBarcode, new() { ColumnName = Titles.SecondBarcode, Pattern = _stringPattren, PositveNegative = true, Required = false } },
            { Titles.Index, new() { ColumnName = Titles.Index, Pattern = _stringPattren, PositveNegative = true, Required = false} },
            { Titles.IsSizing, new() { ColumnName = Titles.IsSizing, Pattern = _stringPattren, PositveNegative = true, Required = false } },
        };

        /// <summary>
        /// A cell passes when any one alternative matches. The last three are anchored and must
        /// cover the whole value, such as plain Latin letters and digits, or Arabic letters, digits
        /// and spaces.
        /// </summary>
        const string _stringPattren = @"[^A-Za-z0-9]+|^[a-zA-Z0-9]+$|^[\u0621-\u064A0-9 ]+$|^[\u0600-\u065F\u066A-\u06EF\u06FA-\u06FFa-zA-Z]+[\u0600-\u065F\u066A-\u06EF\u06FA-\u06FFa-zA-Z-_]*$";
        //no input "" or letter 
        const string _flotePattren = @"^(?:[1-9]\d*|0)?(?:\.\d+)?$";
        /// <summary>
        /// Digits only and anchored at both ends: "42" and "" match, while "-3" and "1.5" do not.
        /// </summary>
        const string _intPattren = @"^[0-9]*$";
        /// <summary>
        /// Under the first alternative, unsigned digits with an optional fraction pass: "12.50"
        /// matches and "-1" does not.
        /// </summary>
        const string _decimlPattren = @"^[0-9]\d*(\.\d+)?$| ^ -?[0 - 9][0 - 9,\.] + $";
        /// <summary>
        /// Columns are checked in dt's order and the method stops at the first decisive one. A row
        /// with an unknown column is a Warning even if later cells would fail, and Valid comes only
        /// when every column passes.
        /// </summary>
        public static ExcelRowState IsRowValid(System.Data.DataRow row, System.Data.DataTable dt)
        {
            foreach (System.Data.DataColumn column in dt.Columns)
            {
                if (!CompareDictionary.ContainsKey(column.ColumnName))
                    return ExcelRowState.Warning; // مش عمود معروف
                var compareRegex = CompareDictionary[column.ColumnName];

                // Field<object> turns DBNull into null; other cells must hold strings, since the
                // casts below throw InvalidCastException for any other type.
                var data = row.Field<object>(column.ColumnName);

                if (compareRegex.Required)
                {
                    if (data == null || string.IsNullOrWhiteSpace((string)data))
                        return ExcelRowState.Error;
                }
                else if (data == null || string.IsNullOrWhiteSpace((string)data))
                {
                    data = null;
                    continue; // Empty is fine
                }

                // Regex Validate 
                var regex = Regex.Match(data.ToString(), compareRegex.Pattern);

                // For example, an ItemNumber of "12a" fails ^[0-9]*$ and makes the row an Error.
                if (compareRegex.PositveNegative)
                {
                    if (!regex.Success)
                        return ExcelRowState.Error;
                }
                else
                {
                    if (regex.Success)
                        return ExcelRowState.Error;
                }


            }
            return ExcelRowState.Valid;
        }
    }


}
