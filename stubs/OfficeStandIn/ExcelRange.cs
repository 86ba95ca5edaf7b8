// Stand-in for Excel's object model (Microsoft.Office.Interop.Excel), continued: Range and the
// small objects reached through it (Worksheet.Range[..] indexer, Value wrapper, Interior, Font,
// Borders, AutoFilter), working on the owning Worksheet's in-memory store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    internal enum RangeKind { Cells, Rows, Columns }

    /// <summary>A rectangle of one sheet. Its kind (Cells/Rows/Columns) decides what a single index
    /// and Count mean.</summary>
    public class Range
    {
        internal readonly Worksheet Sheet;
        internal readonly int R1, C1, R2, C2;
        internal readonly RangeKind Kind;

        private static readonly string[] CellFormats =
        {
            "Interior.Color", "Font.Color", "Font.Name", "Font.Size", "Font.Bold", "Borders.Color",
            "Borders.LineStyle", "HorizontalAlignment", "VerticalAlignment", "WrapText"
        };

        internal Range(Worksheet sheet, int r1, int c1, int r2, int c2, RangeKind kind)
        {
            if (r1 < 1 || r2 > Worksheet.MaxRows || r1 > r2 || c1 < 1 || c2 > Worksheet.MaxColumns || c1 > c2)
                throw new ArgumentOutOfRangeException("Range outside the sheet: rows " + r1 + ".." + r2 + ", columns " + c1 + ".." + c2 + ".", (Exception)null);
            Sheet = sheet; R1 = r1; C1 = c1; R2 = r2; C2 = c2; Kind = kind;
        }

        private Range Area(RangeKind kind) { return new Range(Sheet, R1, C1, R2, C2, kind); }

        private bool IsSingleCell { get { return R1 == R2 && C1 == C2; } }

        public Application Application { get { return Sheet.Workbook.Application; } }

        public int Row { get { return R1; } }

        public int Column { get { return C1; } }

        public Range Cells { get { return Area(RangeKind.Cells); } }

        public Range Rows { get { return Area(RangeKind.Rows); } }

        public Range Columns { get { return Area(RangeKind.Columns); } }

        public Range EntireRow { get { return new Range(Sheet, R1, 1, R2, Worksheet.MaxColumns, RangeKind.Rows); } }

        /// <summary>Cells, rows or columns, by kind.</summary>
        public int Count
        {
            get
            {
                long n = Kind == RangeKind.Rows ? R2 - R1 + 1 : Kind == RangeKind.Columns ? C2 - C1 + 1 : (long)(R2 - R1 + 1) * (C2 - C1 + 1);
                if (n > int.MaxValue) throw new OverflowException("The range has more than int.MaxValue cells.");
                return (int)n;
            }
        }

        /// <summary>[row, column] is the cell relative to the top-left (1-based). With one index: the
        /// nth row, column or cell (row by row), by kind.</summary>
        public Range this[object RowIndex, object ColumnIndex = null]
        {
            get
            {
                if (Args.IsAbsent(ColumnIndex))
                {
                    int n = Args.Index(RowIndex, Kind == RangeKind.Columns);
                    if (Kind == RangeKind.Rows) return new Range(Sheet, R1 + n - 1, C1, R1 + n - 1, C2, RangeKind.Rows);
                    if (Kind == RangeKind.Columns) return new Range(Sheet, R1, C1 + n - 1, R2, C1 + n - 1, RangeKind.Columns);
                    int width = C2 - C1 + 1, r = R1 + (n - 1) / width, c = C1 + (n - 1) % width;
                    return new Range(Sheet, r, c, r, c, RangeKind.Cells);
                }
                int row = R1 + Args.Index(RowIndex, false) - 1, column = C1 + Args.Index(ColumnIndex, true) - 1;
                return new Range(Sheet, row, column, row, column, RangeKind.Cells);
            }
        }

        /// <summary>One cell: its value (null when empty). Several cells: a 1-based object[,].
        /// Writes take a 2-D array of any lower bounds (laid from the top-left, clipped to the
        /// range) or one value for every cell.</summary>
        public object Value2
        {
            get
            {
                lock (Sheet.Gate)
                {
                    if (IsSingleCell) return Sheet.Get(R1, C1);
                    int rows = R2 - R1 + 1, cols = C2 - C1 + 1;
                    var items = (object[,])Array.CreateInstance(typeof(object), new[] { rows, cols }, new[] { 1, 1 });
                    if ((long)rows * cols <= Sheet.CellValues.Count)
                    {
                        for (int i = 1; i <= rows; i++)
                            for (int j = 1; j <= cols; j++) items[i, j] = Sheet.Get(R1 + i - 1, C1 + j - 1);
                    }
                    else
                    {
                        foreach (var kv in Sheet.CellValues)
                        {
                            int r = Worksheet.RowOf(kv.Key), c = Worksheet.ColumnOf(kv.Key);
                            if (r >= R1 && r <= R2 && c >= C1 && c <= C2) items[r - R1 + 1, c - C1 + 1] = kv.Value;
                        }
                    }
                    return items;
                }
            }
            set
            {
                lock (Sheet.Gate)
                {
                    var array = value as Array;
                    if (array != null)
                    {
                        // One-dimensional arrays are refused here, while Excel accepts a 1-D array
                        // and lays it out along a row.
                        if (array.Rank != 2) throw new NotSupportedException("Only two-dimensional arrays can be written to a range.");
                        int lr = array.GetLowerBound(0), lc = array.GetLowerBound(1);
                        // Cells beyond the array's size keep their old values here, while Excel
                        // overwrites target cells that the array does not cover, commonly with
                        // #N/A.
                        int rows = Math.Min(array.GetLength(0), R2 - R1 + 1), cols = Math.Min(array.GetLength(1), C2 - C1 + 1);
                        for (int i = 0; i < rows; i++)
                            for (int j = 0; j < cols; j++) Sheet.Set(R1 + i, C1 + j, array.GetValue(lr + i, lc + j));
                        return;
                    }
                    var v = Worksheet.Normalize(value);
                    if (v == null) { Sheet.ClearArea(R1, C1, R2, C2); return; }
                    if ((long)(R2 - R1 + 1) * (C2 - C1 + 1) > 1 << 22)
                        throw new NotSupportedException("The stand-in does not fill more than 4M cells with one value.");
                    for (int r = R1; r <= R2; r++)
                        for (int c = C1; c <= C2; c++) Sheet.Set(r, c, v);
                }
            }
        }

        /// <summary>Value2 in a class wrapper; null for an empty cell.</summary>
        public RangeValue Value
        {
            // Value reads exactly what Value2 reads here, while in Excel, Value returns
            // date-formatted and currency-formatted cells as DateTime and decimal.
            get { var v = Value2; return v == null ? null : new RangeValue(v); }
            set { Value2 = value == null ? null : value.Raw; }
        }

        /// <summary>Only xlCellTypeLastCell: the last used row and column of the sheet (A1 if empty).</summary>
        public Range SpecialCells(XlCellType Type, object Value = null)
        {
            if (Type != XlCellType.xlCellTypeLastCell)
                throw new NotSupportedException("The stand-in supports only SpecialCells(xlCellTypeLastCell).");
            lock (Sheet.Gate)
            {
                int r1, c1, r2, c2;
                // The last cell is found from cells holding values only, while Excel's last cell
                // also reaches cells that carry only formatting.
                if (!Sheet.Bounds(out r1, out c1, out r2, out c2)) r2 = c2 = 1;
                return new Range(Sheet, r2, c2, r2, c2, RangeKind.Cells);
            }
        }

        /// <summary>Shift up only (null, missing or xlUp): removes the cells and moves the ones below
        /// up; whole rows (EntireRow) carry their formats.</summary>
        public object Delete(object Shift = null)
        {
            // With Shift omitted, this always shifts up and any left shift is refused, while Excel
            // picks shift up or shift left from the shape of the range.
            if (!Args.IsAbsent(Shift) && Convert.ToInt32(Shift, CultureInfo.InvariantCulture) != (int)XlDirection.xlUp)
                throw new NotSupportedException("The stand-in deletes with shift up only.");
            lock (Sheet.Gate) Sheet.DeleteShiftUp(R1, C1, R2, C2);
            return true;
        }

        /// <summary>Sorts the rows of the range (whole, with their cell formats) by up to three key
        /// columns (a key's Column relative to this range). Numbers, then text, then booleans;
        /// blanks last in either order; stable. Header xlYes (1) keeps the first row in place;
        /// order 2 is descending.</summary>
        public object Sort(object Key1 = null, XlSortOrder Order1 = XlSortOrder.xlAscending, object Key2 = null, object Type = null,
            XlSortOrder Order2 = XlSortOrder.xlAscending, object Key3 = null, XlSortOrder Order3 = XlSortOrder.xlAscending,
            XlYesNoGuess Header = XlYesNoGuess.xlNo, object OrderCustom = null, object MatchCase = null,
            XlSortOrientation Orientation = XlSortOrientation.xlSortColumns, XlSortMethod SortMethod = XlSortMethod.xlPinYin,
            XlSortDataOption DataOption1 = XlSortDataOption.xlSortNormal, XlSortDataOption DataOption2 = XlSortDataOption.xlSortNormal,
            XlSortDataOption DataOption3 = XlSortDataOption.xlSortNormal)
        {
            if (Orientation != XlSortOrientation.xlSortColumns)
                throw new NotSupportedException("The stand-in sorts rows only (xlSortColumns).");
            var keyColumns = new List<int>();
            var descending = new List<bool>();
            var keys = new[] { Key1, Key2, Key3 };
            var orders = new[] { Order1, Order2, Order3 };
            for (int k = 0; k < 3; k++)
            {
                if (Args.IsAbsent(keys[k])) continue;
                var key = keys[k] as Range ?? (keys[k] is string ? Sheet.Range[keys[k]] : null);
                if (key == null || key.Sheet != Sheet || key.C1 < C1 || key.C1 > C2)
                    throw new ArgumentException("Sort key " + (k + 1) + " must be a range inside the sorted columns.");
                keyColumns.Add(key.C1 - C1);
                descending.Add((int)orders[k] == 2);
            }
            if (keyColumns.Count == 0) throw new ArgumentException("Sort needs at least one key.");
            // Type, OrderCustom and the DataOption arguments are ignored here, while Excel uses
            // OrderCustom for a custom list order and DataOption to sort text as numbers.
            bool matchCase = !Args.IsAbsent(MatchCase) && Convert.ToBoolean(MatchCase, CultureInfo.InvariantCulture);
            var text = matchCase ? StringComparer.InvariantCulture : StringComparer.InvariantCultureIgnoreCase;

            lock (Sheet.Gate)
            {
                // A Header of 0 (xlGuess) sorts the first row with the rest, while Excel would
                // guess whether that row is a header.
                int top = (int)Header == 1 ? R1 + 1 : R1, bottom = R2, right = C2;
                int ur1, uc1, ur2, uc2;
                // No values: every key is blank and a stable sort moves nothing.
                if (!Sheet.Bounds(out ur1, out uc1, out ur2, out uc2)) return true;
                // Rows and columns past the last used ones hold no values: leave them in place.
                bottom = Math.Min(bottom, Math.Max(ur2, top));
                right = Math.Min(right, Math.Max(uc2, C1 + keyColumns.Max()));
                if (top > bottom) return true;
                int rows = bottom - top + 1, cols = right - C1 + 1;
                var data = new object[rows][];
                for (int i = 0; i < rows; i++)
                {
                    data[i] = new object[cols];
                    for (int j = 0; j < cols; j++) data[i][j] = Sheet.Get(top + i, C1 + j);
                }
                var order = Enumerable.Range(0, rows).ToList();
                order.Sort((a, b) =>
                {
                    for (int k = 0; k < keyColumns.Count; k++)
                    {
                        int c = CompareForSort(data[a][keyColumns[k]], data[b][keyColumns[k]], descending[k], text);
                        if (c != 0) return c;
                    }
                    return a.CompareTo(b);
                });
                for (int i = 0; i < rows; i++)
                    for (int j = 0; j < cols; j++) Sheet.Set(top + i, C1 + j, data[order[i]][j]);

                foreach (var prop in CellFormats)
                {
                    if (!Sheet.Layers.Any(l => l.Prop == prop && l.R1 <= bottom && l.R2 >= top && l.C1 <= right && l.C2 >= C1)) continue;
                    var grid = Sheet.PaintFormat(prop, top, C1, bottom, right);
                    Sheet.Layers.RemoveAll(l => l.Prop == prop && l.R1 >= top && l.R2 <= bottom && l.C1 >= C1 && l.C2 <= right);
                    for (int i = 0; i < rows; i++)
                    {
                        int from = order[i];
                        for (int j = 0; j < cols; )
                        {
                            int end = j;
                            while (end + 1 < cols && Equals(grid[from, end + 1], grid[from, j])) end++;
                            var v = grid[from, j];
                            Sheet.Layers.Add(new FormatLayer { Prop = prop, R1 = top + i, R2 = top + i, C1 = C1 + j, C2 = C1 + end, Value = v == Worksheet.Unset ? null : v });
                            j = end + 1;
                        }
                    }
                }
            }
            return true;
        }

        private static int SortRank(object v)
        {
            if (v == null) return 4;
            if (v is double || v is DateTime) return 0;
            if (v is string) return 1;
            if (v is bool) return 2;
            return 3;
        }

        private static int CompareForSort(object x, object y, bool descending, StringComparer text)
        {
            int rx = SortRank(x), ry = SortRank(y);
            if (rx == 4 || ry == 4) return rx.CompareTo(ry);
            int c;
            if (rx != ry) c = rx.CompareTo(ry);
            else if (rx == 0) c = AsNumber(x).CompareTo(AsNumber(y));
            else if (rx == 1) c = text.Compare((string)x, (string)y);
            else if (rx == 2) c = ((bool)x).CompareTo((bool)y);
            else c = text.Compare(x.ToString(), y.ToString());
            return descending ? -c : c;
        }

        private static double AsNumber(object v) { return v is DateTime ? ((DateTime)v).ToOADate() : (double)v; }

        // ---- formats: stored values, read back as the value shared by the whole range (else null) ----

        internal object GetFormat(string prop) { lock (Sheet.Gate) return Sheet.GetFormat(prop, R1, C1, R2, C2); }

        internal void SetFormat(string prop, object value) { lock (Sheet.Gate) Sheet.SetFormat(prop, R1, C1, R2, C2, value); }

        public Interior Interior { get { return new Interior(this); } }

        public Font Font { get { return new Font(this); } }

        public Borders Borders { get { return new Borders(this); } }

        public object HorizontalAlignment { get { return GetFormat("HorizontalAlignment"); } set { SetFormat("HorizontalAlignment", value); } }

        public object VerticalAlignment { get { return GetFormat("VerticalAlignment"); } set { SetFormat("VerticalAlignment", value); } }

        public object WrapText { get { return GetFormat("WrapText"); } set { SetFormat("WrapText", value); } }

        /// <summary>Applies to the whole rows of the range.</summary>
        public object RowHeight
        {
            // Rows that were never given a height read as null here, while Excel reports the
            // standard row height.
            get { lock (Sheet.Gate) return Sheet.GetFormat("RowHeight", R1, 1, R2, 1); }
            set { lock (Sheet.Gate) Sheet.SetFormat("RowHeight", R1, 1, R2, 1, value); }
        }

        /// <summary>The range's columns when it is a Columns range, otherwise its rows.</summary>
        public object Hidden
        {
            get
            {
                lock (Sheet.Gate)
                    return Kind == RangeKind.Columns ? Sheet.GetFormat("ColumnHidden", 1, C1, 1, C2) : Sheet.GetFormat("RowHidden", R1, 1, R2, 1);
            }
            set
            {
                // Any range hides its rows here, while Excel accepts Hidden only on a range that
                // spans entire rows or columns.
                lock (Sheet.Gate)
                {
                    if (Kind == RangeKind.Columns) Sheet.SetFormat("ColumnHidden", 1, C1, 1, C2, value);
                    else Sheet.SetFormat("RowHidden", R1, 1, R2, 1, value);
                }
            }
        }

        /// <summary>With no arguments, as Excel does: turns the sheet's AutoFilter on, or off if it is on.
        /// Filtering itself is not modelled; only Worksheet.AutoFilterMode/AutoFilter change.</summary>
        public object AutoFilter()
        {
            lock (Sheet.Gate) Sheet.AutoFilterMode = !Sheet.AutoFilterMode;
            return true;
        }

        /// <summary>The stand-in never creates hyperlinks, so there is nothing to clear.</summary>
        public void ClearHyperlinks() { }

        /// <summary>Makes the range's sheet the active sheet; its workbook must be the active one.</summary>
        public void Activate() { Application.ActivateSheetOf(this); }
    }

    /// <summary>What Worksheet.Range returns: Range[address] or Range[cell1, cell2] (address or Range each).</summary>
    public sealed class RangeIndexer
    {
        private readonly Worksheet _sheet;

        internal RangeIndexer(Worksheet sheet) { _sheet = sheet; }

        public Range this[object Cell1, object Cell2 = null]
        {
            get
            {
                var a = Resolve(Cell1);
                if (Args.IsAbsent(Cell2)) return a;
                var b = Resolve(Cell2);
                return new Range(_sheet, Math.Min(a.R1, b.R1), Math.Min(a.C1, b.C1), Math.Max(a.R2, b.R2), Math.Max(a.C2, b.C2), RangeKind.Cells);
            }
        }

        private Range Resolve(object cell)
        {
            var range = cell as Range;
            if (range != null)
            {
                if (range.Sheet != _sheet) throw new ArgumentException("The range belongs to another sheet.");
                return range;
            }
            var address = cell as string;
            if (address == null) throw new ArgumentException("Expected an address such as \"A1:B2\" or a Range.");
            // Comma unions, whole-row or whole-column addresses such as "A:A" or "1:3",
            // sheet-qualified addresses and defined names all fail to parse here, though Excel
            // accepts them.
            var parts = new string(address.Where(ch => !char.IsWhiteSpace(ch) && ch != '$').ToArray()).ToUpperInvariant().Split(':');
            if (parts.Length > 2) throw new ArgumentException("Bad address '" + address + "'.");
            int r1, c1, r2, c2;
            ParseCell(parts[0], address, out r1, out c1);
            if (parts.Length == 2) ParseCell(parts[1], address, out r2, out c2);
            else { r2 = r1; c2 = c1; }
            return new Range(_sheet, Math.Min(r1, r2), Math.Min(c1, c2), Math.Max(r1, r2), Math.Max(c1, c2), RangeKind.Cells);
        }

        private static void ParseCell(string s, string address, out int row, out int column)
        {
            int i = 0;
            while (i < s.Length && s[i] >= 'A' && s[i] <= 'Z') i++;
            if (i == 0 || !int.TryParse(s.Substring(i), NumberStyles.None, CultureInfo.InvariantCulture, out row))
                throw new ArgumentException("Bad address '" + address + "'.");
            column = Args.ColumnNumber(s.Substring(0, i));
        }
    }

    /// <summary>What Range.Value returns: Value[Type.Missing] gives the raw value or array.</summary>
    public sealed class RangeValue
    {
        internal readonly object Raw;

        internal RangeValue(object raw) { Raw = raw; }

        /// <summary>
        /// The data type argument is ignored here, while Excel returns other forms for some types,
        /// such as XML for xlRangeValueXMLSpreadsheet.
        /// </summary>
        public object this[object RangeValueDataType] { get { return Raw; } }

        public static implicit operator RangeValue(object[,] v) { return v == null ? null : new RangeValue(v); }

        public static explicit operator string(RangeValue v) { return v == null ? null : (string)v.Raw; }

        public override string ToString() { return Raw == null ? "" : Convert.ToString(Raw, CultureInfo.InvariantCulture); }
    }

    public sealed class Interior
    {
        private readonly Range _range;
        internal Interior(Range range) { _range = range; }
        /// <summary>
        /// An unset fill reads as null here, while Excel reports the default color of an unfilled
        /// cell.
        /// </summary>
        public object Color { get { return _range.GetFormat("Interior.Color"); } set { _range.SetFormat("Interior.Color", value); } }
    }

    public sealed class Font
    {
        private readonly Range _range;
        internal Font(Range range) { _range = range; }
        public object Color { get { return _range.GetFormat("Font.Color"); } set { _range.SetFormat("Font.Color", value); } }
        public object Name { get { return _range.GetFormat("Font.Name"); } set { _range.SetFormat("Font.Name", value); } }
        public object Size { get { return _range.GetFormat("Font.Size"); } set { _range.SetFormat("Font.Size", value); } }
        public object Bold { get { return _range.GetFormat("Font.Bold"); } set { _range.SetFormat("Font.Bold", value); } }
    }

    public sealed class Borders
    {
        private readonly Range _range;
        internal Borders(Range range) { _range = range; }
        public object Color { get { return _range.GetFormat("Borders.Color"); } set { _range.SetFormat("Borders.Color", value); } }
        public object LineStyle { get { return _range.GetFormat("Borders.LineStyle"); } set { _range.SetFormat("Borders.LineStyle", value); } }
    }

    /// <summary>Present (non-null) on a sheet whose AutoFilterMode is true.</summary>
    public sealed class AutoFilter
    {
        internal AutoFilter() { }
    }

    internal static class Args
    {
        /// <summary>null and Type.Missing both mean "not given".</summary>
        public static bool IsAbsent(object o) { return o == null || o is System.Reflection.Missing; }

        /// <summary>A number, or (when letters is true) a column name such as "AV".</summary>
        public static int Index(object o, bool letters)
        {
            if (IsAbsent(o)) throw new ArgumentException("An index is required.");
            var s = o as string;
            if (s == null) return Convert.ToInt32(o, CultureInfo.InvariantCulture);
            int n;
            if (int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) return n;
            if (letters) return ColumnNumber(s.Trim().ToUpperInvariant());
            throw new ArgumentException("Bad index '" + s + "'.");
        }

        public static int ColumnNumber(string letters)
        {
            int c = 0;
            foreach (var ch in letters)
            {
                if (ch < 'A' || ch > 'Z' || c > Worksheet.MaxColumns) throw new ArgumentException("Bad column '" + letters + "'.");
                c = c * 26 + (ch - 'A' + 1);
            }
            return c;
        }
    }
}
