/*
 * Turns one customer row of an Excel worksheet into an ImportExcelModel, with the name in column 1
 * and two phone numbers in columns 2 and 3. A blank name throws inside the initializer, so the
 * catch returns null for the whole row. Blank phone cells become null fields instead. The private
 * helpers normalize raw cell values: blank text becomes an empty string, and non-numeric or
 * non-positive numbers become 0.
 */
using OfficeOpenXml;
using IxdaLor.ERP.Core.Models;
using System;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Wpf.Validations.Customers;

public class CustomerValidation
{




    /// <summary>
    /// Row i is the worksheet row index passed in. The method completes synchronously and returns
    /// null for a row that has no name.
    /// </summary>
    public async Task<ImportExcelModel> CreateImportModel(ExcelWorksheet excelWorksheet, int i)
    {
        try
        {
            var currentItem = new ImportExcelModel
            { 
                Name= ReplaceStringEmpty(excelWorksheet.Cells[i, 1].Value) == "" ? throw new Exception() : Convert.ToString(excelWorksheet.Cells[i, 1].Value),
                PhoneNumber= ReplaceStringEmpty(excelWorksheet.Cells[i, 2].Value) == "" ? null : Convert.ToString(excelWorksheet.Cells[i, 2].Value),
                SecondPhoneNumber = ReplaceStringEmpty(excelWorksheet.Cells[i, 3].Value) == "" ? null : Convert.ToString(excelWorksheet.Cells[i, 3].Value),
            };
            await Task.CompletedTask;
            return currentItem;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Null and whitespace-only values both map to "", so callers compare against "" rather than
    /// null. Other text is returned untrimmed.
    /// </summary>
    private string ReplaceStringEmpty(object obj)
    {
        if (obj == null)
        {
            return "";
        }
        if (string.IsNullOrWhiteSpace(obj.ToString()))
        {
            return "";
        }
        return obj.ToString();
    }

    private decimal ReplaceDecimalOrEmpty(object obj)
    {
        if (obj == null)
        {
            return 0;
        }
        string res = obj.ToString();

        if (!decimal.TryParse(res, out _))
        {
            return 0;
        }
        if (decimal.Parse(res) <= 0)
        {
            return 0;
        }
        return decimal.Parse(res);
    }

    private int ReplaceIntOrEmpty(object obj)
    {
        if (obj == null)
        {
            return 0;
        }
        string res = obj.ToString();

        if (!int.TryParse(res, out _))
        {
            return 0;
        }
        if (int.Parse(res) <= 0)
        {
            return 0;
        }
        return int.Parse(res);
    }






}
