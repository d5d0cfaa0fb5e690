/*
 * Applies one fixed header style to an EPPlus cell range: the given text in bold 15-point black
 * font, centred on a solid fill of the given colour, with a thick outer border and auto-fitted
 * columns.
 */
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Drawing;

namespace IxdaLor.ERP.Wpf.Extentions.Excels
{
    public static class ExcelExtention
    {
        public static void ToNewStyle(this ExcelRange model, string name, Color color, int minimumSize = 25)
        {
            model.Value = name;
            // This is set before the background colour because EPPlus only accepts a fill colour
            // once a fill pattern exists.
            model.Style.Fill.PatternType = ExcelFillStyle.Solid;
            model.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            model.Style.Font.Bold = true;
            model.Style.Font.Size = 15;
            model.AutoFitColumns(minimumSize);
            model.Style.Font.Color.SetColor(Color.Black);
            model.Style.Fill.BackgroundColor.SetColor(color);
            model.Style.Border.BorderAround(ExcelBorderStyle.Thick);
        }
    }
}
