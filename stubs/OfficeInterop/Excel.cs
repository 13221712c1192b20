// Stand-in for the Microsoft.Office.Interop.Excel primary interop assembly: the COM interfaces of Excel's object
// model that the code calls. As in the real assembly these are interfaces only; the objects come from Excel's COM
// server (Activator over its CLSID), which isn't installed here, so creating one fails as it does on any machine
// without Excel.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlAutoFilterOperator { xlAnd = 1, xlOr = 2, xlTop10Items = 3, xlBottom10Items = 4, xlTop10Percent = 5, xlBottom10Percent = 6, xlFilterValues = 7 }

    public interface Application
    {
        Application Application { get; }
        Workbooks Workbooks { get; }
        bool DisplayAlerts { get; set; }
        bool Visible { get; set; }
        bool UserControl { get; set; }
        void Quit();
    }

    public interface Workbooks
    {
        int Count { get; }
        Workbook this[object index] { get; }
        Workbook Add(object template);
        Workbook Open(string fileName, object updateLinks, object readOnly, object format, object password, object writeResPassword, object ignoreReadOnlyRecommended, object origin, object delimiter, object editable, object notify, object converter, object addToMru, object local, object corruptLoad);
    }

    public interface Workbook
    {
        Sheets Sheets { get; }
        void RefreshAll();
        void SaveCopyAs(object fileName);
        void Close(object saveChanges, object fileName, object routeWorkbook);
    }

    public interface Sheets
    {
        int Count { get; }
        dynamic this[object index] { get; }
        object Add(object before, object after, object count, object type);
    }

    public interface Worksheet
    {
        string Name { get; set; }
        Range Cells { get; }
        Range Rows { get; }
        Range Range { get; }
        void Select(object replace = null);
        void Protect(object password, object drawingObjects, object contents, object scenarios, object userInterfaceOnly, object allowFormattingCells, object allowFormattingColumns, object allowFormattingRows, object allowInsertingColumns, object allowInsertingRows, object allowInsertingHyperlinks, object allowDeletingColumns, object allowDeletingRows, object allowSorting, object allowFiltering, object allowUsingPivotTables);
    }

    public interface Range
    {
        dynamic this[object rowIndex, object columnIndex = null] { get; set; }
        object Value { get; set; }
        Range EntireColumn { get; }
        Font Font { get; }
        object AutoFit();
        object Clear();
        object AutoFilter(object field, object criteria1, XlAutoFilterOperator @operator, object criteria2, object visibleDropDown);
    }

    public interface Font
    {
        object Bold { get; set; }
    }
}
