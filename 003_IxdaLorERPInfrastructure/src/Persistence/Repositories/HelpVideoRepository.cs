/*
 * Reads help-video records from ERPDbContext, skipping soft-deleted ones. GetByScreenAsync lists
 * the videos for one screen key, optionally narrowed to an activity domain plus General, and maps
 * them through AsHelpVideo.Model. SearchAsync applies the optional screen, title, category and
 * domain filters in the database, loads the rows through AsHelpVideo.Row, then narrows them in
 * memory with ArabicSearch against a free-text term. The IsExistAsync overloads treat domain,
 * screen key and file name together as the identity of a video, with one overload ignoring a given
 * id.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Domains.HelpVideos;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.HelpVideos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories
{
    public class HelpVideoRepository : Repository<HelpVideo>, IHelpVideoRepository
    {
        private readonly ERPDbContext _context;


        public HelpVideoRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        public async Task<IEnumerable<OutputModel>> GetByScreenAsync(
            string screenKey,
            ActivityDomain? activityDomain = null,
            CancellationToken cancellationToken = default)
        {
            var qry = _context.HelpVideos
                .Where(v => !v.IsDeleted && v.ScreenKey == screenKey);

            // With no domain, or General, every video for the screen is returned regardless of
            // domain.
            if (activityDomain.HasValue && activityDomain.Value != ActivityDomain.General)
            {
                // A specific domain keeps its own videos and the General ones; videos tagged with
                // any other domain are dropped.
                qry = qry.Where(v => v.Domain == activityDomain.Value || v.Domain == ActivityDomain.General);
            }

            // Sorted by category first, then SortOrder within a category, with Title breaking ties
            // between equal sort orders.
            return await qry
                .OrderBy(v => v.Category)
                .ThenBy(v => v.SortOrder)
                .ThenBy(v => v.Title)
                .Select(AsHelpVideo.Model)
                .ToListAsync(cancellationToken);
        }

        public async Task<IEnumerable<GridRow>> SearchAsync(
            FilterModel model,
            CancellationToken cancellationToken = default)
        {
            var qry = _context.HelpVideos.Where(v => !v.IsDeleted);

            if (!string.IsNullOrWhiteSpace(model.ScreenKey))
            {
                qry = qry.Where(v => v.ScreenKey == model.ScreenKey);
            }

            if (!string.IsNullOrWhiteSpace(model.Title))
            {
                // Substring match on Title, part of the database query like the filters around it.
                qry = qry.Where(v => v.Title.Contains(model.Title));
            }

            if (model.Category.HasValue)
            {
                qry = qry.Where(v => v.Category == model.Category.Value);
            }


            if (model.Domain.HasValue)
            {
                qry = qry.Where(v => v.Domain == model.Domain.Value);
            }

            // The filters so far run in the database; once ToListAsync has loaded the rows, the
            // SearchTerm step below works on the in-memory list.
            var data = await qry
                .OrderBy(v => v.ScreenKey)
                .ThenBy(v => v.Category)
                .ThenBy(v => v.SortOrder)
                .Select(AsHelpVideo.Row)
                .ToListAsync(cancellationToken);

            if (!string.IsNullOrWhiteSpace(model.SearchTerm))
            {
                // Title, Keywords, ScreenKey and FileName are joined with spaces into one string,
                // so the term can match in any of them; string.Join treats null members as empty.
                data = data
                    .Where(r => ArabicSearch.Matches(
                        string.Join(" ", new[] { r.Title, r.Keywords, r.ScreenKey, r.FileName }),
                        model.SearchTerm))
                    .ToList();
            }

            return data;
        }

        /// <summary>
        /// True when any non-deleted video already has this exact domain, screen key and file name;
        /// all three must match.
        /// </summary>
        public async Task<bool> IsExistAsync(
            ActivityDomain domain,
            string screenKey,
            string fileName,
            CancellationToken cancellationToken = default)
            => await _context.HelpVideos
                .AnyAsync(v => !v.IsDeleted
                            && v.Domain == domain
                            && v.ScreenKey == screenKey
                            && v.FileName == fileName,
                          cancellationToken);

        /// <summary>
        /// Same check, except that the record with the given id is skipped, so a record does not
        /// count as its own duplicate.
        /// </summary>
        public async Task<bool> IsExistAsync(
            Guid id,
            ActivityDomain domain,
            string screenKey,
            string fileName,
            CancellationToken cancellationToken = default)
            => await _context.HelpVideos
                .AnyAsync(v => !v.IsDeleted
                            && v.Id != id
                            && v.Domain == domain
                            && v.ScreenKey == screenKey
                            && v.FileName == fileName,
                          cancellationToken);


    }
}
