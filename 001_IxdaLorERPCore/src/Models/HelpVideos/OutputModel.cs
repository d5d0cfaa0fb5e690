/*
 * Help video output: the same fields as the input model plus a Guid Id, declared again without the
 * validation attributes.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.HelpVideos
{
    public class OutputModel
    {
        public Guid Id { get; set; }
        public string ScreenKey { get; set; }
        public string Title { get; set; }
        public string FileName { get; set; }
        public HelpVideoCategory Category { get; set; }
        public ActivityDomain Domain { get; set; }
        public int SortOrder { get; set; }
        public string Keywords { get; set; }
    }
}
