/*
 * Help video grid row: the stored video fields plus a screen title, an expected path and a
 * file-missing flag. CategoryText and DomainText call ReflectionExtensions.DisplayName on each
 * read, so they follow the current Category and Domain values.
 */
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;

namespace IxdaLor.ERP.Core.Models.HelpVideos
{
    public class GridRow
    {
        public Guid Id { get; set; }
        public string ScreenKey { get; set; }
        public string ScreenTitle { get; set; }
        public string Title { get; set; }
        public string FileName { get; set; }
        public HelpVideoCategory Category { get; set; }
        public ActivityDomain Domain { get; set; }
        public int SortOrder { get; set; }
        public string Keywords { get; set; }
        public string ExpectedPath { get; set; }
        public bool FileMissing { get; set; }
        public string CategoryText => ReflectionExtensions.DisplayName(Category);
        public string DomainText => ReflectionExtensions.DisplayName(Domain);

    }
}
