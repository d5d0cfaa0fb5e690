/*
 * Converts recovered-sales detail rows between the editable form row and the models on either side
 * of it. Form rows become input or edit models for saving, and edit output models become form rows
 * for loading. There is also a copy of the aliased sales-invoice RecoveredModel. Each single-item
 * method copies fields one for one, and each sequence overload maps every element with it. The C#
 * compiler picks among the ToModels overloads by the element type of the source.
 */
using IxdaLor.ERP.Core.Models.RecoveredSalesDetails;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.ViewModel.RecoveredSales;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;
using RecoveredModel = IxdaLor.ERP.Core.Models.SalesInvoiceDetail.RecoveredModel;

namespace IxdaLor.ERP.Wpf.Extentions.RecoveredSales
{
    public static class RecoveredDetailExtention
    {
        /// <summary>
        /// Id is carried over with the other fields, so a row that already exists keeps its
        /// identity in the model.
        /// </summary>
        public static InputModel ToModel(this RecoverdDetailFormRow gridRow)
        {
            return new InputModel()
            {
                SalesDetailId = gridRow.SalesDetailId,
                Item = gridRow.Item,
                MeasureUnit = gridRow.MeasureUnit,
                Quantity = gridRow.Quantity,
                Price = gridRow.Price,
                TotalPrice = gridRow.TotalPrice,
                Id = gridRow.Id,

            };
        }
        /// <summary>
        /// Not materialised: the models are created lazily each time the returned sequence is
        /// enumerated.
        /// </summary>
        public static IEnumerable<InputModel> ToModels(this ICollection<RecoverdDetailFormRow> gridRows)
        {
            return gridRows.Select(g => g.ToModel());
        }
        public static EditModel ToEditModel(this RecoverdDetailFormRow gridRow)
        {
            return new EditModel()
            {
                SalesDetailId = gridRow.SalesDetailId,
                Item = gridRow.Item,
                MeasureUnit = gridRow.MeasureUnit,
                Quantity = gridRow.Quantity,
                Price = gridRow.Price,
                TotalPrice = gridRow.TotalPrice,
                Id = gridRow.Id,
            };
        }
        public static IEnumerable<EditModel> ToEditModels(this ICollection<RecoverdDetailFormRow> gridRows)
        {
            return gridRows.Select(g => g.ToEditModel());
        }

        /// <summary>
        /// The object built here is an EditModel returned under the InputModel type, so a caller
        /// that checks the runtime type will see EditModel. It fills the same fields as
        /// ToEditModel.
        /// </summary>
        public static InputModel ToModele(this RecoverdDetailFormRow gridRow)
        {
            return new EditModel()
            {
                SalesDetailId = gridRow.SalesDetailId,
                Item = gridRow.Item,
                MeasureUnit = gridRow.MeasureUnit,
                Quantity = gridRow.Quantity,
                Price = gridRow.Price,
                TotalPrice = gridRow.TotalPrice,
                Id = gridRow.Id,
            };
        }
        public static IEnumerable<InputModel> ToModeles(this ICollection<RecoverdDetailFormRow> gridRows)
        {
            return gridRows.Select(g => g.ToModele());
        }

        /// <summary>
        /// Loading direction: MeasureUnites is copied as well, so the form row gets the unit
        /// choices alongside the selected MeasureUnit.
        /// </summary>
        public static RecoverdDetailFormRow ToModel(this OutputEditModel gridRow)
        {
            return new RecoverdDetailFormRow()
            {

                SalesDetailId = gridRow.SalesDetailId,
                Item = gridRow.Item,
                MeasureUnit = gridRow.MeasureUnit,
                Quantity = gridRow.Quantity,
                Price = gridRow.Price,
                TotalPrice = gridRow.TotalPrice,
                MeasureUnites = gridRow.MeasureUnites,
                Id = gridRow.Id,
            };
        }
        /// <summary>
        /// Unlike the form-row overloads above, this one calls ToList, so all rows are built at
        /// once and the collection can be changed afterwards.
        /// </summary>
        public static ICollection<RecoverdDetailFormRow> ToModels(this IEnumerable<OutputEditModel> gridRows)
        {
            return gridRows.Select(g => g.ToModel()).ToList();
        }
        /// <summary>
        /// Builds a new RecoveredModel with the listed field values. Any property not named here
        /// keeps its default in the copy. MeasureUnites is assigned rather than rebuilt, so if it
        /// is a reference type the copy and the source point to the same object.
        /// </summary>
        public static RecoveredModel ToModel(this RecoveredModel gridRow)
        {
            return new RecoveredModel()
            {
                SalesDetailId = gridRow.SalesDetailId,
                InventoryId = gridRow.InventoryId,
                Item = gridRow.Item,
                MeasureUnit = gridRow.MeasureUnit,
                Quantity = gridRow.Quantity,
                Price = gridRow.Price,
                TotalPrice = gridRow.TotalPrice,
                MeasureUnites = gridRow.MeasureUnites,
                SalesInvoiceId = gridRow.SalesInvoiceId,
            };
        }
        public static ICollection<RecoveredModel> ToModels(this IEnumerable<RecoveredModel> gridRows)
        {
            return gridRows.Select(g => g.ToModel()).ToList();
        }
    }
}
