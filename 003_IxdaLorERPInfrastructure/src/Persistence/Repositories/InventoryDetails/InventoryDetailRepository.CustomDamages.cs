/*
 * Reads scratch-type damage records for inventory inspections and updates an inspection's notes,
 * all through the shared EF Core Context. The first GetCustomDamageAsync loads inventory details
 * with their inventory count, anomalies, files, vehicle components, conditions and damage
 * definitions, optionally narrowed to one inspection number, and flattens the matching anomalies
 * into V2 models. The second picks a single latest inspection, optionally checks its locker and
 * that it holds a given inventory detail, then builds V3 models with a running Number and optional
 * paging of 15 items. UpdateInventoryCountNotesAsync goes from an inventory detail's ClientId to
 * its inventory count, sets Notes and DateUpdated, and saves unless the caller keeps the save for
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Infrastructure.Persistence;
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using System.ComponentModel;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails
{
    public partial class InventoryDetailRepository : Repository<InventoryDetail>, IInventoryDetailRepository
    {
        /// <summary>
        /// Retrieves custom damage data by inspection ID
        /// </summary>
        /// <param name="inspectionId">Inspection ID (InspectionNumber). If null, fetches all inspections.</param>
        /// <returns>Collection of custom damage models</returns>
        public async Task<IEnumerable<CustomDamageModelV2>> GetCustomDamageAsync(int? inspectionId)
        {
            // If inspectionId is provided, filter by it
            // Otherwise, fetch all inspections

            // Materialize the IQueryable<InventoryDetail> into a list asynchronously
            var query = Context.Set<InventoryDetail>()
                .Include(x => x.InventoryCount)
                        .ThenInclude(x => x.InventoryCountAnomalies)
                            .ThenInclude(x => x.Files)
                            .ThenInclude(x => x.FileType)
                .Include(x => x.InventoryCount)
                    .ThenInclude(x => x.InventoryCountAnomalies)
                        .ThenInclude(x => x.VehicleComponent)
                .Include(x => x.InventoryCount)
                    .ThenInclude(x => x.InventoryCountAnomalies)
                        .ThenInclude(x => x.Condition)
                            .ThenInclude(x => x.Files)
                            .ThenInclude(x => x.FileType)
                .Include(x => x.InventoryCount)
                    .ThenInclude(x => x.InventoryCountAnomalies)
                        .ThenInclude(x => x.Condition)
                            .ThenInclude(x => x.Damage)
                                .ThenInclude(x => x.Damage)
                .Where(x => !x.InventoryCount.DateDeleted.HasValue);

            // InspectionNumber is stored as a string, so the int is compared through its ToString
            // form: 42 matches "42" but not "042".
            if (inspectionId.HasValue)
                query = query.Where(x => x.InventoryCount.InspectionNumber == inspectionId.Value.ToString());

            // The query runs here with all the includes above; the anomaly filtering and mapping
            // below happen in memory on the loaded graph.
            var inventoryDetails = await query.ToListAsync();

            // Every inventory detail carries the same InventoryCount, so its anomalies are
            // produced once per detail in that count: a count with 3 details and 2 scratch
            // anomalies yields 6 models. An anomaly is kept only if it is not soft-deleted, its
            // condition, damage and damage definition are all present, and the lowered English
            // name contains "scratch", so "Scratch" and "Deep SCRATCH" both match.
            var customDamage = inventoryDetails.SelectMany(detail =>
                (detail.InventoryCount?.InventoryCountAnomalies ?? Enumerable.Empty<InventoryCountAnomaly>())
                .Where(anomaly => anomaly != null &&
                                  anomaly.DateDeleted == null &&
                                  anomaly.Condition != null &&
                                  anomaly.Condition.Damage != null &&
                                  anomaly.Condition.Damage.Damage != null &&
                                  anomaly.Condition.Damage.Damage.DamageNameEng != null &&
                                  anomaly.Condition.Damage.Damage.DamageNameEng.ToLower().Contains("scratch")) // Case-insensitive comparison
                .Select(anomaly =>
                {
                    // Both DamageTypePersian and DamageTypeFarsi take DamageNameFa, and
                    // DamageTypeTurkish takes DamageNameFr. Missing strings become "", a missing
                    // size becomes 0 and a missing vehicle component gives Guid.Empty. Files come
                    // from the anomaly and DetailFiles from its condition, each leaving out
                    // soft-deleted files and falling back to an empty list when the collection is
                    // null.
                    return new CustomDamageModelV2
                    {
                        InspectionId = detail.InventoryCount?.InspectionNumber ?? "",
                        DamageTypeEng = anomaly.Condition.Damage.Damage.DamageNameEng ?? "",
                        DamageTypePersian = anomaly.Condition.Damage.Damage.DamageNameFa ?? "",
                        DamageTypeTurkish = anomaly.Condition.Damage.Damage.DamageNameFr ?? "",
                        DamageTypeFarsi = anomaly.Condition.Damage.Damage.DamageNameFa ?? "",
                        DetailDescription = anomaly.Condition.Description ?? "",
                        DamageSize = anomaly.Condition.Size ?? 0,
                        DamageId = anomaly.Id, // Anomaly ID
                        VehicleComponentId = anomaly.VehicleComponent?.ClientId ?? Guid.Empty,
                        VehicleComponentDescription = anomaly.VehicleComponent?.VehicleComponentDescription ?? "",
                        DetailState = anomaly.DetailState,
                        DetailStatus = anomaly.DetailStatus,
                        DetailLocation = anomaly.Condition.Location,
                        DetailLocationRay = anomaly.Condition.LocationRay,
                        LocationFrom = anomaly.Condition.LocationFrom,
                        LocationTo = anomaly.Condition.LocationTo,
                        Files = anomaly.Files != null
                            ? anomaly.Files.Where(f => f != null && f.DateDeleted == null)
                                .Select(f => new CustomDamageFileModel
                                {
                                    File_Id = f.Id,
                                    FileType_Id = f.FileType.ClientId,
                                    FileTypeName = f.FileType.EnFileTypeName,
                                    EnCoName = f.FileType.EnCoName,
                                    FrenCoName = f.FileType.FrenCoName,
                                    Address = f.Address,
                                    Name = f.Name,
                                    Extension = f.Extension
                                }).ToList()
                            : new List<CustomDamageFileModel>(),
                        DetailFiles = anomaly.Condition.Files != null
                            ? anomaly.Condition.Files.Where(f => f != null && f.DateDeleted == null)
                                .Select(f => new CustomDamageFileModel
                                {
                                    File_Id = f.Id,
                                    FileType_Id = f.FileType.ClientId,
                                    FileTypeName = f.FileType.EnFileTypeName,
                                    EnCoName = f.FileType.EnCoName,
                                    FrenCoName = f.FileType.FrenCoName,
                                    Address = f.Address,
                                    Name = f.Name,
                                    Extension = f.Extension
                                }).ToList()
                            : new List<CustomDamageFileModel>()
                    };
                })).ToList();

            // The list is empty when no inventory detail or anomaly passes the filters.
            return customDamage;
        }

        /// <summary>
        /// Retrieves custom damage data of the most recent inspection with pagination support
        /// </summary>
        /// <param name="number">Page number (1-based). If zero or less, fetches all records.</param>
        /// <param name="inventoryId">Inventory detail client ID that the inspection must contain. If null, no check is applied.</param>
        /// <param name="lockerId">Locker ID filter. If null, no filtering is applied.</param>
        /// <returns>Collection of custom damage models</returns>
        public async Task<IEnumerable<CustomDamageModelV3>> GetCustomDamageAsync(int number, Guid? inventoryId, Guid? lockerId)
        {
            // Get the most recent inspection
            InventoryCount? inventoryCount = await Context.Set<InventoryCount>()
                .Where(ic => 
                    ic.InspectionNumber != "0" &&
                    !string.IsNullOrEmpty(ic.InspectionNumber) &&
                    !EF.Functions.Like(ic.InspectionNumber, "%[^0-9]%") &&
                    ic.DateDeleted == null)
                .OrderByDescending(ic => ic.InspectionNumber.Length)
                .ThenByDescending(ic => ic.InspectionNumber)
                .FirstOrDefaultAsync();

            // Filter by LockerId via AgreementDetail if provided
            if (inventoryCount is not null && lockerId != null && lockerId != Guid.Empty)
            {
                // The inspection picked above has the greatest all-digit InspectionNumber. The
                // LIKE pattern drops any value holding a non-digit, and ordering by length before
                // text makes "100" beat "99", since plain text order would put "99" first. The
                // locker check runs only against that one inspection's agreement detail. It does
                // not fall back to an older inspection in the same locker.
                var agreementDetail = await Context.Set<AgreementDetail>()
                    .Where(ad => ad.ClientId == inventoryCount.AgreementDetailId && ad.LockerId == lockerId)
                    .FirstOrDefaultAsync();
                // Clearing inventoryCount sends the method past the fetch block to the final
                // console message and empty result.
                if (agreementDetail == null)
                    inventoryCount = null;
            }

            // Check if found inspection has the specific inventoryId (inventory count detail with the specified client ID)
            if (inventoryCount is not null && inventoryId != null)
            {
                // Only undeleted details belonging to the chosen inspection count. Unlike
                // lockerId, a Guid.Empty inventoryId still triggers this check.
                bool hasSpecificInventoryDetail = await Context.Set<InventoryDetail>()
                    .AnyAsync(x => x.InventoryCountId == inventoryCount.Id && 
                                   x.ClientId == inventoryId &&
                                   x.DateDeleted == null);
                
                // This path returns an empty list without writing a console message, unlike the
                // no-inspection path at the end.
                if (!hasSpecificInventoryDetail)
                {
                    // The most recent inspection doesn't have the specific inventory detail
                    // Return default value
                    return new List<CustomDamageModelV3>();
                }
            }

            // If a specific inventory count was found with the required inventory detail, fetch its damages
            if (inventoryCount is not null)
            {
                // Query all scratch damages from this single inventory count
                var query = Context.Set<InventoryDetail>()
                    .Where(x => x.InventoryCount != null)
                    .Include(x => x.InventoryCount)
                        .ThenInclude(x => x.AgreementDetail)
                    .Include(x => x.InventoryCount)
                        .ThenInclude(x => x.InventoryCountAnomalies)
                            .ThenInclude(x => x.Files)
                            .ThenInclude(x => x.FileType)
                    .Include(x => x.InventoryCount)
                        .ThenInclude(x => x.InventoryCountAnomalies)
                            .ThenInclude(x => x.VehicleComponent)
                    .Include(x => x.InventoryCount)
                        .ThenInclude(x => x.InventoryCountAnomalies)
                            .ThenInclude(x => x.Condition)
                                .ThenInclude(x => x.Files)
                                .ThenInclude(x => x.FileType)
                    .Include(x => x.InventoryCount)
                        .ThenInclude(x => x.InventoryCountAnomalies)
                            .ThenInclude(x => x.Condition)
                                .ThenInclude(x => x.Damage)
                                    .ThenInclude(x => x.Damage)
                    .Where(x => x.InventoryCountId == inventoryCount.Id) // Only this inventory count
                    .Where(x => !x.InventoryCount.DateDeleted.HasValue);

                // Every detail of the chosen inspection is loaded, not only the one matched by
                // inventoryId, so the result covers the whole inspection.
                var inventoryDetails = await query.ToListAsync();
                
                // Same scratch filter as the V2 method. Because each detail repeats the shared
                // count's anomalies, each copy carries its own detail's ClientId in InventoryId
                // and DetailId.
                var allScratchDamages = inventoryDetails.SelectMany(detail =>
                    (detail.InventoryCount?.InventoryCountAnomalies ?? Enumerable.Empty<InventoryCountAnomaly>())
                    .Where(anomaly => anomaly != null &&
                                      anomaly.DateDeleted == null &&
                                      anomaly.Condition != null &&
                                      anomaly.Condition.Damage != null &&
                                      anomaly.Condition.Damage.Damage != null &&
                                      anomaly.Condition.Damage.Damage.DamageNameEng != null &&
                                      anomaly.Condition.Damage.Damage.DamageNameEng.ToLower().Contains("scratch")) // Case-insensitive comparison
                    .Select(anomaly =>
                    {
                        // InventoryId and DetailId hold the same value, detail.ClientId. Number
                        // stays 0 until one of the numbering loops below assigns it.
                        return new CustomDamageModelV3
                        {
                            InventoryId = detail.ClientId,
                            Number = 0, // Will be set after pagination
                            InspectionId = detail.InventoryCount?.InspectionNumber ?? "",
                            DamageTypeEng = anomaly.Condition.Damage.Damage.DamageNameEng ?? "",
                            DamageTypePersian = anomaly.Condition.Damage.Damage.DamageNameFa ?? "",
                            DamageTypeTurkish = anomaly.Condition.Damage.Damage.DamageNameFr ?? "",
                            DamageTypeFarsi = anomaly.Condition.Damage.Damage.DamageNameFa ?? "",
                            DetailDescription = anomaly.Condition.Description ?? "",
                            DamageSize = anomaly.Condition.Size ?? 0,
                            DamageId = anomaly.Id, // Anomaly ID
                            DetailId = detail.ClientId, // Inventory detail ClientId
                            VehicleComponentId = anomaly.VehicleComponent?.ClientId ?? Guid.Empty,
                            VehicleComponentDescription = anomaly.VehicleComponent?.VehicleComponentDescription ?? "",
                            DetailState = anomaly.DetailState,
                            DetailStatus = anomaly.DetailStatus,
                            DetailLocation = anomaly.Condition.Location,
                            DetailLocationRay = anomaly.Condition.LocationRay,
                            LocationFrom = anomaly.Condition.LocationFrom,
                            LocationTo = anomaly.Condition.LocationTo,
                            Files = anomaly.Files != null
                                ? anomaly.Files.Where(f => f != null && f.DateDeleted == null)
                                    .Select(f => new CustomDamageFileModel
                                    {
                                        File_Id = f.Id,
                                        FileType_Id = f.FileType.ClientId,
                                        FileTypeName = f.FileType.EnFileTypeName,
                                        EnCoName = f.FileType.EnCoName,
                                        FrenCoName = f.FileType.FrenCoName,
                                        Address = f.Address,
                                        Name = f.Name,
                                        Extension = f.Extension
                                    }).ToList()
                                : new List<CustomDamageFileModel>(),
                            DetailFiles = anomaly.Condition.Files != null
                                ? anomaly.Condition.Files.Where(f => f != null && f.DateDeleted == null)
                                    .Select(f => new CustomDamageFileModel
                                    {
                                        File_Id = f.Id,
                                        FileType_Id = f.FileType.ClientId,
                                        FileTypeName = f.FileType.EnFileTypeName,
                                        EnCoName = f.FileType.EnCoName,
                                        FrenCoName = f.FileType.FrenCoName,
                                        Address = f.Address,
                                        Name = f.Name,
                                        Extension = f.Extension
                                    }).ToList()
                                : new List<CustomDamageFileModel>()
                        };
                    })).ToList();

                // Apply pagination if number is positive
                if (number > 0)
                {
                    // Default 15 items per page
                    const int pageSize = 15;
                    
                    // Calculate pagination: number is 1-based (1, 2, 3...)
                    // Skip = (number - 1) * pageSize
                    var skip = (number - 1) * pageSize;
                    // Paging runs on the in-memory list. For example, number 3 gives skip 30 and
                    // items 31 to 45. A page past the end yields an empty list.
                    var paginatedDamages = allScratchDamages
                        .Skip(skip)
                        .Take(pageSize)
                        .ToList();
                        
                    // Set Number for each damage item based on position in paginated results
                    for (int i = 0; i < paginatedDamages.Count; i++)
                    {
                        // Number is the absolute position across all results, not within the page:
                        // the first item of page 2 gets 16.
                        paginatedDamages[i].Number = skip + i + 1;
                    }

                    // Only the requested page is returned, and the caller gets no total count.
                    return paginatedDamages;
                }

                // Return all results when no page is given and set Number sequentially
                for (int i = 0; i < allScratchDamages.Count; i++)
                {
                    // With number zero or negative, every result is returned and numbered from 1
                    // to n.
                    allScratchDamages[i].Number = i + 1;
                }

                // This is the same list that was mapped above, now numbered. It may be empty if
                // the inspection has no scratch anomalies.
                return allScratchDamages;
            }

            // No inspection found
            Console.WriteLine($"No inspection found for inventoryId {inventoryId}");
            // Reached when no inspection qualifies or the locker check cleared it. Both cases
            // return an empty list, not null.
            return new List<CustomDamageModelV3>();
        }

        /// <summary>
        /// Updates the notes for an inventory count by inventory ID
        /// </summary>
        /// <param name="id">Inventory detail client ID (ClientId of the inventory detail)</param>
        /// <param name="notes">The notes text to save</param>
        /// <param name="useTransaction">When true, changes are left for the caller to save</param>
        /// <returns>True if update was successful, false if inventory count not found</returns>
        public async Task<bool> UpdateInventoryCountNotesAsync(Guid id, string? notes, bool useTransaction = false)
        {
            // Find the inventory detail first
            var inventoryDetail = await Context.Set<InventoryDetail>()
                .Where(x => 
                    x.ClientId == id &&
                    x.DateDeleted == null)
                .FirstOrDefaultAsync();

            // A detail that is missing or soft-deleted ends the method with false before any
            // change is tracked.
            if (inventoryDetail == null)
            {
                // The message is written to the console only. The caller sees just the false
                // result.
                Console.WriteLine($"Inventory detail not found for inventoryId {id}");
                // Nothing has been modified at this point, so returning leaves the context
                // unchanged.
                return false;
            }

            // Find the inventory count using the foreign key from inventory detail
            var inventoryCount = await Context.Set<InventoryCount>()
                .Where(x => 
                    x.Id == inventoryDetail.InventoryCountId &&
                    x.DateDeleted == null)
                .FirstOrDefaultAsync();

            // A soft-deleted count is treated the same as a missing one, so the notes of a deleted
            // inspection are never changed.
            if (inventoryCount == null)
            {
                // The id in the message is the inventory detail's ClientId, since the count itself
                // was not found.
                Console.WriteLine($"Inventory count not found for inventory detail {id}");
                // As with the detail check, no entity has been changed yet when this returns.
                return false;
            }

            // Update Notes and DateUpdated
            inventoryCount.Notes = notes;
            // A null notes argument clears the stored notes. DateUpdated uses local server time
            // from DateTime.Now.
            inventoryCount.DateUpdated = DateTime.Now;

            // When useTransaction is true, the change is only tracked by the context and is
            // persisted only when the caller later saves. The method still returns true either
            // way.
            if (!useTransaction)
            {
                // This saves every pending change tracked by the shared Context, not just this
                // inventory count.
                await Context.SaveChangesAsync();
            }
            
            // The message logs the count's ClientId next to the detail id that was used to find
            // it.
            Console.WriteLine($"Notes updated for inventory count {inventoryCount.ClientId} (from inventory detail {id}).");
            // True means the change was applied and, unless useTransaction was set, saved. With
            // useTransaction it is not yet written.
            return true;
        }
    }
}
