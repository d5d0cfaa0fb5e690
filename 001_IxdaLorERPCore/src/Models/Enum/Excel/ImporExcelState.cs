/*
 * Result codes for importing Excel data, with one enum for the whole file, one for each row and
 * one for each purchase-list line.
 */
namespace IxdaLor.ERP.Core.Models.Enum.Excel;

public enum ImporExcelState
{
    InvalidColumnCount = 1,

    Empty = 2,

    UnKnownException = 3,

    InvalidColumnOrder = 4,

    InvalidColumnsName = 5,

    Valid = 6
}

public enum ExcelRowState
{
    InvalidColumnsName = 1,

    ValidData = 2,

    InvalidData = 3,

    InvalidColumnsOrder = 4,
    /// <summary>
    /// Warning, Error and Valid continue after InvalidColumnsOrder, at 5, 6 and 7.
    /// </summary>
    Warning,
    Error,
    Valid,
}

public enum ImporPurchaceListState
{
    DeffrentMeasureUnit = 1,

    DeffrentPrice = 2,

    ZeroPrice = 3,

    InvalidColumnOrder = 4,

    InvalidColumnsName = 5,

    Valid = 6,

    Empty = 7,
    /// <summary>
    /// Counts on from Empty at 7, so this member is 8 and the members after it follow in order.
    /// </summary>
    Id_Barcode_Name_Correct,
    Not_Similar_And_Price_Risk_Or_Box_In_Piece,
    Id_Barcode_Name_Correct_But_No_Price_For_Box,
    Id_Barcode_Name_Correct_But_Price_Risk,
    Warning,
    Error,
    Duplicate,
    FoundDiscount,
    CouldNotFoundItem,
    CouldNotFoundMeasure,
}
