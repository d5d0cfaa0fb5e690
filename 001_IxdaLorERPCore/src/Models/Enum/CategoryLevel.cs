/*
 * Three category depths, numbered 1 to 3, each with an Arabic Description attribute; 0 matches no
 * level.
 */
using System.ComponentModel;

namespace IxdaLor.ERP.Core.Models.Enum
{
    public enum CategoryLevel
    {
        [Description("الفئة رئيسية")]
        levelOne = 1,
        [Description("الفئة التانية")]
        SecondLevel = 2,
        [Description("الفئة التالتة")]
        Thirdlevel = 3,
    }
}
