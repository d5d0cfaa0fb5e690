/*
 * Maps HelpVideo entities to an output model and to a grid row. Both copy the same fields: id,
 * screen key, title, file name, category, domain, sort order and keywords. ToModel compiles the
 * output expression on each call and applies it to one video, and ToModels does this for every
 * video in a sequence. Row exists only as an expression, with no compiled counterpart.
 * IgnoreDeleted leaves out soft-deleted videos.
 */
using IxdaLor.ERP.Core.Domains.HelpVideos;
using IxdaLor.ERP.Core.Models.HelpVideos;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions;

public static class AsHelpVideo
{
    public static Expression<Func<HelpVideo, OutputModel>> Model
    {
        get
        {
            return (v) => new OutputModel
            {
                Id = v.Id,
                ScreenKey = v.ScreenKey,
                Title = v.Title,
                FileName = v.FileName,
                Category = v.Category,
                Domain = v.Domain,
                SortOrder = v.SortOrder,
                Keywords = v.Keywords
            };
        }
    }

    public static OutputModel ToModel(this HelpVideo helpVideo)
    {
        return Model.Compile()(helpVideo);
    }

    public static ICollection<OutputModel> ToModels(this IEnumerable<HelpVideo> helpVideos)
    {
        // Because ToModel compiles per call, a sequence of n videos compiles the expression n
        // times.
        return helpVideos.Select(v => v.ToModel()).ToList();
    }

    public static Expression<Func<HelpVideo, GridRow>> Row
    {
        get
        {
            return (v) => new GridRow
            {
                Id = v.Id,
                ScreenKey = v.ScreenKey,
                Title = v.Title,
                FileName = v.FileName,
                Category = v.Category,
                Domain = v.Domain,
                SortOrder = v.SortOrder,
                Keywords = v.Keywords
            };
        }
    }

    public static Expression<Func<HelpVideo, bool>> IgnoreDeleted
    {
        get { return v => !v.IsDeleted; }
    }
}
