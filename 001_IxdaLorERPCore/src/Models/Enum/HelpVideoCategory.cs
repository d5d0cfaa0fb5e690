/*
 * Help video categories with Title keys, numbered from 0, so View is 0 and GettingStarted is 4.
 */
namespace IxdaLor.ERP.Core.Models.Enum
{
    public enum HelpVideoCategory
    {
        [Title("HelpVideoCategoryView")]
        View,
        [Title("HelpVideoCategoryAdd")]
        Add,
        [Title("HelpVideoCategoryEdit")]
        Edit,
        [Title("HelpVideoCategoryDelete")]
        Delete,
        [Title("GettingStarted")] GettingStarted,
    }
}
