/*
 * Application-layer service for items. Most public methods first ask an ItemValidation instance
 * whether the current user holds a permission, and for writes whether the input model is valid; on
 * failure they return that validator's Response at once. Reads go straight to UnitOfWork
 * repositories and wrap the result in Response.Success. Writes build or change Item,
 * ItemMeasureUnit and Barcode entities, record a created, updated or deleted DTO through
 * PersistAsync with a sequence number, and only then call UnitOfWork.CompleteAsync so that the
 * entity changes and that record are saved in one step. The spreadsheet-style import screens every
 * row for repeated names, units and barcodes, and collects skipped rows with a reason instead of
 * failing the whole batch.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Dtos.Send.Items.V2;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Validations.Item;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Domains.ItemComponent;
using IxdaLor.ERP.Core.Entities.FastMenus;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Extensions.FastMenus;
using IxdaLor.ERP.Core.Extensions.Lockers;
using IxdaLor.ERP.Core.Extensions.OrigenNumbers;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.Enum.Clothes;
using IxdaLor.ERP.Core.Models.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent.Categories;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Models.ItemComponent.Products;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EditModel = IxdaLor.ERP.Core.Models.ItemComponent.Item.EditModel;
using ImportInputModel = IxdaLor.ERP.Core.Models.ItemComponent.Item.ImportInputModel;
using InputModel = IxdaLor.ERP.Core.Models.ItemComponent.Item.InputModel;
using OutputModel = IxdaLor.ERP.Core.Models.ItemComponent.Item.OutputModel;
using PreloadModel = IxdaLor.ERP.Core.Models.ItemComponent.Item.PreloadModel;

namespace IxdaLor.ERP.Application.Business
{
    /// <summary>
    /// UnitOfWork, Response and CurrentUser are not declared here, so they come from the Business
    /// base class built from the same ApplicationParameters.
    /// </summary>
    public class ItemBusiness : Business
    {
        /// <summary>
        /// One validator is shared by every call on this instance. After a failed IsCorrectAsync
        /// the methods return its Response right away, so that property is read as the outcome of
        /// the latest check.
        /// </summary>
        private readonly ItemValidation _validation;

        public ItemBusiness(ApplicationParameters parameters) : base(parameters)
        {
            _validation = new ItemValidation(parameters);
        }
        /// <summary>
        /// Loads the first page of non-deleted items together with the lookup lists the item screen
        /// starts with. The four queries are awaited one after another, not in parallel.
        /// </summary>
        public async Task<Response<PreloadModel>> IndexAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewItem))
                return _validation.Response;
            // An empty FilterModel is passed, so whatever defaults that model carries decide which
            // page and filter the repository applies.
            var paginatedItems = await UnitOfWork.Item.GetPaginateItemAsync(new FilterModel(), AsItem.IgnoreDeleted);
            var firstCategory = await UnitOfWork.Category.GetChildCategoryAsync();
            var measureUnits = await UnitOfWork.MeasureUnit.GetAllAsync(AsMeasureUnit.KeyValuePair);
            var FastMenu = await UnitOfWork.FastMenu.GetAllAsync(AsFastMenu.KeyValuePair);

            // Items is materialised with ToList and Total comes from the same paginated result, so
            // the two describe the same query.
            return Response.Success(new PreloadModel()
            {
                Items = paginatedItems.Data.ToList(),
                MeagureUnits = measureUnits,
                FirstCategorys = firstCategory.ToListKeyPair(),
                Total = paginatedItems.Total,
                FastMenu = FastMenu,
            });
        }
        /// <summary>
        /// Returns only Items and Total. The lookup lists that IndexAsync fills stay unset in this
        /// PreloadModel.
        /// </summary>
        public virtual async Task<Response<PreloadModel>> SearchAsync(FilterModel model)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewItem))
                return _validation.Response;
            var paginatedItems = await UnitOfWork.Item.SearchAsync(model, AsItem.IgnoreDeleted);
            return Response.Success(new PreloadModel()
            {
                Items = paginatedItems.Data.ToList(),
                Total = paginatedItems.Total,
            });
        }
        /// <summary>
        /// Returns every non-deleted item mapped with ToModels, with no paging.
        /// </summary>
        public async Task<Response<List<OutputModel>>> GatAllItemAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewItem))
                return _validation.Response;
            var items = await UnitOfWork.Item.GetAllItemAsync(AsItem.IgnoreDeleted);
            return Response.Success(items.ToModels().ToList());
        }
        /// <summary>
        /// Gated by AddItem rather than ViewItem.
        /// </summary>
        public async Task<Response<Preload>> PreloadAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddItem))
                return _validation.Response;
            // The category id is a fixed literal passed as a string. The same id is the preferred
            // default category in CreateRanageAsync.
            var categoryIn = await UnitOfWork.Category.GetParntCategoryAsync("0dc0841c-21f4-488e-956c-08d86ef29889");
            var meagreUnit = await UnitOfWork.MeasureUnit.GetAllAsync(AsMeasureUnit.KeyValuePair);
            // This comes from GetLastItemNumberAsync. CreateAsync instead reserves its number
            // through GetNextItemNumberAsync when the item is actually built.
            int LastItemNumber = await UnitOfWork.Item.GetLastItemNumberAsync();

            return Response.Success(new Preload()
            {
                MeagureUnits = meagreUnit,
                LastItemNumber = LastItemNumber,
                categoryIn = categoryIn,
            });
        }
        /// <summary>
        /// Passes if the user has ViewItem or AddItem.
        /// </summary>
        public async Task<Response<List<IxdaLor.ERP.Core.Shared.KeyValuePair>>> GetChildCategoryAsync(Guid? id)
        {
            // The && short-circuits, so the AddItem check runs only when ViewItem fails.
            // _validation.Response then holds the result of the AddItem check.
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewItem)
                && !await _validation.IsCorrectAsync(EnumPermission.AddItem))
                return _validation.Response;
            var childCategory = await UnitOfWork.Category.GetChildCategoryAsync(id);
            return Response.Success(childCategory.ToListKeyPair());
        }
        /// <summary>
        /// Virtual so a subclass can override it. Every lookup and conflict check runs before the
        /// item number is taken and before anything is added to the unit of work. An early return
        /// therefore leaves nothing pending to save.
        /// </summary>
        public virtual async Task<Response<OutputModel>> CreateAsync(InputModel model)
        {
            if (!await _validation.IsCorrectAsync(model, EnumPermission.AddItem))
                return _validation.Response;

            // The category must exist. A missing one ends the call with NotFound.
            var category = await UnitOfWork.Category.FindAsync(model.CategoryId);
            if (category == null)
                return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.CategoryNotFound);

            // Unlike the category, the locker and origin-number lookups are not required to
            // succeed. Whatever FindAsync returns is handed to the Item constructor.
            var locker = await UnitOfWork.Lockers.FindAsync(model.LockerId);
            var OrigenNumber = await UnitOfWork.OrigenNumbers.FindAsync(model.OrigenNumberId);
            var itemMeasureUnits = new List<ItemMeasureUnit>();
            // Each requested unit must resolve to a stored MeasureUnit. The first unknown
            // MeasureUnitId aborts the whole create.
            foreach (var itemMeasureUnit in model.ItemMeasureUnits)
            {
                var measureUnit = await UnitOfWork.MeasureUnit.FindAsync(itemMeasureUnit.MeasureUnitId);
                if (measureUnit == null)
                    return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.Measureunitnotfound);

                itemMeasureUnits.Add(new ItemMeasureUnit(itemMeasureUnit.Quantity, itemMeasureUnit.Price, itemMeasureUnit.SecondPrice, itemMeasureUnit.ThirdPrice, measureUnit, itemMeasureUnit.Barcode, true));
            }
            // Only the first two units are compared, using == on the MeasureUnit objects that were
            // found. For example, two rows that both point at the same MeasureUnitId fail with
            // Conflict.
            if (itemMeasureUnits.Count > 1)
                if (itemMeasureUnits[0].MeasureUnit == itemMeasureUnits[1].MeasureUnit)
                {
                    return Response.Fail<OutputModel>(ResponseState.Conflict, Messages.ChengeMeasureunit);
                }

            // Compares the value of the first IsDefault barcode of unit 0 with that of unit 1.
            // Equal values such as "123" and "123" fail, with ResponseState.NotFound here. Two
            // blank or missing defaults are equal but pass, because the inner check needs at least
            // one non-blank value.
            if (itemMeasureUnits.Count > 1)
                if (itemMeasureUnits[0].BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault() == itemMeasureUnits[1].BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault())
                {
                    if (!string.IsNullOrWhiteSpace(itemMeasureUnits[0].BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault()) ||
                        !string.IsNullOrWhiteSpace(itemMeasureUnits[1].BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault()))
                        return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.ChengeBarcode);
                }
            // The number is fetched only after every check has passed.
            var nextItemNumber = await UnitOfWork.Item.GetNextItemNumberAsync();

            // model.Name fills both of the first two constructor arguments. Color, size and type
            // are fixed to None, and the status is RawMaterial.
            var Item = new IxdaLor.ERP.Core.Entities.ItemComponent.Item(model.Name, model.Name, model.Country,
                model.Weightbox, model.Boxescontainer20, model.Boxescontainer40,
                model.Image, model.Tariff, model.MinimumQuantity,
                model.BoxesBalaita, itemMeasureUnits, category, nextItemNumber, model.NumberAlarmDays,
                model.Sizelevel, model.AlertInPurchase, model.IsSizing, model.AlertInSales
               , locker
               , OrigenNumber
               , ItemColor.None
               , ItemSize.None, ItemType.None,
               IxdaLor.ERP.Core.Models.Enum.ItemStatus.RawMaterial);
            // The order matters: add the entity, persist its created DTO with sequence 1, set the
            // entity's own sequence to 1, and then commit everything in one CompleteAsync.
            await UnitOfWork.Item.AddAsync(Item);
            await Item.ToCreatedDto().PersistAsync(Item.Id, 1, CurrentUser, UnitOfWork);
            Item.SetSequence(1);
            await UnitOfWork.CompleteAsync();
            return Response.SuccessCreate(Item.ToModel());
        }
        /// <summary>
        /// Builds several items that belong to one Product. There is no up-front permission check;
        /// each row is validated with AddItem inside the loop. Nothing is added to the unit of work
        /// until after the loop, so a failing row returns without saving any earlier row.
        /// </summary>
        public async Task<Response<Core.Models.ItemComponent.Products.OutputModel>> CreateAsync(Core.Models.ItemComponent.Products.InputModel inputModel)
        {
            List<Core.Entities.ItemComponent.Item> Items = new List<Core.Entities.ItemComponent.Item>();

            // Reserves one number per row in a single call. numberIndex walks the list in row
            // order, so row k gets itemNumbers[k]. The number is consumed before that row is
            // validated.
            var itemNumbers = await UnitOfWork.Item.GetNextItemNumbersAsync(inputModel.ItemsRows.Count);
            int numberIndex = 0;
            foreach (var model in inputModel.ItemsRows)
            {
                var ItemNumber = itemNumbers[numberIndex++];
                if (!await _validation.IsCorrectAsync(model, EnumPermission.AddItem))
                    return _validation.Response;

                // Uses the two-argument FindAsync overload with true, unlike the single-item
                // CreateAsync.
                var category = await UnitOfWork.Category.FindAsync(model.CategoryId, true);
                if (category == null)
                    return Response.Fail<Core.Models.ItemComponent.Products.OutputModel>(ResponseState.NotFound, Messages.CategoryNotFound);

                var locker = await UnitOfWork.Lockers.FindAsync(model.LockerId);
                var OrigenNumber = await UnitOfWork.OrigenNumbers.FindAsync(model.OrigenNumberId);
                var itemMeasureUnits = new List<ItemMeasureUnit>();
                foreach (var itemMeasureUnit in model.ItemMeasureUnits)
                {
                    var measureUnit = await UnitOfWork.MeasureUnit.FindAsync(itemMeasureUnit.MeasureUnitId);
                    if (measureUnit == null)
                        return Response.Fail<Core.Models.ItemComponent.Products.OutputModel>(ResponseState.NotFound, Messages.Measureunitnotfound);

                    itemMeasureUnits.Add(new ItemMeasureUnit(itemMeasureUnit.Quantity, itemMeasureUnit.Price, itemMeasureUnit.SecondPrice, itemMeasureUnit.ThirdPrice, measureUnit, itemMeasureUnit.Barcode, true));
                }
                // These are the same first-two-unit and default-barcode conflict checks as in the
                // single-item CreateAsync, applied to each row separately. They do not compare
                // units across different rows.
                if (itemMeasureUnits.Count > 1)
                    if (itemMeasureUnits[0].MeasureUnit == itemMeasureUnits[1].MeasureUnit)
                    {
                        return Response.Fail<Core.Models.ItemComponent.Products.OutputModel>(ResponseState.Conflict, Messages.ChengeMeasureunit);
                    }

                if (itemMeasureUnits.Count > 1)
                    if (itemMeasureUnits[0].BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault() == itemMeasureUnits[1].BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault())
                    {
                        if (!string.IsNullOrWhiteSpace(itemMeasureUnits[0].BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault()) ||
                            !string.IsNullOrWhiteSpace(itemMeasureUnits[1].BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault()))
                            return Response.Fail<Core.Models.ItemComponent.Products.OutputModel>(ResponseState.NotFound, Messages.ChengeBarcode);
                    }
                // Unlike the single-item create, the second name argument is model.ProductName,
                // and color and size come from the row instead of None.
                var item = new Core.Entities.ItemComponent.Item(model.Name, model.ProductName, model.Country,
                model.Weightbox, model.Boxescontainer20, model.Boxescontainer40,
                model.Image, model.Tariff, model.MinimumQuantity,
                model.BoxesBalaita, itemMeasureUnits, category, ItemNumber, model.NumberAlarmDays,
                model.Sizelevel, model.AlertInPurchase, model.IsSizing, model.AlertInSales
               , locker
               , OrigenNumber
               , model.ItemColor
               , model.ItemSize
               , ItemType.None,
               IxdaLor.ERP.Core.Models.Enum.ItemStatus.RawMaterial);

                Items.Add(item);
            }

            // The items are attached through the product's Items list rather than being added to
            // the Item repository one by one.
            var product = new Product()
            {
                Barcode = inputModel.Barcode,
                Brand = inputModel.Barcode,
                Items = Items,
                Name = inputModel.Name,
                Price = inputModel.Price
            };

            // After the product is added, each item's created DTO is persisted with sequence 1.
            // The entity's sequence is set to match, and one CompleteAsync saves it all.
            await UnitOfWork.Products.AddAsync(product);
            foreach (var item in Items)
            {
                await item.ToCreatedDto().PersistAsync(item.Id, 1, CurrentUser, UnitOfWork);
                item.SetSequence(1);
            }
            await UnitOfWork.CompleteAsync();
            // The response lists the product's items mapped with ToModelss, plus the product Id
            // and Name.
            return Response.SuccessCreate(new Core.Models.ItemComponent.Products.OutputModel()
            {
                Items = product.Items.ToModelss(),
                Id = product.Id,
                Name = product.Name,
            });
        }
        /// <summary>
        /// Imports many items at once. Each row goes through, in order: duplicate-name,
        /// duplicate-unit-name and overlapping-barcode screens, a default category, model
        /// validation and a category lookup. A row that fails any step is counted in its own
        /// Skipped counter, recorded with BuildSkippedRow, and skipped. Surviving rows become items
        /// that are saved together at the end.
        /// </summary>
        public async Task<Response<AddRangeOutPutModel>> CreateRanageAsync(List<ImportInputModel> models)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddItem))
                return _validation.Response;
            // All measure units are loaded once and matched by name in memory. ToList gives a
            // mutable list, so units created during the import can be appended and reused by later
            // rows.
            var measureUnitList = (await UnitOfWork.MeasureUnit.GetAllAsync()).ToList();
            var categories = await UnitOfWork.Category.GetAllAsync(CategoryLevel.Thirdlevel, AsCategory.KeyValuePair);
            // Prefers the name of the fixed category id if it is among the third-level categories.
            // Otherwise it takes the first category's name, or null when there are none.
            var defaultCategoryName = categories.FirstOrDefault(c => c.Id == new Guid("0dc0841c-21f4-488e-956c-08d86ef29889"))?.Name ?? categories.FirstOrDefault()?.Name;
            List<ImportInputModel> inputModels = new List<ImportInputModel>();
            // Fetched once and then incremented locally, one step for each row that arrives
            // without its own number.
            int NextItemNumber = await UnitOfWork.Item.GetNextItemNumberAsync();
            List<Core.Entities.ItemComponent.Item> items = new List<Core.Entities.ItemComponent.Item>();
            inputModels = new List<ImportInputModel>(models);
            int ValidObjecCount = 0;
            var output = new AddRangeOutPutModel();
            // Names are trimmed and compared case-insensitively. The first row with a name wins;
            // for example, "Pen" followed by " pen " skips the second. A null or blank name trims
            // to the empty string, so only the first blank-named row gets past this check.
            var seenNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // Gathers a unit's main barcode and any additional barcodes into one case-insensitive
            // set. Blanks are skipped and values are trimmed, so " A1" and "a1" count as one.
            static HashSet<string> CollectImportBarcodes(Core.Models.ItemComponent.ItemMeasureUnit.ImportInputModel unit)
            {
                var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                if (!string.IsNullOrWhiteSpace(unit.Barcode))
                    set.Add(unit.Barcode.Trim());
                if (unit.AdditionalBarcodes != null)
                {
                    foreach (var extra in unit.AdditionalBarcodes)
                    {
                        if (!string.IsNullOrWhiteSpace(extra))
                            set.Add(extra.Trim());
                    }
                }
                return set;
            }

            // Builds the report row for a skipped input. The first unit is the one with Quantity 1
            // and the second is the first with Quantity above 1. A row with no such unit gets null
            // name and barcode fields for it.
            static SkippedImportRowModel BuildSkippedRow(ImportInputModel model, string reason)
            {
                var first = model.ItemMeagerUnit.FirstOrDefault(i => i.Quantity == 1);
                var second = model.ItemMeagerUnit.FirstOrDefault(i => i.Quantity > 1);
                return new SkippedImportRowModel
                {
                    RowNumber = model.Index,
                    Name = model.Name,
                    CategoryName = model.CategoryName,
                    ItemNumber = model.ItemNumber,
                    FirstMeasureUnit = first?.MeasureUnitName,
                    FirstBarcode = first?.Barcode,
                    SecondMeasureUnit = second?.MeasureUnitName,
                    SecondBarcode = second?.Barcode,
                    Reason = reason
                };
            }

            foreach (var model in inputModels)
            {
                var currentName = model.Name?.Trim() ?? string.Empty;
                // HashSet.Add returns false when the name is already present, which marks the row
                // as a duplicate.
                if (!seenNames.Add(currentName))
                {
                    output.SkippedDuplicateName++;
                    output.SkippedRows.Add(BuildSkippedRow(model, "اسم صنف مكرر بين الصفوف"));
                    continue;
                }

                // Units are picked by quantity, not by list position, and the names are compared
                // with exact, case-sensitive ==. If neither a Quantity 1 nor a Quantity above 1
                // unit exists, both names are null and equal, so the row is skipped here.
                if (model.ItemMeagerUnit.Count > 1)
                {
                    var firstNameUnit = model.ItemMeagerUnit.FirstOrDefault(i => i.Quantity == 1)?.MeasureUnitName;
                    var secondNameUnit = model.ItemMeagerUnit.FirstOrDefault(i => i.Quantity > 1)?.MeasureUnitName;
                    if (firstNameUnit == secondNameUnit)
                    {
                        output.SkippedDuplicateMeasureUnit++;
                        output.SkippedRows.Add(BuildSkippedRow(model, "وحدتا قياس بنفس الاسم في نفس الصنف"));
                        continue;
                    }
                }

                // Only runs when both the Quantity 1 unit and a larger unit exist. For example,
                // {"A1","B7"} and {"b7"} overlap under the case-insensitive sets, so the row is
                // skipped.
                if (model.ItemMeagerUnit.Count > 1)
                {
                    var firstUnit = model.ItemMeagerUnit.FirstOrDefault(i => i.Quantity == 1);
                    var secondUnit = model.ItemMeagerUnit.FirstOrDefault(i => i.Quantity > 1);
                    if (firstUnit != null && secondUnit != null)
                    {
                        var firstBarcodes = CollectImportBarcodes(firstUnit);
                        var secondBarcodes = CollectImportBarcodes(secondUnit);
                        if (firstBarcodes.Overlaps(secondBarcodes))
                        {
                            output.SkippedDuplicateBarcodeWithinItem++;
                            output.SkippedRows.Add(BuildSkippedRow(model, "وحدتا قياس بنفس الباركود في نفس الصنف"));
                            continue;
                        }
                    }
                }
                // The default category is filled in before validation, so validation sees a
                // category name on rows that left it blank.
                if (string.IsNullOrWhiteSpace(model.CategoryName))
                {
                    model.CategoryName = defaultCategoryName;
                }

                // This overload takes only the model, so row validation adds no permission check
                // beyond the AddItem check at the top.
                if (!await _validation.IsCorrectAsync(model))
                {
                    output.SkippedValidationFailed++;
                    output.SkippedRows.Add(BuildSkippedRow(model, "فشل التحقق من صحة بيانات الصف"));
                    continue;
                }
                // Category names are matched case-insensitively by lowering both sides.
                if (!categories.Any(c => c.Name.ToLower() == model.CategoryName.ToLower()))
                {
                    output.SkippedCategoryNotFound++;
                    output.SkippedRows.Add(BuildSkippedRow(model, "اسم الفئة (Category) غير موجود في النظام: " + model.CategoryName));
                    continue;
                }
                var itemMeasureUnits = new List<ItemMeasureUnit>();
                foreach (var measureUnit in model.ItemMeagerUnit)
                {
                    // Units are matched by lowercased name. An unknown name creates a new
                    // MeasureUnit and adds it to the local list, so a later row with the same name
                    // reuses that instance instead of creating a second one.
                    var mesureUnitEntity = measureUnitList.Where(m => m.Name.ToLower() == measureUnit.MeasureUnitName.ToLower()).FirstOrDefault();
                    if (mesureUnitEntity == null)
                    {
                        mesureUnitEntity = new MeasureUnit(measureUnit.MeasureUnitName);
                        measureUnitList.Add(mesureUnitEntity);
                    }

                    // The main barcode becomes the default (true). Additional ones are added as
                    // non-default, skipping blanks and any value already in the list ignoring
                    // case.
                    var barcodeModels = new List<BarcodeModel>();
                    if (!string.IsNullOrWhiteSpace(measureUnit.Barcode))
                    {
                        barcodeModels.Add(new BarcodeModel(true, measureUnit.Barcode));
                    }

                    if (measureUnit.AdditionalBarcodes != null)
                    {
                        foreach (var extra in measureUnit.AdditionalBarcodes)
                        {
                            if (!string.IsNullOrWhiteSpace(extra) &&
                                !barcodeModels.Any(b => string.Equals(b.Value, extra, StringComparison.OrdinalIgnoreCase)))
                            {
                                barcodeModels.Add(new BarcodeModel(false, extra));
                            }
                        }
                    }

                    // With no barcodes, the overload that takes a single barcode string is used,
                    // with the blank or null main barcode. Otherwise the list overload receives
                    // the prepared BarcodeModels.
                    if (barcodeModels.Count == 0)
                    {
                        itemMeasureUnits.Add(new ItemMeasureUnit(measureUnit.Quantity, measureUnit.Price, measureUnit.SecondPrice, measureUnit.ThirdPrice, mesureUnitEntity, measureUnit.Barcode, true, measureUnit.LastPurchasePrice));
                    }
                    else
                    {
                        itemMeasureUnits.Add(new ItemMeasureUnit(measureUnit.Quantity, measureUnit.Price, measureUnit.SecondPrice, measureUnit.ThirdPrice, mesureUnitEntity, barcodeModels, true, measureUnit.LastPurchasePrice));
                    }
                }

                // Only rows with a number of zero or less are numbered here. For example, with
                // NextItemNumber 50, rows numbered 0, 12 and -1 end up as 50, 12 and 51.
                if (model.ItemNumber <= 0)
                {
                    model.ItemNumber = NextItemNumber++;
                }

                // Imported items get no image, an alarm-day value of 10, false for the three
                // flags, and no locker or origin number. The size level is Onelevel for exactly
                // one unit and Towlevel for any other count. The category is found again by
                // lowercased name.
                items.Add(new Core.Entities.ItemComponent.Item(model.Name, model.Name, model.Country,
                    model.Weightbox, model.Boxescontainer20, model.Boxescontainer40,
                    null, model.Tariff, model.MinimumQuantity,
                    model.BoxesBalaita, itemMeasureUnits, categories.Where(c => c.Name.ToLower() == model.CategoryName.ToLower()).FirstOrDefault(), model.ItemNumber, 10,
                    itemMeasureUnits.Count == 1 ? SizeLevel.Onelevel : SizeLevel.Towlevel, false, false, false
                    , null
                    , null
                    , ItemColor.None
                    , ItemSize.None, ItemType.None,
                    IxdaLor.ERP.Core.Models.Enum.ItemStatus.RawMaterial));

                // Counts rows that became items, so it ends equal to items.Count.
                ValidObjecCount++;

            }
            // When every row was skipped, nothing is added or committed. The output is still
            // returned through SuccessCreate, with CountRow 0 and the skip details.
            if (items.Count() > 0)
            {
                await UnitOfWork.Item.AddRangeAsync(items);
                foreach (var item in items)
                {
                    await item.ToCreatedDto().PersistAsync(item.Id, 1, CurrentUser, UnitOfWork);
                    item.SetSequence(1);
                }
                await UnitOfWork.CompleteAsync();
            }
            output.CountRow = ValidObjecCount;
            return Response.SuccessCreate(output);
        }
        /// <summary>
        /// Virtual edit with two modes chosen by model.IsMovement. When true, a new unit list is
        /// built and passed to the Modify overload that takes units and Sizelevel. When false, the
        /// existing ItemMeasureUnit rows are changed in place by their Id, and the overload without
        /// units is used.
        /// </summary>
        public virtual async Task<Response<ExtendOutputModel>> EditAsync(Guid id, EditModel model)
        {
            if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditItem))
                return _validation.Response;
            var item = await UnitOfWork.Item.FindAsync(id, true);
            if (item == null)
                return Response.Fail<ExtendOutputModel>(ResponseState.NotFound, Messages.ItemNotFound);
            // The old name is kept both for the updated DTO and to decide after saving whether
            // inventory rows need their name resynced.
            var oldName = item.Name;
            var itemMeasureUnits = new List<ItemMeasureUnit>();
            // Checks the raw barcode strings of the first two input units with case-sensitive ==.
            // Equal values fail with Conflict unless both are blank.
            if (model.ItemMeasureUnits.Count > 1)
                if (model.ItemMeasureUnits[0].Barcode == model.ItemMeasureUnits[1].Barcode)
                {
                    if (!string.IsNullOrWhiteSpace(model.ItemMeasureUnits[0].Barcode) ||
                        !string.IsNullOrWhiteSpace(model.ItemMeasureUnits[1].Barcode))
                        return Response.Fail<ExtendOutputModel>(ResponseState.Conflict, Messages.ChengeBarcode);
                }
            foreach (var itemMeasureUnit in model.ItemMeasureUnits)
            {
                // The MeasureUnit must exist in both modes, even though only the IsMovement branch
                // uses it.
                var measureUnit = await UnitOfWork.MeasureUnit.FindAsync(itemMeasureUnit.MeasureUnitId);
                // Looked up in both modes, but only required and used when IsMovement is false.
                var findItemMeasureUnit = await UnitOfWork.ItemMeasureUnit.FindAsync(itemMeasureUnit.Id, true);
                if (measureUnit == null)
                    return Response.Fail<ExtendOutputModel>(ResponseState.NotFound, Messages.Measureunitnotfound);
                if (model.IsMovement)
                {
                    itemMeasureUnits.Add(new ItemMeasureUnit(itemMeasureUnit.Quantity, itemMeasureUnit.Price, itemMeasureUnit.SecondPrice, itemMeasureUnit.ThirdPrice, measureUnit, itemMeasureUnit.Barcode, true));
                }
                else
                {
                    if (findItemMeasureUnit == null)
                        return Response.Fail<ExtendOutputModel>(ResponseState.NotFound, Messages.Measureunitnotfound);
                    // Changes the existing unit's barcode and prices in place; its quantity and
                    // measure unit are not passed.
                    findItemMeasureUnit.Modify(itemMeasureUnit.Barcode, itemMeasureUnit.Price, itemMeasureUnit.SecondPrice, itemMeasureUnit.ThirdPrice);
                }
            }
            // The new list is only filled when IsMovement is true, so this duplicate-unit check
            // has no effect in the in-place mode.
            if (itemMeasureUnits.Count > 1)
                if (itemMeasureUnits[0].MeasureUnit == itemMeasureUnits[1].MeasureUnit)
                {
                    return Response.Fail<ExtendOutputModel>(ResponseState.Conflict, Messages.ChengeMeasureunit);
                }

            // The category is checked after the units. In the in-place mode, units may already
            // have been modified in memory when this returns NotFound, but nothing has been
            // committed.
            var category = await UnitOfWork.Category.FindAsync(model.CategoryId);
            if (category == null)
                return Response.Fail<ExtendOutputModel>(ResponseState.NotFound, Messages.CategoryNotFound);

            var locker = await UnitOfWork.Lockers.FindAsync(model.LockerId);
            var OrigenNumber = await UnitOfWork.OrigenNumbers.FindAsync(model.OrigenNumberId);

            if (model.IsMovement)
            {
                item.Modify(model.Name, model.Country, model.Weightbox, model.Boxescontainer20, model.Boxescontainer40, model.Image, model.Tariff, model.MinimumQuantity,
                    model.BoxesBalaita, itemMeasureUnits, category, model.ItemNumber, model.Sizelevel, model.NumberAlarmDays, model.AlertInPurchase, model.IsSizing, model.AlertInSales, locker, OrigenNumber
                , IxdaLor.ERP.Core.Models.Enum.ItemStatus.RawMaterial);
            }
            else
            {
                item.Modify(model.Name, model.Country, model.Weightbox, model.Boxescontainer20, model.Boxescontainer40, model.Image, model.Tariff, model.MinimumQuantity,
                    model.BoxesBalaita, category, model.ItemNumber, model.NumberAlarmDays, model.AlertInPurchase, model.IsSizing, model.AlertInSales, locker, OrigenNumber
                , IxdaLor.ERP.Core.Models.Enum.ItemStatus.RawMaterial);
            }
            // The next sequence number is taken from the item, and the DTO is persisted before
            // CompleteAsync, so it is committed together with the edit.
            await item.ToUpdatedDto(oldName).PersistAsync(item.Id, item.NextSequence(), CurrentUser, UnitOfWork);
            await UnitOfWork.CompleteAsync();
            // Runs after CompleteAsync. A failure in the resync, which the empty catch swallows,
            // leaves the saved edit in place, and the name check is ordinal, so a change in case
            // alone triggers it.
            if (!string.Equals(oldName, item.Name, StringComparison.Ordinal))
            {
                // Historical inventory detail rows still hold the old item name.
                try { await UnitOfWork.InventoryDetails.ResyncItemNamesAsync(item.Id); }
                catch { /* best-effort */ }
            }
            return Response.SuccessEdit(item.ToModelExtend());
        }
        /// <summary>
        /// An item with movements is only marked deleted through item.Delete(). An item without
        /// movements is removed from the repository. Both paths persist a deleted DTO with the next
        /// sequence before committing.
        /// </summary>
        public virtual async Task<Response<byte[]>> DeleteAsync(Guid itemId)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.DeleteItem))
                return _validation.Response;
            var item = await UnitOfWork.Item.FindAsync(itemId, true);
            if (item == null)
                return Response.Fail<byte[]>(ResponseState.NotFound, Messages.ItemNotFound);
            if (await UnitOfWork.ItemMovements.IsItemHasMovementAsync(item.Id))
            {
                item.Delete();
            }
            else
            {
                await UnitOfWork.Item.RemoveAsync(item);
            }
            await item.ToDeletedDto().PersistAsync(item.Id, item.NextSequence(), CurrentUser, UnitOfWork);
            await UnitOfWork.CompleteAsync();

            // The deleted item's Image is returned as the response data.
            return Response.SuccessDelete(item.Image);
        }
        public virtual async Task<Response<ExtendOutputModel>> FindAsync(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewItem))
                return _validation.Response;

            var item = await UnitOfWork.Item.FindAsync(id, true);
            if (item == null)
                return Response.Fail<ExtendOutputModel>(ResponseState.NotFound, Messages.ItemNotFound);

            return Response.Success(item.ToModelExtend());
        }
        /// <summary>
        /// Returns the ItemMeasureUnit entity itself rather than a mapped model. A missing unit
        /// reports Messages.ItemNotFound.
        /// </summary>
        public async Task<Response<ItemMeasureUnit>> GetItemMeasureUnitAsync(Guid itemMeasureUnitId)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewItem))
                return _validation.Response;
            var item = await UnitOfWork.ItemMeasureUnit.FindAsync(itemMeasureUnitId, true);
            if (item == null)
                return Response.Fail<ItemMeasureUnit>(ResponseState.NotFound, Messages.ItemNotFound);
            return Response.Success(item);
        }
        /// <summary>
        /// barcodeIds and barcodeValues are parallel lists, where Guid.Empty marks a new barcode.
        /// The steps run in order: drop stored barcodes whose id is absent, clear every default,
        /// update or add values, choose the default, then make sure one default exists. For
        /// example, with stored X:"111" and Y:"222", ids [X, Empty], values ["111","333"] and
        /// default value "333": Y is removed, "333" is added, and the new barcode becomes the
        /// default.
        /// </summary>
        public async Task<Response> UpdateItemMeasureUnitBarcodesAsync(Guid itemMeasureUnitId, List<Guid> barcodeIds, List<string> barcodeValues, Guid defaultBarcodeId, string? defaultBarcodeValue = null)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.EditItem))
                return _validation.Response;

            // Mismatched lengths would misalign ids with values, so the request is rejected before
            // anything is loaded.
            if (barcodeIds == null || barcodeValues == null || barcodeIds.Count != barcodeValues.Count)
                return Response.Fail(ResponseState.Conflict, "قائمة المعرفات والقيم غير متطابقة");


            var item = await UnitOfWork.ItemMeasureUnit.FindAsync(itemMeasureUnitId, true);
            if (item == null)
                return Response.Fail(ResponseState.NotFound, Messages.ItemNotFound);

            // Remove deleted barcodes
            foreach (var b in item.BarcodesV2.ToList().Where(b => !barcodeIds.Contains(b.Id)))
            {
                item.BarcodesV2.Remove(b);
            }

            // Reset all defaults
            foreach (var barcode in item.BarcodesV2)
            {
                barcode.SetDefault(false);
            }

            // Update existing and add new barcodes
            for (int i = 0; i < barcodeIds.Count; i++)
            {
                var barcodeId = barcodeIds[i];
                var barcodeValue = barcodeValues[i];

                // An id that is neither stored on this unit nor Guid.Empty matches no branch and
                // is ignored.
                var barcode = item.BarcodesV2.FirstOrDefault(b => b.Id == barcodeId);
                if (barcode != null)
                {
                    // Update existing
                    if (barcode.Value != barcodeValue)
                    {
                        // Only a changed value is written back.
                        barcode.UpdateValue(barcodeValue);
                    }
                }
                else if (barcodeId == Guid.Empty)
                {
                    // Insert new
                    item.BarcodesV2.Add(new Barcode(item.Id, barcodeValue, false));
                }
            }

            // Set default by ID, then by value, else fall back to the first
            if (defaultBarcodeId != Guid.Empty)
            {
                // If defaultBarcodeId names no barcode on this unit, nothing is set here, and the
                // safeguard below falls back to the first barcode.
                var defaultBarcode = item.BarcodesV2.FirstOrDefault(b => b.Id == defaultBarcodeId);
                defaultBarcode?.SetDefault(true);
            }
            else if (!string.IsNullOrWhiteSpace(defaultBarcodeValue))
            {
                // A barcode added in this call cannot be named through defaultBarcodeId, because
                // the caller sent Guid.Empty for it. Its value, compared case-sensitively, is the
                // way to make it default.
                var defaultBarcode = item.BarcodesV2.FirstOrDefault(b => b.Value == defaultBarcodeValue);
                defaultBarcode?.SetDefault(true);
            }
            else if (item.BarcodesV2.Any())
            {
                // Fallback: first barcode becomes default
                item.BarcodesV2.First().SetDefault(true);
            }

            // Safeguard: ensure one barcode is default when barcodes exist
            if (item.BarcodesV2.Any() && !item.BarcodesV2.Any(b => b.IsDefault))
            {
                // Also covers an id or value that matched nothing, so a unit with barcodes ends
                // with at least one default.
                item.BarcodesV2.First().SetDefault(true);
            }

            // The owning item is found through item.ItemId. If found, an updated DTO is recorded
            // for it, passing its current name as the old name.
            var parentItem = await UnitOfWork.Item.FindAsync(item.ItemId, true);
            if (parentItem != null)
            {
                await parentItem.ToUpdatedDto(parentItem.Name).PersistAsync(parentItem.Id, parentItem.NextSequence(), CurrentUser, UnitOfWork);
            }

            // Barcode changes and the owner's DTO are committed together. A missing owning item
            // does not stop the save.
            await UnitOfWork.CompleteAsync();
            return Response.SuccessCreate();
        }
        /// <summary>
        /// Loads all non-deleted items, then runs the ToModels mapping on the thread pool through
        /// Task.Run and awaits it.
        /// </summary>
        public async Task<Response<ExportOutputModel>> ExportAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewItem))
                return _validation.Response;
            var items = await UnitOfWork.Item.GetAllItemAsync(AsItem.IgnoreDeleted);
            var allItems = items;
            var output = new ExportOutputModel
            {
                OutputModel = await Task.Run(() =>
                {
                    return allItems.ToModels().ToList();
                })
            };
            return Response.Success(output);
        }
        public async Task<Response<BarcodOutputWPriceModel>> GetBarcodeAsync(Guid id)
        {
            var entityItem = await UnitOfWork.Item.FindAsync(id, true);
            // Maps the loaded item with ToBarcodeModelWithPrice.
            return Response.Success(entityItem.ToBarcodeModelWithPrice());
        }
        /// <summary>
        /// Gated by AddPurchaseInvoice rather than an item permission. The repository projects
        /// straight to PurchaseItemModel, and a null result becomes NotFound.
        /// </summary>
        public async Task<Response<PurchaseItemModel>> GetItemByBarCodeAsync(string itemBarcode)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddPurchaseInvoice))
                return _validation.Response;
            var item = await UnitOfWork.Item.GetItemByBarCodeAsync(itemBarcode, AsItem.PurchaseItemModel);
            if (item == null)
                return Response.Fail<PurchaseItemModel>(ResponseState.NotFound, Messages.ItemNotFound);
            return Response.Success(item);
        }
        /// <summary>
        /// Returns every match for the barcode as key/value pairs. No match gives a successful
        /// empty list.
        /// </summary>
        public async Task<Response<List<IxdaLor.ERP.Core.Shared.KeyValuePair>>> GetItemsByBarCodeAsync(string itemBarcode)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddPurchaseInvoice))
                return _validation.Response;
            var items = await UnitOfWork.Item.GetItemsByBarCodeAsync(itemBarcode);
            return Response.Success(items.ToList());
        }
        /// <summary>
        /// Gated by AddItem. The repository's true or false is passed back as a successful response
        /// either way.
        /// </summary>
        public async Task<Response<bool>> IsBarcodeExistAsync(string itemBarcode)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddItem))
                return _validation.Response;
            var response = await UnitOfWork.Item.IsBarcodeExistAsync(itemBarcode);
            return Response.Success(response);

        }
        /// <summary>
        /// Looks up a parent category by a third-level category name and returns the repository
        /// result as is.
        /// </summary>
        public async Task<Response<CategoryInItemPurchaseListModle>> GetParntCategoryAsync(string thirdName)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddItem))
                return _validation.Response;
            var category = await UnitOfWork.Category.GetParntCategoryByNameAsync(thirdName);
            return Response.Success(category);
        }
        /// <summary>
        /// Searches lockers by the given text and returns them as key/value pairs.
        /// </summary>
        public async Task<Response<List<IxdaLor.ERP.Core.Shared.KeyValuePair>>> FilterLockerAsync(string lockerSeacrchValue)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddItem))
                return _validation.Response;
            var locker = await UnitOfWork.Lockers.GetAsync(lockerSeacrchValue);
            return Response.Success(locker.ToListKeyPair());
        }
        /// <summary>
        /// Searches origin numbers by the given text and returns them as key/value pairs.
        /// </summary>
        public async Task<Response<List<IxdaLor.ERP.Core.Shared.KeyValuePair>>> FilterOrigenNumberAsync(string OrigenNumberSeacrchValue)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddItem))
                return _validation.Response;
            var response = await UnitOfWork.OrigenNumbers.GetAsync(OrigenNumberSeacrchValue);
            return Response.Success(response.ToListKeyPair());
        }
        /// <summary>
        /// Sets a piece and/or box barcode on an item's units. A first pass checks every target for
        /// conflicts before the second pass changes anything, so a conflict leaves all units
        /// untouched. If nothing changes, the call returns without persisting or committing.
        /// </summary>
        public async Task<Response> CreateNewBarcodeAsync(Guid id, string newPieceBarcode, string newBoxBarcode)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.EditItem))
                return _validation.Response;

            var item = await UnitOfWork.Item.FindAsync(id, true);
            if (item == null)
                return Response.Fail(ResponseState.NotFound, Messages.ItemNotFound);

            // Both inputs are trimmed. A null input stays null.
            var pieceBarcode = newPieceBarcode?.Trim();
            var boxBarcode = newBoxBarcode?.Trim();
            // At least one of the two must be non-blank.
            if (string.IsNullOrWhiteSpace(pieceBarcode) && string.IsNullOrWhiteSpace(boxBarcode))
                return Response.Fail(ResponseState.Conflict, "أدخل باركوداً واحداً على الأقل");

            // An item with more than one unit is treated as two-level, with a piece unit and a box
            // unit.
            var isTwoLevels = item.ItemMeasureUnits.Count > 1;

            // On a two-level item the piece and box barcodes must differ, ignoring case. For
            // example, "A1" and "a1" fail with Conflict.
            if (isTwoLevels && string.Equals(pieceBarcode, boxBarcode, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(pieceBarcode))
                return Response.Fail(ResponseState.Conflict, Messages.ChengeBarcode);

            var oldName = item.Name;

            var itemMeasureUnits = new List<ItemMeasureUnit>();
            // Each unit is fetched again through the ItemMeasureUnit repository using the ids from
            // item.ItemMeasureUnits. Ids it cannot find are dropped from the working list.
            foreach (var itemMeasureUnitId in item.ItemMeasureUnits.Select(u => u.Id).ToList())
            {
                var itemMeasureUnit = await UnitOfWork.ItemMeasureUnit.FindAsync(itemMeasureUnitId, true);
                if (itemMeasureUnit != null)
                    itemMeasureUnits.Add(itemMeasureUnit);
            }

            // A unit whose target barcode is blank is skipped in both passes.
            foreach (var itemMeasureUnit in itemMeasureUnits)
            {
                var barcode = GetUnitBarcode(itemMeasureUnit, isTwoLevels, pieceBarcode, boxBarcode);
                if (string.IsNullOrWhiteSpace(barcode))
                    continue;

                // A conflict is another unit of the same item that already holds the target
                // barcode. For example, setting piece "A1" while the box unit holds "a1" fails.
                var duplicateBarcode = itemMeasureUnits.Any(u =>
                    u.Id != itemMeasureUnit.Id &&
                    u.BarcodesV2.Any(b => IsSameBarcode(b, barcode)));

                if (duplicateBarcode)
                    return Response.Fail(ResponseState.Conflict, Messages.ChengeBarcode);
            }

            var barcodeUpdated = false;
            foreach (var itemMeasureUnit in itemMeasureUnits)
            {
                var barcode = GetUnitBarcode(itemMeasureUnit, isTwoLevels, pieceBarcode, boxBarcode);
                if (string.IsNullOrWhiteSpace(barcode))
                    continue;

                // When the unit lacks the value, Modify(barcode, true) adds it. When the unit
                // already has it, only the default flags may change.
                var existingBarcode = itemMeasureUnit.BarcodesV2.FirstOrDefault(b => IsSameBarcode(b, barcode));
                if (existingBarcode == null)
                {
                    itemMeasureUnit.Modify(barcode, true);
                    barcodeUpdated = true;
                    continue;
                }

                // Re-marks the defaults when the existing barcode is not the default, or when more
                // than one default is set. For example, an existing barcode that is already the
                // only default leaves barcodeUpdated false.
                if (!existingBarcode.IsDefault || itemMeasureUnit.BarcodesV2.Count(b => b.IsDefault) > 1)
                {
                    foreach (var barcodeItem in itemMeasureUnit.BarcodesV2)
                        barcodeItem.SetDefault(false);

                    existingBarcode.SetDefault(true);
                    barcodeUpdated = true;
                }
            }

            // With nothing changed, no DTO is persisted and the sequence is not advanced.
            if (!barcodeUpdated)
                return Response.SuccessEdit(item.ToModelExtend());

            await item.ToUpdatedDto(oldName).PersistAsync(item.Id, item.NextSequence(), CurrentUser, UnitOfWork);
            await UnitOfWork.CompleteAsync();
            // The same post-save, best-effort name resync as in EditAsync.
            if (!string.Equals(oldName, item.Name, StringComparison.Ordinal))
            {
                try { await UnitOfWork.InventoryDetails.ResyncItemNamesAsync(item.Id); }
                catch { /* best-effort */ }
            }
            return Response.SuccessEdit(item.ToModelExtend());
        }
        /// <summary>
        /// On a two-level item, a unit with Quantity 1 or less gets the piece barcode and any
        /// larger unit gets the box barcode. For example, units of 1 and 12 with "P" and "B" get
        /// "P" and "B". On a single-level item the piece barcode is used if it is non-blank,
        /// otherwise the box barcode.
        /// </summary>
        private static string? GetUnitBarcode(ItemMeasureUnit itemMeasureUnit, bool isTwoLevels, string? pieceBarcode, string? boxBarcode)
        {
            if (isTwoLevels)
                return itemMeasureUnit.Quantity <= 1 ? pieceBarcode : boxBarcode;

            return !string.IsNullOrWhiteSpace(pieceBarcode) ? pieceBarcode : boxBarcode;
        }
        private static bool IsSameBarcode(Barcode barcode, string value)
        {
            // The stored value is trimmed and compared ignoring case; callers pass an already
            // trimmed value. A null stored value never matches a non-blank value.
            return string.Equals(barcode.Value?.Trim(), value, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Returns the barcodes of an item's units as read by the repository, or a successful empty
        /// list when there are none.
        /// </summary>
        public async Task<Response<List<ItemMeasureUnitBarcodsModel>>> GetItemBarcodesAsync(Guid itemId)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewItem))
                return _validation.Response;

            var barcodes = await UnitOfWork.ItemMeasureUnit.GetBarcodsByItemIdAsync(itemId);
            return Response.Success(barcodes.ToList());
        }

    }
}
