/*
 * Maps purchase-invoice data between core models and WPF grid rows. Invoice output models become
 * PurchaseInvoiceGridRow. Detail rows become InputModel through an expression that is compiled on
 * each call. Imported item records become ImportInputModel with measure units and then
 * ItemGridRow. Detail rows also become AfterSaveReplaceItemGridRow, keyed by item. The collection
 * variants only project each element through the single-item method: ToGrid, ToGridItemList and
 * ToAfterSaveReplaceItemGridRow return lazy sequences, while ToModelInvoces and ToImport build
 * lists at once.
 */
using System.ComponentModel.Design;

using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.PurchaseInvoicedetails;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;

using System.Collections.ObjectModel;
using System.Linq.Expressions;
using InputModel = IxdaLor.ERP.Core.Models.PurchaseInvoicedetails.InputModel;

namespace IxdaLor.ERP.Wpf.Extentions.PurchaseInvoices;

public static class PurchaseInvoiceExtentions
{
    public static PurchaseInvoiceGridRow Grid(this Core.Models.PurchaseInvoices.OutputModel model)
    {
        // Both overdue flags are true only when the date is set (not default(DateTime)) and
        // earlier than the local clock at mapping time. For example, an arrival date of yesterday
        // gives true, and an unset date gives false. Rebinding is needed for the flags to change.
        // SupplierInvoiceDate is formatted by the current culture's short date pattern.
        var result = new PurchaseInvoiceGridRow()
        {
            AccountName = model.TargetAccountName,
            CurrencyName = model.Currency,
            Number = model.Number,
            Type = model.Type,
            Date = model.Date,
            Totel = model.Totel,
            PaymentMethod = model.PaymentAccountName,
            SupplierInvoiceNumber = model.SupplierInvoiceNumber,
            Id = model.Id,
            Status = model.InvoiceStatus,
            ExpectedArravalDate = model.ExpectedArravalDate,
            ExpectedExitDate = model.ExpectedExitDate,
            PolicyNumber = model.PolicyNumber,
            IsExpectedArravalDate = model.ExpectedArravalDate != default && model.ExpectedArravalDate < DateTime.Now,
            IsExpectedExitDate = model.ExpectedExitDate != default && model.ExpectedExitDate < DateTime.Now,
            NewExchangeRata = model.NewExchangeRata,
            TotelLiby = model.TotelLiby,
            TotelExpenses = model.TotelExpenses,
            TotelReduction = model.TotelReduction,
            PaymentAccountName=model.PaymentAccountName,
            InventoryName = model.InventoryName,
            Note = model.Note,
            UserName = model.UserName,
            PaidValue= model.PaidValue,
            SupplierInvoiceDate = model.SupplierInvoiceDate.ToShortDateString(),

            Classification = model.Classification.DisplayName(),
            IsCertified = model.IsCertified,
        };

        return result;
    }
    /// <summary>
    /// Select is deferred, so Grid runs again each time the result is enumerated, and the overdue
    /// flags are recomputed against the current time.
    /// </summary>
    public static IEnumerable<PurchaseInvoiceGridRow> ToGrid(this IEnumerable<Core.Models.PurchaseInvoices.OutputModel> purchaseInvoice)
    {
        return purchaseInvoice.Select(i => i.Grid());
    }


    /// <summary>
    /// Each access to this property builds a new expression tree. Item and MeasureUnit must be
    /// non-null because their Key values become ItemId and MeasureUnitId. TotelReduction is taken
    /// from the per-unit TotelSingelReduction, and LibyPrice from PriceLiby.
    /// </summary>
    public static Expression<Func<PurchaseInvoiceDetailsRow, InputModel>> ModelInvoce => model => new()
    {
        ExpiryDate = model.ExpiryDate == null ?null: model.ExpiryDate.Value,
        Price = model.Price,
        Quantity = model.Quantity,
        Reduction = model.Reduction,
        Expenses = model.Expenses,
        ItemId = model.Item.Key,
        MeasureUnitId = model.MeasureUnit.Key,
        TotelReduction = model.TotelSingelReduction,
        ItemName=model.ItemName,
        LibyPrice=model.PriceLiby,
        PiceSalePrice=model.PiceSalePrice,
        BoxSalePrice = model.BoxSalePrice,
        
        SecondPiceSalePrice=model.SecondPiceSalePrice,
        SecondBoxSalePrice=model.SecondBoxSalePrice,

        ThirdPiceSalePrice=model.ThirdPiceSalePrice,
        ThirdBoxSalePrice=model.ThirdBoxSalePrice,
        IsSizing=model.IsSizing,
        PurchaseInvoiceDetailsId = model.PurchaseInvoiceDetailsId
    };

    /// <summary>
    /// The expression is compiled on every call, so converting a collection compiles it once per
    /// row.
    /// </summary>
    public static InputModel ToModelInvoce(this PurchaseInvoiceDetailsRow purchaseInvoicedetails)
        => ModelInvoce.Compile().Invoke(purchaseInvoicedetails);

    /// <summary>
    /// Materialised into a List so the result does not depend on later changes to the observable
    /// collection.
    /// </summary>
    public static List<InputModel> ToModelInvoces(this ObservableCollection<PurchaseInvoiceDetailsRow> purchaseInvoicedetails)
        => purchaseInvoicedetails.Select(b => ToModelInvoce(b)).ToList();
    public static ImportInputModel Import(this ImportItemModelFromPurchase model)
    {
        // Measure units are built by GetItemMeagerUnits, and the other fields are copied as is.
        var res = new ImportInputModel()
        {
            Name = model.Name,
            ItemNumber = model.ItemNumber,
            MinimumQuantity=model.MinimumQuantity,
            Country = model.Country,
            Tariff=model.Tariff,
            Weightbox=model.Weightbox,
            BoxesBalaita = model.BoxesBalaita,
            Boxescontainer20 = model.Boxescontainer20,  
            Boxescontainer40 = model.Boxescontainer40,
            ItemMeagerUnit = GetItemMeagerUnits(model),
            CategoryName=model.CategoryName,
            Index = model.Index,
            Id = model.Id
        };
        return res;
    }
    public static List<ImportInputModel> ToImport(this ICollection<ImportItemModelFromPurchase> items)
    => items.Select(i => i.Import()).ToList();

    /// <summary>
    /// The first unit is always added with Quantity 1, and a missing FirstPrice becomes 0.1. A
    /// second unit is added only when SecondQuantity is greater than 1, and a null SecondQuantity
    /// compares false. For example, SecondQuantity 12 gives two units, the second with Quantity 12,
    /// while SecondQuantity 1 or null gives only the first.
    /// </summary>
    private static ICollection<Core.Models.ItemComponent.ItemMeasureUnit.ImportInputModel> GetItemMeagerUnits( ImportItemModelFromPurchase model)
    {
        List<Core.Models.ItemComponent.ItemMeasureUnit.ImportInputModel> res= [new()
            {
             MeasureUnitName=model.FirstMeasureUnit,
             Price=model.FirstPrice??0.1m,
             Quantity=1,
             Barcode=model.FirstBarcode
            }];
        if (model.SecondQuantity > 1)
        {
            res.Add(new()
            {
                MeasureUnitName = model.SecondMeasureUnit,
                Price = model.SecondPrice ?? 0.1m,
                Quantity = model.SecondQuantity.Value,
                Barcode = model.SecondBarcode
            });
        }
        return res;
    }
    /// <summary>
    /// Reverses GetItemMeagerUnits by unit quantity: the first unit is the first with Quantity 1,
    /// and the second is the first with Quantity greater than 1. When no unit matches,
    /// FirstOrDefault yields null and those fields stay null. ItemMeagerUnit itself must be
    /// non-null. RowColor is an ARGB hex string: cyan when IsDeffrentMeasureUnit is set, otherwise
    /// white.
    /// </summary>
    public static ItemGridRow GridItemList(this ImportInputModel model)
        => new()
        {
            ItemId = model.Id,
            Name = model.Name,
            ItemNumber = model.ItemNumber,
            FirstMeasureUnit = model.ItemMeagerUnit.Where(i => i.Quantity == 1)?.FirstOrDefault()?.MeasureUnitName!,
            FirstQuantity = model.ItemMeagerUnit.Where(i => i.Quantity == 1)?.FirstOrDefault()?.Quantity,
            FirstBarcode = model.ItemMeagerUnit.FirstOrDefault(i => i.Quantity == 1)?.Barcode,
            SecondMeasureUnit = model.ItemMeagerUnit.Where(i => i.Quantity > 1)?.FirstOrDefault()?.MeasureUnitName!,
            SecondQuantity = model.ItemMeagerUnit.Where(i => i.Quantity > 1)?.FirstOrDefault()?.Quantity,
            SecondBarcode = model.ItemMeagerUnit.FirstOrDefault(i => i.Quantity > 1)?.Barcode!,
            BoxesBalaita = model.BoxesBalaita,
            Boxescontainer20 = model.Boxescontainer20,
            Boxescontainer40 = model.Boxescontainer40,
            Country=model.Country,
            MinimumQuantity = model.MinimumQuantity,
            Weightbox = model.Weightbox,
            Tariff = model.Tariff,
            IsExsist=model.IsExsist,
            FirstPrice = model.ItemMeagerUnit.Where(i => i.Quantity == 1)?.FirstOrDefault()?.Price,
            SecondPrice = model.ItemMeagerUnit.Where(i => i.Quantity > 1)?.FirstOrDefault()?.Price,
            CategoryName=model.CategoryName,
            Index = model.Index,
            IsDeffrentMeasureUnit=model.IsDeffrentMeasureUnit,
            RowColor = model.IsDeffrentMeasureUnit ? "#FF00FFFF" : "#FFFFFFFF",
        };
    /// <summary>
    /// Deferred projection, so GridItemList runs again on each enumeration.
    /// </summary>
    public static IEnumerable<ItemGridRow> ToGridItemList(this IEnumerable<ImportInputModel> purchaseInvoice)
    {
        return purchaseInvoice.Select(i => i.GridItemList());
    }
    public static AfterSaveReplaceItemGridRow AfterSaveReplaceItemGridRow(this PurchaseInvoiceDetailsRow model)
    {
        // Only the item key is carried over, so Item must be non-null.
        return new()
        {
            Id = model.Item.Key,
        };
    }
    public static IEnumerable<AfterSaveReplaceItemGridRow> ToAfterSaveReplaceItemGridRow(this IEnumerable<PurchaseInvoiceDetailsRow> purchaseInvoice)
    {
        return purchaseInvoice.Select(i => i.AfterSaveReplaceItemGridRow());
    }

}
