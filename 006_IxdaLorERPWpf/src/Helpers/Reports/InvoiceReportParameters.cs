/*
 * Gathers the values shared by invoice reports and turns them into the parameter array a
 * LocalReport takes. Default seeds the company fields and four print flags from
 * ERPSettingProperty; callers then set the document, bank, ship and currency fields before calling
 * ToReportParameters. Every value is sent as a string, with null strings replaced by empty text
 * (or "ar" for Lang) so no parameter is ever null.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using Microsoft.Reporting.WinForms;

namespace IxdaLor.ERP.Wpf.Helpers.Reports
{
    /// <summary>
    /// معلمات تقارير الفواتير المشتركة
    /// </summary>
    public sealed class InvoiceReportParameters
    {
        public string ImagePath { get; set; } = string.Empty;
        public string DocumentTitle { get; set; } = string.Empty;
        /// <summary>
        /// Holds "ar" until a caller sets another value; ToReportParameters also sends "ar" if this
        /// is set to null.
        /// </summary>
        public string Lang { get; set; } = "ar";
        public string CompanyName { get; set; } = string.Empty;
        public string CompanyNote { get; set; } = string.Empty;
        public string BankAccount { get; set; } = string.Empty;
        public string ShipName { get; set; } = string.Empty;
        public string ShipOwner { get; set; } = string.Empty;
        public string PortName { get; set; } = string.Empty;
        public string BankReference { get; set; } = string.Empty;
        public string CurrencyCode { get; set; } = string.Empty;
        /// <summary>
        /// Sent with the invariant culture, so 3.75 always reaches the report as "3.75", whatever
        /// the current UI culture's decimal separator is.
        /// </summary>
        public decimal ExchangeRate { get; set; }
        public decimal ForeignValue { get; set; }

        /// <summary>
        /// All five flags start true; Default overwrites only the first four from settings, so
        /// ShowPrices stays true unless a caller changes it.
        /// </summary>
        public bool ShowHeader { get; set; } = true;
        public bool ShowNotes { get; set; } = true;
        public bool ShowBalances { get; set; } = true;
        public bool ShowBarcode { get; set; } = true;
        public bool ShowPrices { get; set; } = true;
        /// <summary>
        /// Decides whether ToReportParameters adds the ShowPrices parameter at all; ShowPrices has
        /// no effect while this is false.
        /// </summary>
        public bool IsShipDocument { get; set; }

        /// <summary>
        /// A null imagePath or null company setting becomes empty text. The title, bank, ship and
        /// currency fields, Lang and both decimals keep their initializer values.
        /// </summary>
        public static InvoiceReportParameters Default(string imagePath)
        {
            return new InvoiceReportParameters
            {
                ImagePath = imagePath ?? string.Empty,
                CompanyName = ERPSettingProperty.CompanyName ?? string.Empty,
                CompanyNote = ERPSettingProperty.CompanyNote ?? string.Empty,
                ShowHeader = ERPSettingProperty.PrintShowHeader,
                ShowNotes = ERPSettingProperty.PrintShowNotes,
                ShowBalances = ERPSettingProperty.PrintShowBalances,
                ShowBarcode = ERPSettingProperty.PrintShowBarcode,
            };
        }

        /// <summary>
        /// Builds 17 parameters on every call, with booleans sent as "True" or "False", and appends
        /// ShowPrices as an 18th only for ship documents. The null checks repeat the property
        /// defaults because the setters accept null.
        /// </summary>
        public ReportParameter[] ToReportParameters()
        {
            var list = new System.Collections.Generic.List<ReportParameter>
            {
                new ReportParameter("ImagePath", ImagePath ?? string.Empty),
                new ReportParameter("DocumentTitle", DocumentTitle ?? string.Empty),
                new ReportParameter("Lang", Lang ?? "ar"),
                new ReportParameter("CompanyName", CompanyName ?? string.Empty),
                new ReportParameter("CompanyNote", CompanyNote ?? string.Empty),
                new ReportParameter("BankAccount", BankAccount ?? string.Empty),
                new ReportParameter("ShipName", ShipName ?? string.Empty),
                new ReportParameter("ShipOwner", ShipOwner ?? string.Empty),
                new ReportParameter("PortName", PortName ?? string.Empty),
                new ReportParameter("BankReference", BankReference ?? string.Empty),
                new ReportParameter("CurrencyCode", CurrencyCode ?? string.Empty),
                new ReportParameter("ExchangeRate",
                    ExchangeRate.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                new ReportParameter("ForeignValue",
                    ForeignValue.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                new ReportParameter("ShowHeader", ShowHeader.ToString()),
                new ReportParameter("ShowNotes", ShowNotes.ToString()),
                new ReportParameter("ShowBalances", ShowBalances.ToString()),
                new ReportParameter("ShowBarcode", ShowBarcode.ToString()),
            };
            // Reports built for non-ship documents never receive a ShowPrices parameter.
            if (IsShipDocument)
                list.Add(new ReportParameter("ShowPrices", ShowPrices.ToString()));
            return list.ToArray();
        }
    }
}
