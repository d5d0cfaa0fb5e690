/*
 * Help video input whose data annotations take effect only when a validator runs over the object.
 * Category, Domain and SortOrder carry no checks and default to their zero values.
 */
using IxdaLor.ERP.Core.Models.Enum;
using System.ComponentModel.DataAnnotations;

namespace IxdaLor.ERP.Core.Models.HelpVideos
{
    public class InputModel
    {
        /// <summary>
        /// Required rejects null, empty and whitespace-only text, and MaxLength counts characters.
        /// For example, a 101-character ScreenKey fails, as does a Title over 200 or a FileName
        /// over 260 characters.
        /// </summary>
        [Required(ErrorMessage = "الشاشة مطلوبة")]
        [MaxLength(100, ErrorMessage = "مفتاح الشاشة يجب ألا يتجاوز 100 حرف")]
        public string ScreenKey { get; set; }
        [Required(ErrorMessage = "عنوان الفيديو مطلوب")]
        [MaxLength(200, ErrorMessage = "عنوان الفيديو يجب ألا يتجاوز 200 حرف")]
        public string Title { get; set; }

        [Required(ErrorMessage = "اسم ملف الفيديو مطلوب")]
        [MaxLength(260, ErrorMessage = "اسم الملف يجب ألا يتجاوز 260 حرف")]
        public string FileName { get; set; }
        public HelpVideoCategory Category { get; set; }
        public ActivityDomain Domain { get; set; }
        public int SortOrder { get; set; }
        /// <summary>
        /// Keywords is not Required, so null passes and only text longer than 500 characters fails.
        /// </summary>
        [MaxLength(500, ErrorMessage = "المرادفات يجب ألا تتجاوز 500 حرف")]
        public string Keywords { get; set; }

    }
}
