// Settings of the desktop client, stored per user (user.config). Written from the keys the code reads.
namespace IxdaLor.ERP.Wpf.Properties
{
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00000000-0000-0000-0000-000000000000")]
        public global::System.Guid ActiveSessionId
        {
            get { return ((global::System.Guid)(this["ActiveSessionId"])); }
            set { this["ActiveSessionId"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AutoBackup
        {
            get { return ((bool)(this["AutoBackup"])); }
            set { this["AutoBackup"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AutoSalePricingEnabled
        {
            get { return ((bool)(this["AutoSalePricingEnabled"])); }
            set { this["AutoSalePricingEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public decimal AutoSalePricingMarginPercent
        {
            get { return ((decimal)(this["AutoSalePricingMarginPercent"])); }
            set { this["AutoSalePricingMarginPercent"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int AutoSalePricingRounding
        {
            get { return ((int)(this["AutoSalePricingRounding"])); }
            set { this["AutoSalePricingRounding"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BackupPath
        {
            get { return ((string)(this["BackupPath"])); }
            set { this["BackupPath"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int BeginningNumberOfBarcode
        {
            get { return ((int)(this["BeginningNumberOfBarcode"])); }
            set { this["BeginningNumberOfBarcode"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte ClaimsMenuViewType
        {
            get { return ((byte)(this["ClaimsMenuViewType"])); }
            set { this["ClaimsMenuViewType"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte CommissionCalculationType
        {
            get { return ((byte)(this["CommissionCalculationType"])); }
            set { this["CommissionCalculationType"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public decimal CommissionCustomerPercentage
        {
            get { return ((decimal)(this["CommissionCustomerPercentage"])); }
            set { this["CommissionCustomerPercentage"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte CommissionDecimal
        {
            get { return ((byte)(this["CommissionDecimal"])); }
            set { this["CommissionDecimal"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public decimal CommissionMarketerPercentage
        {
            get { return ((decimal)(this["CommissionMarketerPercentage"])); }
            set { this["CommissionMarketerPercentage"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public decimal CommissionMarketPercentage
        {
            get { return ((decimal)(this["CommissionMarketPercentage"])); }
            set { this["CommissionMarketPercentage"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CompanyImage
        {
            get { return ((string)(this["CompanyImage"])); }
            set { this["CompanyImage"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CompanyName
        {
            get { return ((string)(this["CompanyName"])); }
            set { this["CompanyName"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CompanyNote
        {
            get { return ((string)(this["CompanyNote"])); }
            set { this["CompanyNote"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DefaultPayMethod
        {
            get { return ((bool)(this["DefaultPayMethod"])); }
            set { this["DefaultPayMethod"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DirectInsertion
        {
            get { return ((bool)(this["DirectInsertion"])); }
            set { this["DirectInsertion"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public decimal DirectSellingCommission
        {
            get { return ((decimal)(this["DirectSellingCommission"])); }
            set { this["DirectSellingCommission"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool FunctionKeys
        {
            get { return ((bool)(this["FunctionKeys"])); }
            set { this["FunctionKeys"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsCommissionCalculater
        {
            get { return ((bool)(this["IsCommissionCalculater"])); }
            set { this["IsCommissionCalculater"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsLableBarcode
        {
            get { return ((bool)(this["IsLableBarcode"])); }
            set { this["IsLableBarcode"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsRecoveredSaleHasValue
        {
            get { return ((bool)(this["IsRecoveredSaleHasValue"])); }
            set { this["IsRecoveredSaleHasValue"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsStrip
        {
            get { return ((bool)(this["IsStrip"])); }
            set { this["IsStrip"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool itemdgrdAvgBoxPrice
        {
            get { return ((bool)(this["itemdgrdAvgBoxPrice"])); }
            set { this["itemdgrdAvgBoxPrice"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool itemdgrdAvgPicePrice
        {
            get { return ((bool)(this["itemdgrdAvgPicePrice"])); }
            set { this["itemdgrdAvgPicePrice"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool itemdgrdBoxCost
        {
            get { return ((bool)(this["itemdgrdBoxCost"])); }
            set { this["itemdgrdBoxCost"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool itemdgrdBoxPrice
        {
            get { return ((bool)(this["itemdgrdBoxPrice"])); }
            set { this["itemdgrdBoxPrice"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool itemdgrdBoxQuantity
        {
            get { return ((bool)(this["itemdgrdBoxQuantity"])); }
            set { this["itemdgrdBoxQuantity"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool itemdgrdCapacity
        {
            get { return ((bool)(this["itemdgrdCapacity"])); }
            set { this["itemdgrdCapacity"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool itemdgrdClassification
        {
            get { return ((bool)(this["itemdgrdClassification"])); }
            set { this["itemdgrdClassification"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool itemdgrdItemName
        {
            get { return ((bool)(this["itemdgrdItemName"])); }
            set { this["itemdgrdItemName"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool itemdgrdLastPurchasePrice
        {
            get { return ((bool)(this["itemdgrdLastPurchasePrice"])); }
            set { this["itemdgrdLastPurchasePrice"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool itemdgrdLastPurchasePriceBoxSize
        {
            get { return ((bool)(this["itemdgrdLastPurchasePriceBoxSize"])); }
            set { this["itemdgrdLastPurchasePriceBoxSize"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool itemdgrdLocker
        {
            get { return ((bool)(this["itemdgrdLocker"])); }
            set { this["itemdgrdLocker"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool itemdgrdMaxPurchasePrice
        {
            get { return ((bool)(this["itemdgrdMaxPurchasePrice"])); }
            set { this["itemdgrdMaxPurchasePrice"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool itemdgrdMaxPurchasePriceBoxSize
        {
            get { return ((bool)(this["itemdgrdMaxPurchasePriceBoxSize"])); }
            set { this["itemdgrdMaxPurchasePriceBoxSize"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool itemdgrdPiceCost
        {
            get { return ((bool)(this["itemdgrdPiceCost"])); }
            set { this["itemdgrdPiceCost"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool itemdgrdPicePrice
        {
            get { return ((bool)(this["itemdgrdPicePrice"])); }
            set { this["itemdgrdPicePrice"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool itemdgrdPiceQuantity
        {
            get { return ((bool)(this["itemdgrdPiceQuantity"])); }
            set { this["itemdgrdPiceQuantity"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ItemNumberLength
        {
            get { return ((int)(this["ItemNumberLength"])); }
            set { this["ItemNumberLength"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte ItemViewType
        {
            get { return ((byte)(this["ItemViewType"])); }
            set { this["ItemViewType"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public decimal JumlaCommission
        {
            get { return ((decimal)(this["JumlaCommission"])); }
            set { this["JumlaCommission"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public decimal JumletAljumlaCommission
        {
            get { return ((decimal)(this["JumletAljumlaCommission"])); }
            set { this["JumletAljumlaCommission"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Language
        {
            get { return ((string)(this["Language"])); }
            set { this["Language"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int LengthOfDecimalPoint
        {
            get { return ((int)(this["LengthOfDecimalPoint"])); }
            set { this["LengthOfDecimalPoint"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MandatorySalesPrice
        {
            get { return ((bool)(this["MandatorySalesPrice"])); }
            set { this["MandatorySalesPrice"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MarketName
        {
            get { return ((bool)(this["MarketName"])); }
            set { this["MarketName"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int MinimumItemQuantity
        {
            get { return ((int)(this["MinimumItemQuantity"])); }
            set { this["MinimumItemQuantity"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int NumberOfAlertDays
        {
            get { return ((int)(this["NumberOfAlertDays"])); }
            set { this["NumberOfAlertDays"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte NumberOfBarcode
        {
            get { return ((byte)(this["NumberOfBarcode"])); }
            set { this["NumberOfBarcode"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public decimal OrdersCommission
        {
            get { return ((decimal)(this["OrdersCommission"])); }
            set { this["OrdersCommission"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PaperA4
        {
            get { return ((bool)(this["PaperA4"])); }
            set { this["PaperA4"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PaperSalesXP
        {
            get { return ((bool)(this["PaperSalesXP"])); }
            set { this["PaperSalesXP"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PrintPurchaseInvoices
        {
            get { return ((bool)(this["PrintPurchaseInvoices"])); }
            set { this["PrintPurchaseInvoices"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PrintRecoveredPurchases
        {
            get { return ((bool)(this["PrintRecoveredPurchases"])); }
            set { this["PrintRecoveredPurchases"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PrintRecoveredSales
        {
            get { return ((bool)(this["PrintRecoveredSales"])); }
            set { this["PrintRecoveredSales"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PrintSalesInvoices
        {
            get { return ((bool)(this["PrintSalesInvoices"])); }
            set { this["PrintSalesInvoices"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PrintSessionReport
        {
            get { return ((bool)(this["PrintSessionReport"])); }
            set { this["PrintSessionReport"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PrintShowBalances
        {
            get { return ((bool)(this["PrintShowBalances"])); }
            set { this["PrintShowBalances"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PrintShowBarcode
        {
            get { return ((bool)(this["PrintShowBarcode"])); }
            set { this["PrintShowBarcode"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PrintShowHeader
        {
            get { return ((bool)(this["PrintShowHeader"])); }
            set { this["PrintShowHeader"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PrintShowNotes
        {
            get { return ((bool)(this["PrintShowNotes"])); }
            set { this["PrintShowNotes"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PrintVoucherExchange
        {
            get { return ((bool)(this["PrintVoucherExchange"])); }
            set { this["PrintVoucherExchange"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PrintVoucherReceive
        {
            get { return ((bool)(this["PrintVoucherReceive"])); }
            set { this["PrintVoucherReceive"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PrintWarehouseCopyWithSalesInvoice
        {
            get { return ((bool)(this["PrintWarehouseCopyWithSalesInvoice"])); }
            set { this["PrintWarehouseCopyWithSalesInvoice"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ProfitRatioFromExcel
        {
            get { return ((int)(this["ProfitRatioFromExcel"])); }
            set { this["ProfitRatioFromExcel"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PrudactName
        {
            get { return ((bool)(this["PrudactName"])); }
            set { this["PrudactName"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PrudactPrice
        {
            get { return ((bool)(this["PrudactPrice"])); }
            set { this["PrudactPrice"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PurchaseFunctionKeys
        {
            get { return ((bool)(this["PurchaseFunctionKeys"])); }
            set { this["PurchaseFunctionKeys"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte PurchaseInvoiceViewType
        {
            get { return ((byte)(this["PurchaseInvoiceViewType"])); }
            set { this["PurchaseInvoiceViewType"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte SalesBatchAllocationMode
        {
            get { return ((byte)(this["SalesBatchAllocationMode"])); }
            set { this["SalesBatchAllocationMode"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int SalesInvoicePrintCopies
        {
            get { return ((int)(this["SalesInvoicePrintCopies"])); }
            set { this["SalesInvoicePrintCopies"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte SalesInvoiceType
        {
            get { return ((byte)(this["SalesInvoiceType"])); }
            set { this["SalesInvoiceType"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte SalesPaymentType
        {
            get { return ((byte)(this["SalesPaymentType"])); }
            set { this["SalesPaymentType"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SalesSearchAnyWord
        {
            get { return ((bool)(this["SalesSearchAnyWord"])); }
            set { this["SalesSearchAnyWord"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SalesSearchIncludeSpace
        {
            get { return ((bool)(this["SalesSearchIncludeSpace"])); }
            set { this["SalesSearchIncludeSpace"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SalesSearchIncludeZeroQuantity
        {
            get { return ((bool)(this["SalesSearchIncludeZeroQuantity"])); }
            set { this["SalesSearchIncludeZeroQuantity"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public decimal SectoralCommission
        {
            get { return ((decimal)(this["SectoralCommission"])); }
            set { this["SectoralCommission"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte SelectedFastMenuType
        {
            get { return ((byte)(this["SelectedFastMenuType"])); }
            set { this["SelectedFastMenuType"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowBarcodeInItem
        {
            get { return ((bool)(this["ShowBarcodeInItem"])); }
            set { this["ShowBarcodeInItem"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowExpiryDateInItem
        {
            get { return ((bool)(this["ShowExpiryDateInItem"])); }
            set { this["ShowExpiryDateInItem"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowQuantityOfBoxInItem
        {
            get { return ((bool)(this["ShowQuantityOfBoxInItem"])); }
            set { this["ShowQuantityOfBoxInItem"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowRecoveredSalesItem
        {
            get { return ((bool)(this["ShowRecoveredSalesItem"])); }
            set { this["ShowRecoveredSalesItem"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowSecondItemPrice
        {
            get { return ((bool)(this["ShowSecondItemPrice"])); }
            set { this["ShowSecondItemPrice"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00000000-0000-0000-0000-000000000000")]
        public global::System.Guid TreasuryAccountId
        {
            get { return ((global::System.Guid)(this["TreasuryAccountId"])); }
            set { this["TreasuryAccountId"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00000000-0000-0000-0000-000000000000")]
        public global::System.Guid TreasuryId
        {
            get { return ((global::System.Guid)(this["TreasuryId"])); }
            set { this["TreasuryId"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseLegacyProfitReportPurchaseInvoice
        {
            get { return ((bool)(this["UseLegacyProfitReportPurchaseInvoice"])); }
            set { this["UseLegacyProfitReportPurchaseInvoice"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::IxdaLor.ERP.Core.Application.UserLogin UserLogin
        {
            get { return ((global::IxdaLor.ERP.Core.Application.UserLogin)(this["UserLogin"])); }
            set { this["UserLogin"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool VoucherPrintLandscape
        {
            get { return ((bool)(this["VoucherPrintLandscape"])); }
            set { this["VoucherPrintLandscape"] = value; }
        }
    }
}
