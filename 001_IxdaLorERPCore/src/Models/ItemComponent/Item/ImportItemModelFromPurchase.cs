/*
 * Shapes items imported together with purchase invoices: a flat item row with First and Second
 * measure unit columns, and two pairs that join an ImportPurshaseInvoice either to that flat row
 * or to a full ImportInputModel.
 */
using IxdaLor.ERP.Core.Models.RecoveredPurchaseDetails;
using System;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Item;

public class ImportItemModelFromPurchase
{
    public string Name { get; set; }
    public string Country { get; set; }
    public float Weightbox { get; set; }
    public int Boxescontainer20 { get; set; }
    public int Boxescontainer40 { get; set; }
    public int ItemNumber { get; set; }
    public string Tariff { get; set; }
    public int MinimumQuantity { get; set; }
    public int BoxesBalaita { get; set; }
    public string CategoryName { get; set; }
    public string FirstMeasureUnit { get; set; }
    /// <summary>
    /// Prices and quantities are nullable, so an absent Second unit stays null rather than zero.
    /// </summary>
    public decimal? FirstPrice { get; set; }
    public int? FirstQuantity { get; set; }
    public string FirstBarcode { get; set; }
    public string SecondMeasureUnit { get; set; }
    public decimal? SecondPrice { get; set; }
    public int? SecondQuantity { get; set; }
    public string SecondBarcode { get; set; }
    public int Index { get; set; }
    public Guid Id { get; set; }
}

/// <summary>
/// Joins the invoice with the flat row; ImportItemModelInPurchas below joins it with the structured
/// import model instead.
/// </summary>
public class ValidationImportItemInPurchas
{
    public ImportPurshaseInvoice ImportPurshaseInvoice { get; set; }
    public ImportItemModelFromPurchase ImportItemModelFromPurchase { get; set; }

}
public class ImportItemModelInPurchas
{
    public ImportPurshaseInvoice ImportPurshaseInvoice { get; set; }
    public ImportInputModel ImportInputModel { get; set; }
}
