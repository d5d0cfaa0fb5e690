/*
 * Help video search criteria. Category and Domain are nullable, so a filter can leave them unset,
 * and the strings may be null.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.HelpVideos
{
    public class FilterModel
    {
        public string ScreenKey { get; set; }
        public string Title { get; set; }
        public HelpVideoCategory? Category { get; set; }
        public ActivityDomain? Domain { get; set; }
        public string SearchTerm { get; set; }
    }
}
