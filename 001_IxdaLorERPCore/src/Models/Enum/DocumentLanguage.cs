/*
 * Document language choice; values start at 1, so a default 0 matches no member.
 */
namespace IxdaLor.ERP.Core.Models.Enum;

public enum DocumentLanguage
{
    [Title("DocumentLanguageArabic")]
    Arabic = 1,
    [Title("DocumentLanguageEnglish")]
    English = 2
}
