/*
 * Converts item data between the core models, the WPF grid rows, report datasets, spreadsheet
 * export/import models and prepare-order rows, using static extension methods that each build a
 * new target object. Most conversions are plain property-by-property copies. `ProductRow` and
 * `Index` are built as expression trees from reflected getters and setters, and they are compiled
 * each time `ToProductRow` or `ToIndex` runs. `Export` flattens an item's measure units into a
 * "first" column set (the unit whose quantity is 1) and a "second" column set (the first unit with
 * quantity above 1). `Import` rebuilds that list and splits the barcode cells. Collection helpers
 * apply the single-item mapping through `Select`; the `IEnumerable` versions stay lazy, while the
 * list and collection versions materialize at once.
 */
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.Products;
using OutputModel = IxdaLor.ERP.Core.Models.ItemComponent.Item.OutputModel;
using InputModel = IxdaLor.ERP.Core.Models.ItemComponent.Item.InputModel;
using IxdaLor.ERP.Wpf.ReportDatasets;
using IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item;
using IxdaLor.ERP.Wpf.ViewModel.ItemComponent.PrepareOrders;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Wpf.Extentions
{
    /// <summary>
    /// Holds no state, so every method can be called from any thread and in any order; each call
    /// creates fresh target objects.
    /// </summary>
    public static class ItemExtentions
    {
        /// <summary>
        /// Copies 16 fields, with the core model's `Id` going into `ItemId`; any other
        /// `ItemGridRow` properties keep their defaults. A null model throws
        /// `NullReferenceException` on the first property read.
        /// </summary>
        public static ItemGridRow Grid(this OutputModel model)
        {
            return new ItemGridRow()
            {
                ItemId = model.Id,
                BoxesBalaita = model.BoxesBalaita,
                Boxescontainer20 = model.Boxescontainer20,
                Boxescontainer40 = model.Boxescontainer40,
                CategoryName = model.CategoryName,
                Country = model.Country,
                MinimumQuantity = model.MinimumQuantity,
                Name = model.Name,
                Sizelevel = model.Sizelevel,
                Tariff = model.Tariff,
                Weightbox = model.Weightbox,
                ItemNumber = model.ItemNumber,
                AlertInPurchase = model.AlertInPurchase,
                AlertInSales = model.AlertInSales,
                NumberAlarmDays = model.NumberAlarmDays,
                IsSizing = model.IsSizing,
            };
        }

        /// <summary>
        /// Lazy: each enumeration of the result calls `Grid` again and creates new row objects, so
        /// edits made to rows from one pass are not seen by the next.
        /// </summary>
        public static IEnumerable<ItemGridRow> ToGrid(this IEnumerable<OutputModel> items) => items.Select(i => i.Grid());

        /// <summary>
        /// Builds an expression tree equal to `model =&gt; new ClotheInputModel { BoxesBalaita =
        /// model.BoxesBalaita, ... }`. Setters are looked up by their compiled accessor names
        /// (`set_X`), with explicit parameter types and flags that include non-public members, so
        /// restricted setters are still found. If a property is renamed or its type changes,
        /// `GetMethod` returns null and `Expression.Bind` throws at run time, not at compile time.
        /// `MemberInit` accepts setters declared on `InputModel` only because their declaring type
        /// is assignable from `ClotheInputModel`. Likewise, `ItemGridRow` getters work on a
        /// `ClotheProductGridRow` parameter only because it is assignable to `ItemGridRow`.
        /// </summary>
        public static Expression<Func<ClotheProductGridRow, ClotheInputModel>> ProductRow
        {
            // Each read of this property builds a brand-new tree, so callers that compile it get a
            // new delegate every time.
            get
            {
                // This one `ParameterExpression` instance must be used both in every property read
                // and in the lambda's parameter list; a separately created parameter with the same
                // name would make `Compile` fail because the variable is not in scope.
                var inputParameter = Expression.Parameter(typeof(ClotheProductGridRow), "model");
                // Common item fields are read through `ItemGridRow` getters. Category, colour,
                // size, prices, origin, locker, measure units, quantities and image are read
                // through `ClotheProductGridRow` getters. The category is carried as `CategoryId`
                // (a `Guid`), not as a name.
                return Expression.Lambda<Func<ClotheProductGridRow, ClotheInputModel>>(
                    Expression.MemberInit(Expression.New(typeof(ClotheInputModel)),
                        Expression.Bind(typeof(InputModel).GetMethod("set_BoxesBalaita",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(int)], null),
                            Expression.Property(inputParameter,
                                typeof(ItemGridRow).GetMethod("get_BoxesBalaita"))),

                        Expression.Bind(
                            typeof(InputModel).GetMethod("set_Boxescontainer20",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(int)], null),
                            Expression.Property(inputParameter,
                                typeof(ItemGridRow).GetMethod("get_Boxescontainer20"))),

                        Expression.Bind(
                            typeof(InputModel).GetMethod("set_Boxescontainer40",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(int)], null),
                            Expression.Property(inputParameter,
                                typeof(ItemGridRow).GetMethod("get_Boxescontainer40"))),

                        Expression.Bind(typeof(InputModel).GetMethod("set_Country",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(string)], null),
                            Expression.Property(inputParameter,
                                typeof(ItemGridRow).GetMethod("get_Country"))),
                        Expression.Bind(typeof(InputModel).GetMethod("set_MinimumQuantity",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(int)], null),
                            Expression.Property(inputParameter,
                                typeof(ItemGridRow).GetMethod("get_MinimumQuantity"))),
                        Expression.Bind(
                            typeof(InputModel).GetMethod("set_Name",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(string)], null),
                            Expression.Property(inputParameter, typeof(ItemGridRow).GetMethod("get_Name"))),
                        Expression.Bind(typeof(InputModel).GetMethod("set_Sizelevel",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(Core.Models.Enum.SizeLevel)], null),
                            Expression.Property(inputParameter,
                                typeof(ItemGridRow).GetMethod("get_Sizelevel"))),
                        Expression.Bind(
                            typeof(InputModel).GetMethod("set_Tariff",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(string)], null),
                            Expression.Property(inputParameter,
                                typeof(ItemGridRow).GetMethod("get_Tariff"))),
                        Expression.Bind(
                            typeof(InputModel).GetMethod("set_Weightbox",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(float)], null),
                            Expression.Property(inputParameter,
                                typeof(ItemGridRow).GetMethod("get_Weightbox"))),
                        Expression.Bind(typeof(InputModel).GetMethod("set_ItemNumber",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(int)], null),
                            Expression.Property(inputParameter,
                                typeof(ItemGridRow).GetMethod("get_ItemNumber"))),
                        Expression.Bind(typeof(InputModel).GetMethod("set_AlertInPurchase",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(bool)], null),
                            Expression.Property(inputParameter,
                                typeof(ItemGridRow).GetMethod("get_AlertInPurchase"))),
                        Expression.Bind(typeof(InputModel).GetMethod("set_AlertInSales",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(bool)], null),
                            Expression.Property(inputParameter,
                                typeof(ItemGridRow).GetMethod("get_AlertInSales"))),
                        Expression.Bind(typeof(InputModel).GetMethod("set_NumberAlarmDays",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(int)], null),
                            Expression.Property(inputParameter,
                                typeof(ItemGridRow).GetMethod("get_NumberAlarmDays"))),
                        Expression.Bind(typeof(InputModel).GetMethod("set_IsSizing",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(bool)], null),
                            Expression.Property(inputParameter,
                                typeof(ItemGridRow).GetMethod("get_IsSizing"))),

                        Expression.Bind(typeof(InputModel).GetMethod("set_CategoryId",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(Guid)], null),
                            Expression.Property(inputParameter,
                                typeof(ClotheProductGridRow).GetMethod("get_CategoryId"))),
                        Expression.Bind(
                            typeof(ClotheInputModel).GetMethod("set_ItemColor",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(Core.Models.Enum.Clothes.ItemColor)], null),
                            Expression.Property(inputParameter,
                                typeof(ClotheProductGridRow).GetMethod("get_ItemColor"))),
                        Expression.Bind(typeof(ClotheInputModel).GetMethod("set_ItemSize",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(Core.Models.Enum.Clothes.ItemSize)], null),
                            Expression.Property(inputParameter,
                                typeof(ClotheProductGridRow).GetMethod("get_ItemSize"))),
                        Expression.Bind(typeof(ClotheInputModel).GetMethod("set_ProductName",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(string)], null),
                            Expression.Property(inputParameter,
                                typeof(ClotheProductGridRow).GetMethod("get_ProductName"))),
                        Expression.Bind(typeof(ClotheInputModel).GetMethod("set_SalePiecePrice",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(decimal)], null),
                            Expression.Property(inputParameter,
                                typeof(ClotheProductGridRow).GetMethod("get_SalePiecePrice"))),
                        Expression.Bind(typeof(ClotheInputModel).GetMethod("set_PurchasePiecePrice",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(decimal)], null),
                            Expression.Property(inputParameter,
                                typeof(ClotheProductGridRow).GetMethod("get_PurchasePiecePrice"))),
                        Expression.Bind(typeof(InputModel).GetMethod("set_OrigenNumberId",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(Guid)], null),
                            Expression.Property(inputParameter,
                                typeof(ClotheProductGridRow).GetMethod("get_OrigenNumberId"))),
                        Expression.Bind(
                            typeof(InputModel).GetMethod("set_LockerId",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(Guid)], null),
                            Expression.Property(inputParameter,
                                typeof(ClotheProductGridRow).GetMethod("get_LockerId"))),
                        Expression.Bind(typeof(InputModel).GetMethod("set_ItemMeasureUnits",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(List<Core.Models.ItemComponent.ItemMeasureUnit.InputModel>)], null),
                            Expression.Property(inputParameter,
                                typeof(ClotheProductGridRow).GetMethod("get_ItemMeasureUnits"))),
                        Expression.Bind(typeof(ClotheInputModel).GetMethod("set_BuyQuantity",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(decimal)], null),
                            Expression.Property(inputParameter,
                                typeof(ClotheProductGridRow).GetMethod("get_BuyQuantity"))),
                        Expression.Bind(typeof(ClotheInputModel).GetMethod("set_UnitPrice",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(decimal)], null),
                            Expression.Property(inputParameter,
                                typeof(ClotheProductGridRow).GetMethod("get_UnitPrice"))),
                        Expression.Bind(typeof(InputModel).GetMethod("set_Image",
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                                null,
                                [typeof(byte[])], null),
                            Expression.Property(inputParameter,
                                typeof(ClotheProductGridRow).GetMethod("get_Image")))),
        [inputParameter]);
            }
        }

        /// <summary>
        /// The `ProductRow` getter rebuilds the tree and `Compile` produces a new delegate for
        /// every row converted; `Invoke` then runs the generated initializer on `model`.
        /// </summary>
        public static ClotheInputModel ToProductRow(this ClotheProductGridRow model) => ProductRow.Compile().Invoke(model);

        /// <summary>
        /// Eager: the result is a new list in the collection's current order, and an empty
        /// collection gives an empty list.
        /// </summary>
        public static List<ClotheInputModel> ToProductRows(this ObservableCollection<ClotheProductGridRow> models) => models
            .Select(m => m.ToProductRow())
            .ToList();

        /// <summary>
        /// Flattens the measure units into two column groups. "First" is the first unit with
        /// `Quantity == 1`; "Second" is the first unit with `Quantity &gt; 1`. Any other units,
        /// such as a second unit of quantity 1 or units below 1, are left out. Example: units
        /// `[Piece qty 1 price 2, Box qty 12 price 20]` give `FirstMeasureUnit=Piece, FirstPrice=2,
        /// FirstQuantity=1` and `SecondMeasureUnit=Box, SecondPrice=20, SecondQuantity=12`. With no
        /// matching unit, the name, price, quantity and barcode columns are null, and the
        /// last-purchase-price columns become 0. A null `ItemMeagerUnit` makes `Where` throw
        /// `ArgumentNullException`.
        /// </summary>
        public static ExportModel Export(this OutputModel model)
        {
            // Each column reruns its own `Where(...).FirstOrDefault()` scan, so all columns in a
            // group describe the same unit only because the list does not change during this
            // initializer. The barcode columns prefer `AllBarcodes` and fall back to `Barcode`
            // only when `AllBarcodes` is null, not when it is empty.
            var res = new ExportModel()
            {
                BoxesBalaita = model.BoxesBalaita,
                Country = model.Country,
                Boxescontainer20 = model.Boxescontainer20,
                Boxescontainer40 = model.Boxescontainer40,
                MinimumQuantity = model.MinimumQuantity,
                Name = model.Name,
                Tariff = model.Tariff,
                Weightbox = model.Weightbox,
                ItemNumber = model.ItemNumber,
                CategoryName = model.CategoryName,
                IsSizing = model.IsSizing,
                PurchaseBox = model.PurchaseBox,
                PurchasePrice = model.PurchasePrice,
                FirstMeasureUnit = model.ItemMeagerUnit.Where(i => i.Quantity == 1).FirstOrDefault()?.MeasureUnitName,
                FirstPrice = model.ItemMeagerUnit.Where(i => i.Quantity == 1).FirstOrDefault()?.Price,
                FirstQuantity = model.ItemMeagerUnit.Where(i => i.Quantity == 1).FirstOrDefault()?.Quantity,
                FirstBarcode = model.ItemMeagerUnit.Where(i => i.Quantity == 1).FirstOrDefault()?.AllBarcodes
                               ?? model.ItemMeagerUnit.Where(i => i.Quantity == 1).FirstOrDefault()?.Barcode,
                FirstLastPurchasePrice = model.ItemMeagerUnit.Where(i => i.Quantity == 1).FirstOrDefault()?.LastPurchasePrice ?? 0,
                SecondMeasureUnit = model.ItemMeagerUnit.Where(i => i.Quantity > 1).FirstOrDefault()?.MeasureUnitName,
                SecondPrice = model.ItemMeagerUnit.Where(i => i.Quantity > 1).FirstOrDefault()?.Price,
                SecondQuantity = model.ItemMeagerUnit.Where(i => i.Quantity > 1).FirstOrDefault()?.Quantity,
                SecondBarcode = model.ItemMeagerUnit.Where(i => i.Quantity > 1).FirstOrDefault()?.AllBarcodes
                                ?? model.ItemMeagerUnit.Where(i => i.Quantity > 1).FirstOrDefault()?.Barcode,
                SecondLastPurchasePrice = model.ItemMeagerUnit.Where(i => i.Quantity > 1).FirstOrDefault() == null ? 0 :
                    model.ItemMeagerUnit.Where(i => i.Quantity > 1).FirstOrDefault()!.LastPurchasePrice
            };
            return res;
        }

        /// <summary>
        /// The collection expression fills a new mutable list straight away, so the exported rows
        /// stay fixed even if `items` changes afterwards.
        /// </summary>
        public static ICollection<ExportModel> ToExport(this ICollection<OutputModel> items) => [.. items.Select(i => i.Export())];

        /// <summary>
        /// Reverses `Export` for a spreadsheet row. It reads only the columns below plus the
        /// measure-unit and barcode columns handled by `GetItemMeagerUnits`; `PurchaseBox`,
        /// `PurchasePrice` and `Sizelevel` do not carry back. `Index` is passed through from the
        /// export model unchanged.
        /// </summary>
        public static ImportInputModel Import(this ExportModel model)
        {
            return new ImportInputModel()
            {
                Name = model.Name,
                ItemNumber = model.ItemNumber,
                MinimumQuantity = model.MinimumQuantity,
                Country = model.Country,
                Tariff = model.Tariff,
                Weightbox = model.Weightbox,
                BoxesBalaita = model.BoxesBalaita,
                Boxescontainer20 = model.Boxescontainer20,
                Boxescontainer40 = model.Boxescontainer40,
                ItemMeagerUnit = GetItemMeagerUnits(model),
                CategoryName = model.CategoryName,
                Index = model.Index,
                IsSizing = model.IsSizing
            };
        }

        /// <summary>
        /// Eager: import models are built at once, in the collection's order.
        /// </summary>
        public static List<ImportInputModel> ToImport(this ICollection<ExportModel> items) => items.Select(i => i.Import()).ToList();

        /// <summary>
        /// Always adds a first unit with `Quantity` fixed at 1, even when `FirstMeasureUnit` is
        /// null, and turns a missing `FirstPrice` into 0. A second unit is added only when its
        /// columns describe a real larger unit. The result therefore holds one or two entries.
        /// </summary>
        private static ICollection<Core.Models.ItemComponent.ItemMeasureUnit.ImportInputModel> GetItemMeagerUnits(ExportModel model)
        {
            var itemMeasureUnits = new List<Core.Models.ItemComponent.ItemMeasureUnit.ImportInputModel>();

            // The first barcode becomes the main `Barcode`; any further codes in the cell go into
            // `AdditionalBarcodes`.
            var barcodes = SplitBarcodes(model.FirstBarcode);
            itemMeasureUnits.Add(new Core.Models.ItemComponent.ItemMeasureUnit.ImportInputModel()
            {
                MeasureUnitName = model.FirstMeasureUnit,
                Price = model.FirstPrice ?? 0,
                Quantity = 1,
                Barcode = barcodes.main,
                AdditionalBarcodes = barcodes.additional,
                LastPurchasePrice = model.FirstLastPurchasePrice
            });

            // Lifted comparisons on nullable values are false when the value is null, so a blank
            // quantity or price skips the second unit; this is what makes the `.Value` reads below
            // safe. Example: quantity 12, price 20, name "Box" adds the unit; quantity 1, price
            // -1, or a whitespace-only name skips it.
            if (model.SecondQuantity > 1 && model.SecondPrice >= 0 && !string.IsNullOrWhiteSpace(model.SecondMeasureUnit))
            {
                // Split separately from the first unit's cell, so a code may appear in both units.
                var barcodesSecond = SplitBarcodes(model.SecondBarcode);
                itemMeasureUnits.Add(new Core.Models.ItemComponent.ItemMeasureUnit.ImportInputModel()
                {
                    MeasureUnitName = model.SecondMeasureUnit,
                    Price = model.SecondPrice.Value,
                    Quantity = model.SecondQuantity.Value,
                    Barcode = barcodesSecond.main,
                    AdditionalBarcodes = barcodesSecond.additional,
                    LastPurchasePrice = model.SecondLastPurchasePrice
                });
            }

            // The caller gets a mutable list typed as `ICollection`.
            return itemMeasureUnits;
        }
        /// <summary>
        /// Turns one barcode cell into a main code plus extras. It never returns a null list, and
        /// it returns a null main code only when the cell holds no usable code. Example: `"A1;
        /// b2,a1\nC3"` splits to `A1`, ` b2`, `a1`, `C3`; these are trimmed, and the duplicate `a1`
        /// is dropped as a case-insensitive repeat of `A1`. That gives main `A1` and additional
        /// `[b2, C3]`.
        /// </summary>
        private static (string? main, List<string> additional) SplitBarcodes(string? raw)
        {
            // Null, empty or whitespace-only cells end here without splitting.
            if (string.IsNullOrWhiteSpace(raw))
                return (null, new List<string>());

            // Normalize separators that might appear (semicolon, comma, newline).
            var parts = raw
                .Split([';', ',', '\n', '\r'], StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Trim())
                .Where(p => p.Length > 0)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            // Cells made only of separators and spaces, such as `", ;"`, pass the whitespace check
            // above but leave nothing after trimming and filtering.
            if (parts.Count == 0)
                return (null, new List<string>());

            // The first distinct code in the cell's order is the main barcode.
            var main = parts[0];
            var additional = parts.Skip(1).ToList();
            return (main, additional);
        }

        /// <summary>
        /// Builds a report row from a grid row, using the grid's `SizelevelToString` display text
        /// instead of the enum value. `ItemId` and `NumberAlarmDays` are not carried into the
        /// report.
        /// </summary>
        public static ItemReport Report(this ItemGridRow model)
        {
            return new ItemReport()
            {

                BoxesBalaita = model.BoxesBalaita,
                Boxescontainer20 = model.Boxescontainer20,
                Boxescontainer40 = model.Boxescontainer40,
                CategoryName = model.CategoryName,
                Country = model.Country,
                MinimumQuantity = model.MinimumQuantity,
                Name = model.Name,
                Sizelevel = model.SizelevelToString,
                Tariff = model.Tariff,
                Weightbox = model.Weightbox,
                ItemNumber = model.ItemNumber,
                AlertInPurchase = model.AlertInPurchase,
                AlertInSales = model.AlertInSales,
                IsSizing = model.IsSizing
            };
        }

        /// <summary>
        /// Lazy: report rows are created each time the sequence is enumerated.
        /// </summary>
        public static IEnumerable<ItemReport> ToReport(this IEnumerable<ItemGridRow> items) => items.Select(i => i.Report());

        /// <summary>
        /// Builds the same report shape directly from the core model. Size level text is resolved
        /// here: `Onelevel` maps to the `Onelevel` title, and every other enum value maps to the
        /// `Twolevel` title.
        /// </summary>
        public static ItemReport Reports(this OutputModel model)
        {
            return new ItemReport()
            {

                BoxesBalaita = model.BoxesBalaita,
                Boxescontainer20 = model.Boxescontainer20,
                Boxescontainer40 = model.Boxescontainer40,
                CategoryName = model.CategoryName,
                Country = model.Country,
                MinimumQuantity = model.MinimumQuantity,
                Name = model.Name,
                Sizelevel = model.Sizelevel == Core.Models.Enum.SizeLevel.Onelevel
                        ? Core.Resources.Titles.Onelevel : Core.Resources.Titles.Twolevel,
                Tariff = model.Tariff,
                Weightbox = model.Weightbox,
                ItemNumber = model.ItemNumber,
                AlertInPurchase = model.AlertInPurchase,
                AlertInSales = model.AlertInSales,
                IsSizing = model.IsSizing
            };
        }

        /// <summary>
        /// Lazy, like `ToReport`, but it starts from core output models instead of grid rows.
        /// </summary>
        public static IEnumerable<ItemReport> ToReports(this IEnumerable<OutputModel> items) => items.Select(i => i.Reports());

        /// <summary>
        /// Expression tree for `m =&gt; new ItemGridRow { ItemId = m.Id, Name = m.Name, ItemNumber
        /// = m.Number, ... }` covering 8 fields; all other grid properties stay at their defaults.
        /// `GetMethod` is called without binding flags here, so it only finds public accessors. A
        /// setter that is not public, or a property that was renamed, gives null and makes
        /// `Expression.Bind` throw. Matching property types between `IndexModel` and `ItemGridRow`
        /// are also required, or `Bind` throws `ArgumentException`.
        /// </summary>
        public static Expression<Func<IndexModel, ItemGridRow>> Index
        {
            get
            {
                // The same parameter instance must appear in every `Expression.Property` call and
                // in the lambda's parameter array, or compilation fails.
                var m = Expression.Parameter(typeof(IndexModel), "m");
                return Expression.Lambda<Func<IndexModel, ItemGridRow>>(
                    Expression.MemberInit(Expression.New(typeof(ItemGridRow)),
                        Expression.Bind(typeof(ItemGridRow).GetMethod("set_ItemId"), Expression.Property(m, typeof(IndexModel).GetMethod("get_Id"))),
                        Expression.Bind(typeof(ItemGridRow).GetMethod("set_Name"), Expression.Property(m, typeof(IndexModel).GetMethod("get_Name"))),
                        Expression.Bind(typeof(ItemGridRow).GetMethod("set_ItemNumber"), Expression.Property(m, typeof(IndexModel).GetMethod("get_Number"))),
                        Expression.Bind(typeof(ItemGridRow).GetMethod("set_CategoryName"), Expression.Property(m, typeof(IndexModel).GetMethod("get_CategoryName"))),
                        Expression.Bind(typeof(ItemGridRow).GetMethod("set_Country"), Expression.Property(m, typeof(IndexModel).GetMethod("get_Country"))),
                        Expression.Bind(typeof(ItemGridRow).GetMethod("set_Sizelevel"), Expression.Property(m, typeof(IndexModel).GetMethod("get_Sizelevel"))),
                        Expression.Bind(typeof(ItemGridRow).GetMethod("set_Tariff"), Expression.Property(m, typeof(IndexModel).GetMethod("get_Tariff"))),
                        Expression.Bind(typeof(ItemGridRow).GetMethod("set_IsSizing"), Expression.Property(m, typeof(IndexModel).GetMethod("get_IsSizing")))
                    ), [m]);
            }
        }

        /// <summary>
        /// Builds and compiles the tree again on every call, then runs the delegate on `model`.
        /// </summary>
        public static ItemGridRow ToIndex(this IndexModel model) => Index.Compile()(model);

        /// <summary>
        /// Eager: the collection expression gives a mutable list of new grid rows, in source order.
        /// </summary>
        public static ICollection<ItemGridRow> ToIndexs(this IEnumerable<IndexModel> models) => [.. models.Select(m => m.ToIndex())];



        /// <summary>
        /// Splits `AvailableQuantity` into whole boxes and loose pieces, using the box size from
        /// the first measure unit whose `Quantity` is above 1. Example: box size 12 and 30
        /// available gives `AvailableSizingPiece = 30 % 12 = 6` and `AvailableSizingBox = 2`. With
        /// no such unit, `FirstOrDefault` returns 0, so all 30 stay as pieces and boxes is 0. Sales
        /// and recovery sizing values are copied from the movement model unchanged.
        /// </summary>
        public static PrepareOrderGridRow PrepareOrderGrid(this Core.Models.ItemComponent.ItemMovement.MovementOutputModel model)
        {
            return new PrepareOrderGridRow
            {
                ItemName = model.ItemName,
                IsSizing = model.IsSizing,
                SalesSizingPiece = model.SalesSizingPiece,
                SalesSizingBox = model.SalesSizingBox,
                RecoverySizingPiece = model.RecoverySizingPiece,
                RecoverySizingBox = model.RecoverySizingBox,
                AvailableSizingPiece = model.MeasureUnits.Where(i => i.Quantity > 1).Select(i => i.Quantity).FirstOrDefault() > 1 ? model.AvailableQuantity % model.MeasureUnits.Where(i => i.Quantity > 1).Select(i => i.Quantity).FirstOrDefault() : model.AvailableQuantity,
                AvailableSizingBox = (int)(model.MeasureUnits.Where(i => i.Quantity > 1).Select(i => i.Quantity).FirstOrDefault() > 1
                    ? model.AvailableQuantity / (model.MeasureUnits.Where(i => i.Quantity > 1).Select(i => i.Quantity).
                    FirstOrDefault() > 0 ?
                    model.MeasureUnits.Where(i => i.Quantity > 1).Select(i => i.Quantity).FirstOrDefault() : 1) : 0)
            };
        }

        /// <summary>
        /// Lazy: each enumeration builds new prepare-order rows from the movement models.
        /// </summary>
        public static IEnumerable<PrepareOrderGridRow> ToPrepareOrderGrid(this IEnumerable<Core.Models.ItemComponent.ItemMovement.MovementOutputModel> itemMovement) => itemMovement.Select(i => i.PrepareOrderGrid());

    }

}
