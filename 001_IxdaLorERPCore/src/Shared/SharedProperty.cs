/*
 * Shared label texts, a helper that normalizes a DateTime through a fixed text format, and a
 * key/value pair that raises a change notification when its value is set.
 */
using System.Globalization;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Core.Shared
{


    public class SharedProperty
    {

        public SharedProperty() { }


        public static readonly string UserName = "اسم المستخدم ";

        public static readonly string UserPassword = "كلمة المرور";

        public static readonly string GroupName = "اسم المجموعة ";
    }

    public static class AsDateTime
    {
        /// <summary>
        /// The value goes through a string with whole seconds and a 12-hour clock plus AM/PM, which
        /// drops fractions of a second and gives Kind Unspecified. For example, 14:30:15.750
        /// becomes 14:30:15.000.
        /// </summary>
        public static DateTime AsDataTime(this DateTime datatime)
        {
            return DateTime.ParseExact(datatime.ToString("dd-MM-yyyy hh:mm:ss:tt", CultureInfo.InvariantCulture), "dd-MM-yyyy hh:mm:ss:tt", CultureInfo.InvariantCulture);
        }
    }

    public class KeyValuePair : NotifyPropertyChanged
    {
        public Guid Key { get; set; }

        private string _value;
        /// <summary>
        /// Every assignment raises the notification, even when the value is unchanged.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChange(this, nameof(Value));
            }
        }
    }
}
