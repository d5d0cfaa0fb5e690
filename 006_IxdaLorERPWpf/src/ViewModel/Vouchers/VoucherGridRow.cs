using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Wpf.Localization;
using System;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Vouchers
{
    /// <summary>
    /// {en} Voucher information that will appear in the grid.
    /// {ar} معلومات السند التي ستظهر في الجدول.
    /// </summary>
    public class VoucherGridRow : NotifyPropertyChanged
    {
        /// <summary>
        /// {en} Id voucher
        /// {ar} Id سند
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Row fields raise change notices so in-place edits after an action show up in the grid
        /// without a reload.
        /// </summary>
        private int _number;
        /// <summary>
        /// {en} Number voucher
        /// {ar} رقم سند
        /// </summary>
        public int Number { get => _number; set { _number = value; OnPropertyChange(nameof(Number)); } }
        /// <summary>
        /// {en} Translated type of string from enum.
        /// {ar} نوع مترجم من نص من fnum.
        /// </summary>
        public string StrType => Type.DisplayName();
        /// <summary>
        /// The setter notifies StrDate only, because the grid binds to the formatted text, not to
        /// Date.
        /// </summary>
        private DateTime _date;
        /// <summary>
        /// {en} Date voucher
        /// {ar} تاريخ السند
        /// </summary>
        public DateTime Date { get => _date; set { _date = value; OnPropertyChange(nameof(StrDate)); } }
        /// <summary>
        /// The type decides CanChangeReservation, so changing it must refresh that flag as well as
        /// the display text.
        /// </summary>
        private VoucherType _type;
        /// <summary>
        /// {en} Type of voucher
        /// {ar} نوع السند 
        /// </summary>
        public VoucherType Type { get => _type; set { _type = value; OnPropertyChange(nameof(Type)); OnPropertyChange(nameof(StrType)); OnPropertyChange(nameof(CanChangeReservation)); } }
        /// <summary>
        /// {en} String date of Date property.
        /// {ar} نص من خاصية تاريخ.
        /// </summary>
        public string StrDate => Date.ToShortDateString();
        private decimal _value;
        /// <summary>
        /// قيمة القيد
        /// </summary>
        public decimal Value { get => _value; set { _value = value; OnPropertyChange(nameof(Value)); } }

        private decimal _discount;
        /// <summary>
        /// الخصم
        /// </summary>
        public decimal Discount { get => _discount; set { _discount = value; OnPropertyChange(nameof(Discount)); } }
        private decimal _paid;
        /// <summary>
        /// المدفوع
        /// </summary>
        public decimal Paid { get => _paid; set { _paid = value; OnPropertyChange(nameof(Paid)); } }
        private string? _targetAccountName;
        /// <summary>
        /// اسم الحساب المستهدف
        /// </summary>
        public string? TargetAccountName { get => _targetAccountName; set { _targetAccountName = value; OnPropertyChange(nameof(TargetAccountName)); } }
        private string? _paymentAccountName;
        /// <summary>
        /// اسم الحسبا الوسيط
        /// </summary>
        public string? PaymentAccountName { get => _paymentAccountName; set { _paymentAccountName = value; OnPropertyChange(nameof(PaymentAccountName)); } }
        private string? _note;
        /// <summary>
        /// الملاحظة
        /// </summary>
        public string? Note { get => _note; set { _note = value; OnPropertyChange(nameof(Note)); } }
        private string? _checkNumber;
        /// <summary>
        /// رقم الشيك
        /// </summary>
        public string? CheckNumber { get => _checkNumber; set { _checkNumber = value; OnPropertyChange(nameof(CheckNumber)); } }
        private string? _bankName;
        /// <summary>
        /// اسم البنك
        /// </summary>
        public string? BankName { get => _bankName; set { _bankName = value; OnPropertyChange(nameof(BankName)); } }
        private string? _userName;
        /// <summary>
        /// اسم المستخدم
        /// </summary>
        public string? UserName { get => _userName; set { _userName = value; OnPropertyChange(nameof(UserName)); } }
        private decimal _balance;
        /// <summary>
        /// الرصيد
        /// </summary>
        public decimal Balance { get => _balance; set { _balance = value; OnPropertyChange(nameof(Balance)); } }
        private bool _isCancel;
        /// <summary>
        /// التحقق إذا تم إلغاء القيد
        /// </summary>
        public bool IsCancel
        {
            // Cancelling blocks both release and hold changes, so both derived flags are notified
            // together.
            get => _isCancel; set
            {
                _isCancel = value;
                OnPropertyChange(nameof(IsCancel));
                OnPropertyChange(nameof(StrIsCancel));
                OnPropertyChange(nameof(CanRelease));
                OnPropertyChange(nameof(CanChangeReservation));
            }
        }

        /// <summary>
        /// String value of IsCancel
        /// </summary>
        public string StrIsCancel => IsCancel ? TranslationSource.Instance["VoucherCancelled"] : TranslationSource.Instance["VoucherNotCancelled"];

        private bool _isReserved;
        /// <summary>
        /// Receipt cheque reserved (held).
        /// شيك الإفادة محجوز.
        /// </summary>
        public bool IsReserved
        {
            // IsReserved feeds CanRelease and the status text; CanChangeReservation does not
            // depend on it, so it is not notified.
            get => _isReserved;
            set
            {
                _isReserved = value;
                OnPropertyChange(nameof(IsReserved));
                OnPropertyChange(nameof(StrReservationStatus));
                OnPropertyChange(nameof(CanRelease));
            }
        }

        private bool _isReleased;
        /// <summary>
        /// Reservation released (cheque encashed).
        /// الحجز مُفرج (تم تحصيل الشيك).
        /// </summary>
        public bool IsReleased
        {
            // Once released, both release and hold changes are blocked, so both flags are
            // refreshed.
            get => _isReleased;
            set
            {
                _isReleased = value;
                OnPropertyChange(nameof(IsReleased));
                OnPropertyChange(nameof(StrReservationStatus));
                OnPropertyChange(nameof(CanRelease));
                OnPropertyChange(nameof(CanChangeReservation));
            }
        }
        /// <summary>
        /// String value of reservation status.
        /// نص لحالة الحجز.
        /// </summary>
        public string StrReservationStatus => IsReserved
            ? (IsReleased ? TranslationSource.Instance["VoucherReservationReleased"] : TranslationSource.Instance["VoucherReservationHeld"])
            : "—";
        /// <summary>
        /// A receipt cheque may be released only while reserved, not yet released, and not cancelled.
        /// يمكن إفراج شيك الإفادة فقط أثناء كونه محجوزاً وغير مُفرج وغير ملغى.
        /// </summary>
        public bool CanRelease => IsReserved && !IsReleased && !IsCancel;
        /// <summary>
        /// A voucher's reservation can be toggled when it is a receipt, not released and not cancelled.
        /// يمكن تبديل حجز السند عندما يكون سند قبض وغير مُفرج وغير ملغى.
        /// </summary>
        public bool CanChangeReservation => Type == VoucherType.Receive && !IsReleased && !IsCancel;
    }
}
