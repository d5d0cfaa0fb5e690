/*
 * A bindable grid row that holds the sales, recovery and available amounts for one item, each in
 * pieces and in boxes. Sales quantity and difference values are computed on read. Each stored
 * value's setter also raises change notices for the computed properties that read it.
 */
using IxdaLor.ERP.Core.Extension;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ItemComponent.PrepareOrders
{
	public class PrepareOrderGridRow : NotifyPropertyChanged
	{
		private string _itemName;
		public string ItemName
		{
			get { return _itemName; }
			set
			{
				_itemName = value;
				OnPropertyChange(this, "ItemName");
			}
		}
		private decimal _salesSizingPiece;
		public decimal SalesSizingPiece
		{
			// The getter returns the value after TrimDecimal, while the untrimmed value stays in
			// the field; the other decimal sizing getters work the same way.
			get { return _salesSizingPiece.TrimDecimal(); }
			set
			{
				_salesSizingPiece = value;
				OnPropertyChange(this, "SalesSizingPiece");
				OnPropertyChange(this, "SalesQuantityPiece");
			}
		}
		private decimal _salesSizingBox;
		public decimal SalesSizingBox
		{
			get { return _salesSizingBox.TrimDecimal(); }
			set
			{
				_salesSizingBox = value;
				OnPropertyChange(this, "SalesSizingBox");
				OnPropertyChange(this, "SalesQuantityBox");
				OnPropertyChange(this, "DifferenceSizingBox");
			}
		}
		private decimal _recoverySizingPiece;
		public decimal RecoverySizingPiece
		{
			get { return _recoverySizingPiece.TrimDecimal(); }
			set
			{
				_recoverySizingPiece = value;
				OnPropertyChange(this, "RecoverySizingPiece");
				OnPropertyChange(this, "SalesQuantityPiece");
			}
		}
		private decimal _recoverySizingBox;
		public decimal RecoverySizingBox
		{
			get { return _recoverySizingBox.TrimDecimal(); }
			set
			{
				_recoverySizingBox = value;
				OnPropertyChange(this, "RecoverySizingBox");
				OnPropertyChange(this, "SalesQuantityBox");
				OnPropertyChange(this, "DifferenceSizingBox");
			}
		}
		/// <summary>
		/// Sales minus recovery, for example 10 pieces sold and 3 recovered gives 7.
		/// </summary>
		public decimal SalesQuantityPiece
		{
			get { return SalesSizingPiece - RecoverySizingPiece; }
		}
		public decimal SalesQuantityBox
		{
			get { return SalesSizingBox - RecoverySizingBox; }
		}
		private decimal _availableSizingPiece;
		public decimal AvailableSizingPiece
		{
			get { return _availableSizingPiece.TrimDecimal(); }
			set
			{
				_availableSizingPiece = value;
				OnPropertyChange(this, "AvailableSizingPiece");
				// The value that depends on available stock is DifferenceSizingPiece, so it is
				// notified as well.
				OnPropertyChange(this, "DifferenceSizingPiece");
			}
		}
		/// <summary>
		/// Available boxes are held as a whole int and not trimmed, unlike the decimal piece count.
		/// </summary>
		private int _availableSizingBox;
		public int AvailableSizingBox
		{
			get { return _availableSizingBox; }
			set
			{
				_availableSizingBox = value;
				OnPropertyChange(this, "AvailableSizingBox");
				OnPropertyChange(this, "DifferenceSizingBox");
			}
		}
		/// <summary>
		/// Available minus net sales, for example 20 available, 10 sold and 3 recovered gives 20 -
		/// 7 = 13.
		/// </summary>
		public decimal DifferenceSizingPiece
		{
			get { return AvailableSizingPiece - SalesQuantityPiece; }
		}
		public decimal DifferenceSizingBox
		{
			// The int available count is widened to decimal before subtracting, for example 5 - (4
			// - 1) = 2.
			get { return AvailableSizingBox - SalesQuantityBox; }
		}
		public bool IsSizing { get; set; }
	}
}
