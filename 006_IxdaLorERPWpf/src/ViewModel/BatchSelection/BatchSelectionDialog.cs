using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Wpf.View.BatchSelection;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;

namespace IxdaLor.ERP.Wpf.ViewModel.BatchSelection
{
    /// <summary>
    /// When the configured allocation mode is manual and batches are available
    /// for the requested line, pops a modal dialog and returns the confirmed
    /// picks; otherwise returns <c>null</c>.
    /// </summary>
    public static class BatchSelectionDialog
    {
        /// <summary>
        /// Returns null on every path where no picks should be recorded: automatic mode, no
        /// batches, a single batch under same-batch mode, cancel, or an empty confirmation.
        /// </summary>
        public static IReadOnlyList<BatchPick>? PromptIfRequired(
            string itemName,
            string measureUnitName,
            decimal requestedQuantity,
            IReadOnlyList<BatchSelectionRow> availableBatches,
            Window? owner = null)
        {
            SalesBatchAllocationMode mode = (SalesBatchAllocationMode)ERPSettingProperty.SalesBatchAllocationMode;
            if (mode.IsAutomatic()) return null;

            // With no batches, or only one batch under the same-batch mode,
            // there is no useful choice to make.
            if (availableBatches.Count == 0) return null;
            // Under the same-batch mode a single batch leaves nothing to choose.
            if (mode == SalesBatchAllocationMode.ForceSameBatchReference && availableBatches.Count <= 1) return null;

            BatchSelectionViewModel vm = new(itemName, measureUnitName, requestedQuantity, availableBatches);
            BatchSelectionForm window = new(vm);
            Window? parent = owner ?? System.Windows.Application.Current?.MainWindow;
            // An owner is set only when it has a real window handle and is not the dialog itself;
            // otherwise the dialog is centred on screen instead.
            if (parent != null && parent != window && new WindowInteropHelper(parent).Handle != System.IntPtr.Zero)
                window.Owner = parent;
            else
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            bool? dialogResult = window.ShowDialog();
            // Both the dialog result and the view model flag must agree, so closing the window any
            // other way counts as a cancel.
            if (dialogResult != true || !vm.Confirmed) return null;
            if (vm.Result.Count <= 0) return null;
            return vm.Result;
        }

        /// <summary>
        /// Loads available batches for the row's item and, when the configured
        /// mode requires manual selection, runs the picker dialog. Confirmed
        /// picks are written onto <see cref="InputDetailGridRow.BatchPicks"/>.
        /// </summary>
        public static async Task TryAttachBatchPicksAsync(
            ERPServices services,
            Guid inventoryId,
            InputDetailGridRow row,
            decimal requiredQuantity,
            Window? owner = null)
        {
            // Picks already on the row are kept; the dialog is not shown a second time for the
            // same row.
            if (row.BatchPicks != null) return;

            SalesBatchAllocationMode mode = (SalesBatchAllocationMode)ERPSettingProperty.SalesBatchAllocationMode;
            if (mode.IsAutomatic()) return;

            using ERPApp app = await services.InitializeAsync();
            var response = await app.SalesInvoices.GetAvailableBatchesAsync(inventoryId, row.Item.Key);
            // A failed or empty response leaves the row without picks rather than raising.
            if (!response.IsValid || response.Model == null) return;

            List<Core.Models.InventoryDetails.BatchInfoModel> model = response.Model.ToList();
            // A batch without a code is labelled with the first eight characters of its detail id
            // so every row still shows a text.
            var dialogRows = model.Select(b => new BatchSelectionRow
            {
                InventoryDetailId = b.InventoryDetailId,
                BatchCode = b.BatchCode ?? b.InventoryDetailId.ToString()[..8],
                ExpiryDate = b.ExpiryDate,
                AvailableQuantity = b.AvailableQuantity,
                SourceLabel = b.Source.ToString()
            }).ToList();

            IReadOnlyList<BatchPick>? confirm = PromptIfRequired(
                row.Item.Value, row.MeasureUnit.Value, requiredQuantity, dialogRows, owner);

            // A cancel or an empty confirmation writes null, leaving the row unallocated.
            row.BatchPicks = confirm;
        }
    }
}
