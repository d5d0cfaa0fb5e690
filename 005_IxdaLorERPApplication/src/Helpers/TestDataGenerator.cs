/*
 * Generates bulk test items and their inventory shipment records, timing each stage.
 * GenerateTestDataAsync first checks that a category, a measure unit and a default inventory
 * exist. It then works through the requested item count in blocks of 200: it builds items with
 * randomized names and prices on the calling thread, commits them, and then fans out over up to
 * six workers. Each worker calls CreateInventoryDetailsForItem per item, and the results are
 * gathered in a concurrent bag and committed in sub-batches. Timings add up across blocks and end
 * in a console report and progress-callback messages. Any exception ends the run with a failed
 * response, while blocks committed earlier stay saved.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Shared;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace IxdaLor.ERP.Application.Helpers
{
    /// <summary>
    /// مولد البيانات التجريبية المحسن لاختبار الأداء
    /// </summary>
    public class TestDataGenerator
    {
        /// <summary>
        /// Taken from the application parameters at construction; every repository read,
        /// AddRangeAsync and CompleteAsync in the generation run goes through this one unit of
        /// work.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// Copied from the current user at construction.
        /// </summary>
        private readonly Guid _userId;

        // Pre-allocated arrays for better performance
        private static readonly string[] ItemNamePrefixes = { "منتج", "سلعة", "مادة", "بضاعة", "مستلزم", "أداة", "جهاز", "آلة", "معدات", "أدوات", "مستحضر", "مستحضرات", "مستورد", "محلي", "صناعي", "طبيعي", "عضوي", "تقليدي", "حديث", "متطور" };
        /// <summary>
        /// The prefix, middle, suffix and English word pools are each picked from independently for
        /// every item name. With 20 × 20 × 20 × 30 combinations, names repeat, so the trailing item
        /// number is what keeps each name distinct.
        /// </summary>
        private static readonly string[] ItemNameMiddle = { "تجريبي", "اختباري", "تجاري", "استهلاكي", "صناعي", "زراعي", "طبي", "غذائي", "منزلي", "مكتبي", "تعليمي", "رياضي", "ترفيهي", "ثقافي", "فني", "إلكتروني", "رقمي", "ذكي", "متقدم", "احترافي" };
        private static readonly string[] ItemNameSuffixes = { "عالية الجودة", "ممتاز", "فاخر", "مميز", "خاص", "احترافي", "متطور", "حديث", "تقليدي", "أصلي", "مستورد", "محلي الصنع", "معتمد", "موثوق", "آمن", "صحي", "طبيعي", "عضوي", "مستدام", "صديق للبيئة" };
        private static readonly string[] EnglishWords = { "Premium", "Pro", "Elite", "Standard", "Basic", "Advanced", "Ultra", "Super", "Max", "Plus", "Gold", "Silver", "Platinum", "Diamond", "Classic", "Modern", "Smart", "Digital", "Tech", "Express", "Professional", "Commercial", "Industrial", "Retail", "Wholesale", "Original", "Genuine", "Authentic", "Certified", "Approved" };
        /// <summary>
        /// Each pattern is filled by string.Format with a random number in 1000–99998. For example,
        /// index 6 with 4521 gives "SKU-4521".
        /// </summary>
        private static readonly string[] NumberFormats = { "MOD-{0}", "SER-{0}", "REF-{0}", "ID-{0}", "NO-{0}", "CODE-{0}", "SKU-{0}", "ART-{0}", "PRD-{0}", "ITM-{0}" };

        /// <summary>
        /// Reads the unit of work and the current user's id once, so parameters.CurrentUser must be
        /// non-null when the generator is built.
        /// </summary>
        public TestDataGenerator(ApplicationParameters parameters)
        {
            _unitOfWork = parameters.UnitOfWork;
            _userId = parameters.CurrentUser.Id;
        }

        /// <summary>
        /// تطبيق تحسينات سريعة بدون SQL
        /// </summary>
        private async Task ApplyPerformanceOptimizations()
        {
            // Runs before any data is loaded. A blocking full garbage collection is forced, then
            // the method waits for finalizers so that objects with finalizers are also cleared
            // before timing starts.
            Console.WriteLine("[PERF] تطبيق تحسينات الأداء الأساسية");
            
            // تنظيف الذاكرة لتحسين الأداء
            GC.Collect();
            // Must follow GC.Collect: finalizers queued by that collection run here, and the
            // memory they release can only be reclaimed by a later collection.
            GC.WaitForPendingFinalizers();
            Console.WriteLine("[PERF] تم تنظيف الذاكرة لتحسين الأداء");
        }

        /// <summary>
        /// دالة مساعدة لإنشاء الشحنات بشكل محسن
        /// </summary>
        private InventoryDetail[] CreateInventoryDetailsForItem(Item item, Inventory inventory, int shipmentsPerItem)
        {
            // Builds shipmentsPerItem shipment records for one item without touching the database,
            // and is called concurrently from the parallel loop in GenerateTestDataAsync. The
            // array has exactly shipmentsPerItem slots, and each slot is filled in order.
            var detailsArray = new InventoryDetail[shipmentsPerItem];
            
            // إنشاء generator جديد لكل دفعة لتجنب التداخل
            var localRandom = new Random(Guid.NewGuid().GetHashCode() ^ Environment.TickCount);
            
            // إنشاء buffers للأرقام العشوائية المسبقة
            var localRandomDoubles = new double[Math.Min(shipmentsPerItem * 6, 10000)];
            // Both buffers are capped. For example, 200 shipments give 1200 doubles and 800 ints,
            // while 5000 shipments hit the caps of 10000 and 8000. Each shipment can read up to
            // five doubles and six ints, so the indexes are always taken modulo the length and
            // wrap around to reuse earlier values.
            var localRandomInts = new int[Math.Min(shipmentsPerItem * 4, 8000)];
            
            // ملء الـ buffers بالأرقام العشوائية
            for (int i = 0; i < localRandomDoubles.Length; i++)
            {
                // NextDouble yields values in [0, 1), which the thresholds and scaling below rely
                // on.
                localRandomDoubles[i] = localRandom.NextDouble();
            }
            
            for (int i = 0; i < localRandomInts.Length; i++)
            {
                // Next(100) yields 0–99, so a test like "< 30" is true for 30 of the 100 possible
                // values.
                localRandomInts[i] = localRandom.Next(100);
            }
            
            // These cursors only move forward. Each draw reads the current slot and then advances,
            // so the order of the reads below decides which buffered value feeds which field.
            int doublesIndex = 0;
            int intsIndex = 0;
            
            // The C# ternary evaluates its condition first and then only one branch. The first
            // double picks the range and the next double sets the amount: for example 0.3 then 0.2
            // gives 0.2 × 500 + 1 = 101, and 0.7 then 0.2 gives 0.2 × 5000 + 500 = 1500.
            for (int j = 0; j < shipmentsPerItem; j++)
            {
                // استخدام الأرقام العشوائية المسبقة
                var quantityPurchases = localRandomDoubles[doublesIndex++ % localRandomDoubles.Length] < 0.5 ? 
                    (decimal)(localRandomDoubles[doublesIndex++ % localRandomDoubles.Length] * 500 + 1) :
                    (decimal)(localRandomDoubles[doublesIndex++ % localRandomDoubles.Length] * 5000 + 500);
                
                // Purchase price falls in [10, 510); for example 0.5 gives 260.
                var purchasePrice = (decimal)(localRandomDoubles[doublesIndex++ % localRandomDoubles.Length] * 500 + 10);
                // When the int is below 30, one more double gives a scrap amount in [0, 50).
                // Otherwise scrap is zero and no double is consumed, which shifts the later reads.
                var scrapQuantity = localRandomInts[intsIndex++ % localRandomInts.Length] < 30 ? 
                    (decimal)(localRandomDoubles[doublesIndex++ % localRandomDoubles.Length] * 50) :
                    0m;
                // An int of 20 or more leaves the expiry null. Below 20, a third int read sets the
                // offset: for example 73 % 365 = 73 days after now. Because the buffered ints are
                // below 100, the offset never reaches 100 days.
                var expirationDate = localRandomInts[intsIndex++ % localRandomInts.Length] >= 20 ? (DateTime?)null : DateTime.Now.AddDays(localRandomInts[intsIndex++ % localRandomInts.Length] % 365);
                var itemState = localRandomInts[intsIndex++ % localRandomInts.Length] < 90 ? ItemState.Available : ItemState.Available;
                // Below 40, a double scaled by 25 gives a discount in [0, 25); otherwise the value
                // is zero.
                var salesDiscount = localRandomInts[intsIndex++ % localRandomInts.Length] < 40 ? 
                    (decimal)(localRandomDoubles[doublesIndex++ % localRandomDoubles.Length] * 25) :
                    0m;

                // Every record points at the same shared inventory object and at the item's Id.
                // Scrap and the last argument are passed by position, so reordering the
                // constructor parameters would silently change what they mean.
                detailsArray[j] = new InventoryDetail(
                    inventory: inventory,
                    itemId: item.Id,
                    availableQuantity: quantityPurchases,
                    purchasePrice: purchasePrice,
                    scrapQuantity,
                    itemExpiryDate: expirationDate,
                    state: itemState,
                    purchaseOutReduction: salesDiscount,
                    source: localRandomInts[intsIndex++ % localRandomInts.Length] < 85 ? InventorySource.Purchase : InventorySource.Purchase,
                    null
                );
            }

            // The array is returned to the parallel caller, which copies each element into the
            // shared bag.
            return detailsArray;
        }

        /// <summary>
        /// Returns a success-create response after all blocks are committed. It returns NotFound if
        /// a prerequisite record is missing and BadRequest if anything throws. The progress
        /// callback may be null, and every message uses the ?. operator.
        /// </summary>
        public async Task<Response> GenerateTestDataAsync(int itemCount, int shipmentsPerItem = 200, Action<string> progressCallback = null)
        {
            // Runs for the whole call and is the denominator of every rate and percentage in the
            // final report.
            var totalStopwatch = Stopwatch.StartNew();
            // Reused for each stage: it is restarted and stopped around the lookup, item building,
            // item saving and shipment work.
            var stepStopwatch = new Stopwatch();

            // Clamps the shipment save sub-batch to 10000–50000 records. For example, 200
            // shipments per item gives 20000, 50 gives 5000 raised to 10000, and 1000 gives 100000
            // cut to 50000.
            int inventoryDetailsBatchSize = Math.Max(10000, Math.Min(50000, shipmentsPerItem * 100));

            try
            {
                // Caps the worker count for Parallel.ForEach and also sizes the partition ranges
                // below.
                const int ParallelDegree = 6; // زيادة عدد المهام المتوازية
                // Number of items built and committed together per outer block.
                const int DbBatchSize = 200;

                progressCallback?.Invoke("🚀 بدء عملية إنشاء البيانات التجريبية بسرعة محسنة...");
                progressCallback?.Invoke($"⚡ التوازي مفعل: {ParallelDegree} threads متزامنة");

                // تطبيق تحسينات الأداء الأساسية
                await ApplyPerformanceOptimizations();

                stepStopwatch.Restart();
                progressCallback?.Invoke("التحقق من البيانات الأساسية...");

                // Get the default category
                var categories = await _unitOfWork.Category.GetAllAsync().ConfigureAwait(false);
                // Looks first for a category with a fixed name among all categories, and only if
                // none matches looks one up by a fixed id.
                var category = categories.FirstOrDefault(c => c.Name == "فئة اختبارات الأداء")
                    ?? await _unitOfWork.Category.FindAsync(Guid.Parse("0dc0841c-21f4-488e-956c-08d86ef29889")).ConfigureAwait(false);

                // Without a category no item can be built, so the run stops before anything is
                // written.
                if (category == null)
                    return Response.Fail(ResponseState.NotFound, "الفئة الافتراضية غير موجودة");

                // Get the default measure unit ID first, then get the entity
                var measureUnitId = Guid.Parse("0dc5541c-96f4-488e-996c-08d89ef29810"); // Default measure unit ID
                // The same measure unit entity is shared by every generated item's measure-unit
                // entry.
                var measureUnit = await _unitOfWork.MeasureUnit.FindAsync(measureUnitId).ConfigureAwait(false);
                if (measureUnit == null)
                    return Response.Fail(ResponseState.NotFound, "وحدة القياس الافتراضية غير موجودة");

                // Get or validate default inventory
                progressCallback?.Invoke("البحث عن مخزن البيانات التجريبية...");
                // Every shipment record created later is attached to this single inventory.
                var inventory = await _unitOfWork.Inventory.GetDefaultInventoryAsync().ConfigureAwait(false);
                if (inventory == null)
                    return Response.Fail(ResponseState.NotFound, "المخزن الافتراضي غير موجود");

                // Get the last item number
                var lastItemNumber = await _unitOfWork.Item.GetLastItemNumberAsync().ConfigureAwait(false);
                stepStopwatch.Stop();
                Console.WriteLine($"[PERF] التحقق من البيانات الأساسية: {stepStopwatch.ElapsedMilliseconds} ms");

                // Create all items with unique numbers in batches
                var random = new Random();
                // Planned total used for progress text and rates, e.g. 1000 items × 200 = 200000
                // records.
                var totalInventoryDetails = itemCount * shipmentsPerItem;
                var processedInventoryDetails = 0;
                
                // Performance tracking
                var itemsCreationTime = TimeSpan.Zero;
                // Each of these spans accumulates one stage across all blocks, and the final
                // report reads them.
                var itemsSaveTime = TimeSpan.Zero;
                var inventoryDetailsCreationTime = TimeSpan.Zero;
                var inventoryDetailsSaveTime = TimeSpan.Zero;

                // Process items in smaller batches to avoid memory pressure
                for (int batchStart = 1; batchStart <= itemCount; batchStart += DbBatchSize)
                {
                    // Closes each block at the smaller of 200 items or the remaining count. For
                    // example, with 450 items the blocks are 1–200, 201–400 and 401–450.
                    var batchEnd = Math.Min(batchStart + DbBatchSize - 1, itemCount);
                    progressCallback?.Invoke($"جاري إنشاء الأصناف {batchStart}-{batchEnd} من {itemCount}...");

                    stepStopwatch.Restart();
                    // Create items for this batch
                    var items = new List<Item>();
                    // Runs on the calling thread only. The shared Random instance is not used by
                    // the parallel workers, which build their own.
                    for (int i = batchStart; i <= batchEnd; i++)
                    {
                        // Pre-increment, so with a last number of 500 the first item of the run
                        // gets 501.
                        var itemNumber = ++lastItemNumber;

                        // Generate unique and varied item name
                        var stringBuilder = new StringBuilder(100);
                        var formatIndex = random.Next(NumberFormats.Length);
                        var number = random.Next(1000, 99999);
                        // The random number part can repeat across items, so uniqueness comes from
                        // the item number appended at the end.
                        var numberPart = string.Format(NumberFormats[formatIndex], number);

                        stringBuilder.Append(ItemNamePrefixes[random.Next(ItemNamePrefixes.Length)])
                                    .Append(' ')
                                    .Append(ItemNameMiddle[random.Next(ItemNameMiddle.Length)])
                                    .Append(' ')
                                    .Append(ItemNameSuffixes[random.Next(ItemNameSuffixes.Length)])
                                    .Append(' ')
                                    .Append(EnglishWords[random.Next(EnglishWords.Length)])
                                    .Append(' ')
                                    .Append(numberPart)
                                    .Append(" رقم ")
                                    .Append(itemNumber);

                        var itemName = stringBuilder.ToString();

                        // Generate random prices
                        var purchasePrice = (decimal)(random.NextDouble() * 990 + 10);
                        // Wholesale is 1.0–1.3 times and retail 1.0–1.5 times the purchase price.
                        // The value passed as lastPurchasePrice is 0.7–1.1 times, so it can be
                        // below or above the purchase price.
                        var wholesalePrice = purchasePrice * (decimal)(1 + random.NextDouble() * 0.3);
                        var retailPrice = purchasePrice * (decimal)(1 + random.NextDouble() * 0.5);
                        var minimumPrice = purchasePrice * (decimal)(0.7 + random.NextDouble() * 0.4);

                        // Create item measure unit
                        var itemMeasureUnit = new ItemMeasureUnit(
                            random.Next(1, 11),
                            price: purchasePrice,
                            secondPrice: wholesalePrice,
                            thirdPrice: retailPrice,
                            measureUnit: measureUnit,
                            barcode: $"TEST{itemNumber:D10}",
                            true,
                            lastPurchasePrice: minimumPrice
                        );

                        // Create the item
                        var item = new Item(
                            name: itemName,
                            itemName,
                            random.Next(100) < 30 ? "ليبيا" : (random.Next(100) < 50 ? "مصر" : "تركيا"),
                            (float)(random.NextDouble() * 50),
                            random.Next(0, 100),
                            random.Next(0, 50),
                            image: null,
                            random.Next(100) < 50 ? $"TAR{random.Next(1000, 9999)}" : "",
                            random.Next(0, 100),
                            random.Next(0, 20),
                            new List<ItemMeasureUnit> { itemMeasureUnit },
                            category: category,
                            itemNumber: itemNumber,
                            random.Next(5, 30),
                            random.Next(100) < 80 ? Core.Models.Enum.SizeLevel.Onelevel : Core.Models.Enum.SizeLevel.Towlevel,
                            random.Next(100) < 30,
                            random.Next(100) < 20,
                            random.Next(100) < 25,
                            null,
                            null
                        );

                        // Each item carries exactly one measure-unit entry built in the step
                        // above.
                        items.Add(item);
                    }
                    stepStopwatch.Stop();
                    itemsCreationTime += stepStopwatch.Elapsed;
                    // Integer millisecond division. A block always holds at least one item, so the
                    // divisor is never zero.
                    Console.WriteLine($"[PERF] إنشاء {items.Count} صنف: {stepStopwatch.ElapsedMilliseconds} ms ({stepStopwatch.ElapsedMilliseconds / items.Count} ms/صنف)");

                    // Save items for this batch
                    stepStopwatch.Restart();
                    // Items are committed before their shipments are built, so the shipment
                    // records added later refer to Ids of items that are already stored.
                    await _unitOfWork.Item.AddRangeAsync(items).ConfigureAwait(false);
                    await _unitOfWork.CompleteAsync().ConfigureAwait(false);
                    stepStopwatch.Stop();
                    itemsSaveTime += stepStopwatch.Elapsed;
                    Console.WriteLine($"[PERF] حفظ {items.Count} صنف في قاعدة البيانات: {stepStopwatch.ElapsedMilliseconds} ms");

                    // Create inventory details in parallel for all items in this batch
                    progressCallback?.Invoke($"جاري إنشاء الشحنات بشكل متوازي للأصناف {batchStart}-{batchEnd}...");
                    stepStopwatch.Restart();

                    // Expected record count for this block, used only in the timing line. With
                    // shipmentsPerItem of zero, the division on the matching console line throws,
                    // and the catch turns that into a failed response.
                    var batchInventoryDetailsCount = items.Count * shipmentsPerItem;

                    // استخدام ConcurrentBag بدلاً من List منفصلة لتجنب الحاجة للقفل
                    var allInventoryDetails = new System.Collections.Concurrent.ConcurrentBag<InventoryDetail>();

                    // استخدام Partitioner للتحكم بشكل أفضل في التوازي
                    var parallelOptions = new ParallelOptions { MaxDegreeOfParallelism = ParallelDegree };

                    // Splits the item indexes into contiguous ranges of items.Count / 6, with a
                    // minimum of 1. For example, 200 items give ranges of 33, which makes seven
                    // ranges with the last covering 198–199. At most six ranges run at once.
                    Parallel.ForEach(
                        System.Collections.Concurrent.Partitioner.Create(0, items.Count, Math.Max(1, items.Count / ParallelDegree)),
                        parallelOptions,
                        range =>
                        {
                            for (int i = range.Item1; i < range.Item2; i++)
                            {
                                // Workers only read the items list, which is not modified during
                                // the parallel loop.
                                var item = items[i];
                                
                                // Create batch of inventory details using the helper method
                                var localDetails = CreateInventoryDetailsForItem(item, inventory, shipmentsPerItem);

                                // إضافة جميع التفاصيل بدون قفل
                                foreach (var detail in localDetails)
                                {
                                    // ConcurrentBag accepts adds from many threads, but it keeps
                                    // no order, so records from different items end up
                                    // interleaved.
                                    allInventoryDetails.Add(detail);
                                }
                            }
                        });

                    // تحويل ConcurrentBag إلى List للدفعات
                    var inventoryDetailsList = allInventoryDetails.ToList();

                    // إحصائيات التوازي لمراقبة الأداء
                    var totalProcessedInParallel = 0;

                    // Save in database with larger sub-batches (DB-optimized)
                    for (int i = 0; i < inventoryDetailsList.Count; i += inventoryDetailsBatchSize)
                    {
                        // Skip and Take copy one sub-batch. For example, 40000 records with a
                        // batch size of 20000 are saved in two commits.
                        var batch = inventoryDetailsList.Skip(i).Take(inventoryDetailsBatchSize).ToList();

                        var saveStopwatch = Stopwatch.StartNew();
                        await _unitOfWork.InventoryDetails.AddRangeAsync(batch).ConfigureAwait(false);
                        // Every sub-batch is committed separately, so an exception in a later
                        // sub-batch leaves the earlier ones stored.
                        await _unitOfWork.CompleteAsync().ConfigureAwait(false);
                        saveStopwatch.Stop();

                        var currentBatchCount = batch.Count;
                        totalProcessedInParallel += currentBatchCount;
                        // Running total across all blocks, used against the planned total in the
                        // progress message.
                        processedInventoryDetails += currentBatchCount;
                        progressCallback?.Invoke($"تم حفظ {processedInventoryDetails} من {totalInventoryDetails} شحنة...");
                        Console.WriteLine($"[PERF] حفظ دفعة متوازية من {currentBatchCount} شحنة: {saveStopwatch.ElapsedMilliseconds} ms");

                        // Explicitly clear references so GC can reclaim memory.
                        batch.Clear();
                    }

                    // Matches the block's record count when every worker finished.
                    Console.WriteLine($"[PERF] تم إنشاء {totalProcessedInParallel} شحنة بشكل متوازي");

                    stepStopwatch.Stop();
                    // This span covers both the parallel building and all sub-batch saves of the
                    // block.
                    inventoryDetailsCreationTime += stepStopwatch.Elapsed;
                    Console.WriteLine($"[PERF] إنشاء وحفظ {batchInventoryDetailsCount} شحنة: {stepStopwatch.ElapsedMilliseconds} ms ({stepStopwatch.ElapsedMilliseconds / batchInventoryDetailsCount} ms/شحنة)");
                }

                // Stopped before the report so that the reported totals exclude report formatting.
                totalStopwatch.Stop();
                
                // Final performance report:
                var performanceReport = new StringBuilder();
                // Framed by a line of 50 '=' characters.
                performanceReport.Append($"\n{"=".PadRight(50, '=')}\n📊 تقرير أداء إنشاء البيانات التجريبية\n{"=".PadRight(50, '=')}\n");
                performanceReport.AppendLine($"📈 إجمالي الوقت: {totalStopwatch.Elapsed.TotalSeconds:F2} ثانية");
                performanceReport.AppendLine($"📦 إجمالي الأصناف: {itemCount}");
                performanceReport.AppendLine($"📦 إجمالي الشحنات: {totalInventoryDetails} ({shipmentsPerItem} شحنة لكل صنف)");
                performanceReport.AppendLine($"\n⏱️  تفصيل الأوقات:");
                // Shows stepStopwatch as it stands after the last block's shipment stage.
                performanceReport.AppendLine($"  • إعداد البيانات الأساسية: {stepStopwatch.ElapsedMilliseconds} ms");
                // With itemCount of zero no block runs and this double division gives NaN instead
                // of throwing.
                performanceReport.AppendLine($"  • إنشاء الأصناف: {itemsCreationTime.TotalMilliseconds:F0} ms ({itemsCreationTime.TotalMilliseconds / itemCount:F2} ms/صنف)");
                performanceReport.AppendLine($"  • حفظ الأصناف: {itemsSaveTime.TotalMilliseconds:F0} ms");
                performanceReport.AppendLine($"  • إنشاء وحفظ الشحنات: {inventoryDetailsCreationTime.TotalMilliseconds:F0} ms ({inventoryDetailsCreationTime.TotalMilliseconds / totalInventoryDetails:F2} ms/شحنة)");
                performanceReport.AppendLine($"  • حفظ الشحنات: {inventoryDetailsSaveTime.TotalMilliseconds:F0} ms");
                performanceReport.AppendLine($"\n📈 معدلات الأداء:");
                // Rates are per second of total elapsed time, including lookups and saves; for
                // example, 1000 items in 50 s is 20.0.
                performanceReport.AppendLine($"  • سرعة إنشاء الأصناف: {itemCount / totalStopwatch.Elapsed.TotalSeconds:F1} صنف/ثانية");
                performanceReport.AppendLine($"  • سرعة إنشاء الشحنات: {totalInventoryDetails / totalStopwatch.Elapsed.TotalSeconds:F1} شحنة/ثانية");
                performanceReport.AppendLine($"  • التوازي: {ParallelDegree} مهام متزامنة (ConcurrentBag - فعال)");
                performanceReport.AppendLine($"  • حجم دفعة الأصناف: {DbBatchSize} صنف");
                performanceReport.AppendLine($"  • حجم دفعة الشحنات: {inventoryDetailsBatchSize} شحنة (محسّن بناءً على عدد الشحنات)");
                performanceReport.AppendLine($"  • عدد الشحنات لكل صنف: {shipmentsPerItem}");
                performanceReport.AppendLine($"  • تحسينات الأداء: StringBuilder + Random Buffers + Range Partitioning + Bulk DB 🚀");
                performanceReport.AppendLine($"  • عدد الفهارس المعقدة: 8 على InventoryDetails + 6 على Items = 14 فهرس!");
                performanceReport.AppendLine($"\n🎯 تحليل عنق الزجاجة:");
                
                // Each percentage is a summed stage span over total elapsed time × 100; for
                // example, 30 s of saving in a 50 s run gives 60.0.
                var dbPercentage = (itemsSaveTime + inventoryDetailsSaveTime).TotalMilliseconds / totalStopwatch.Elapsed.TotalMilliseconds * 100;
                var dataPercentage = (itemsCreationTime + inventoryDetailsCreationTime).TotalMilliseconds / totalStopwatch.Elapsed.TotalMilliseconds * 100;
                
                performanceReport.AppendLine($"  • قاعدة البيانات: {dbPercentage:F1}% من الوقت الكلي");
                performanceReport.AppendLine($"  • إنشاء البيانات: {dataPercentage:F1}% من الوقت الكلي");
                // Whichever percentage is larger is named as the main bottleneck; when the two are
                // equal, data creation is named.
                performanceReport.AppendLine($"  • العنق الأساسي: {(dbPercentage > dataPercentage ? "قاعدة البيانات (الفهارس الكثيرة!)" : "إنشاء البيانات")}");
                performanceReport.AppendLine($"  • توصية: استخدم DisableIndexesForBulkInsert.sql قبل التشغيل");
                performanceReport.AppendLine($"    و RebuildIndexesAfterBulkInsert.sql بعد الانتهاء");
                performanceReport.Append("=".PadRight(50, '='));

                // The full report goes only to the console; the callback receives a shorter
                // summary.
                Console.WriteLine(performanceReport.ToString());

                // Report to progress callback
                progressCallback?.Invoke($"=== تقرير الأداء ===");
                progressCallback?.Invoke($"إجمالي الوقت: {totalStopwatch.Elapsed.TotalSeconds:F2} ثانية");
                // Repeats the same bottleneck comparison used in the console report.
                progressCallback?.Invoke($"العنق الأساسي: " + (dbPercentage > dataPercentage ? "قاعدة البيانات" : "إنشاء البيانات"));
                progressCallback?.Invoke($"قاعدة البيانات: {dbPercentage:F1}%, إنشاء البيانات: {dataPercentage:F1}%");
                progressCallback?.Invoke($"✅ تم إنشاء البيانات التجريبية بسرعة محسنة!");
                progressCallback?.Invoke($"🚀 تحسينات مطبقة: توازي {ParallelDegree} threads + Random Buffers + دفعات كبيرة");

                // Reached only after every block's items and shipments have been committed.
                return Response.SuccessCreate();
            }
            catch (Exception ex)
            {
                // Any exception from lookups, building or saving is turned into a BadRequest
                // carrying only the exception message. Earlier blocks that were already committed
                // are not undone here.
                return Response.Fail(ResponseState.BadRequest, $"حدث خطأ أثناء إنشاء البيانات التجريبية: {ex.Message}");
            }
        }
    }
}
