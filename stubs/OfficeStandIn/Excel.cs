// Stand-in for Excel's object model (Microsoft.Office.Interop.Excel): plain in-memory behaviour so
// the add-in runs without Excel. This file: enums, event delegates, Application (with the harness
// members a host calls), Window, Workbook, Sheets and Worksheet with its sparse cell and format store.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlCellType { xlCellTypeLastCell = 11 }
    public enum XlDirection { xlUp = -4162 }
    public enum XlSortOrder { xlAscending = 1 }          // Sort also honours 2 (descending) by value
    public enum XlYesNoGuess { xlNo = 2 }                // Sort also honours 1 (header row) by value
    public enum XlSortOrientation { xlSortColumns = 1 }
    public enum XlSortMethod { xlPinYin = 1 }
    public enum XlSortDataOption { xlSortNormal = 0 }
    public enum XlHAlign { xlHAlignCenter = -4108 }
    public enum XlLineStyle { xlContinuous = 1 }

    public delegate void AppEvents_WorkbookActivateEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookBeforeCloseEventHandler(Workbook Wb, ref bool Cancel);
    public delegate void AppEvents_SheetChangeEventHandler(object Sh, Range Target);

    public class Application
    {
        private readonly object _gate = new object();
        private readonly List<Workbook> _open = new List<Workbook>();
        private Workbook _activeWorkbook;
        private Worksheet _activeSheet;

        public event AppEvents_WorkbookActivateEventHandler WorkbookActivate;
        public event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
        public event AppEvents_SheetChangeEventHandler SheetChange;

        public Workbook ActiveWorkbook { get { lock (_gate) return _activeWorkbook; } }

        public object ActiveSheet { get { lock (_gate) return _activeSheet; } }

        /// <summary>The active workbook's window; null when no workbook is active.</summary>
        public Window ActiveWindow { get { var wb = ActiveWorkbook; return wb == null ? null : wb.Window; } }

        /// <summary>Harness: an open workbook with these sheets ("Sheet1" if none), not yet active.</summary>
        public Workbook CreateWorkbook(string name, params string[] sheetNames)
        {
            var wb = new Workbook(this, name, sheetNames == null || sheetNames.Length == 0 ? new[] { "Sheet1" } : sheetNames);
            lock (_gate) _open.Add(wb);
            return wb;
        }

        /// <summary>Harness: makes wb active with its first sheet, then raises WorkbookActivate.</summary>
        public void ActivateWorkbook(Workbook wb)
        {
            lock (_gate)
            {
                CheckOpen(wb);
                _activeWorkbook = wb;
                _activeSheet = (Worksheet)wb.Sheets[1];
            }
            var handler = WorkbookActivate;
            if (handler != null) handler(wb);
        }

        /// <summary>Harness: raises WorkbookBeforeClose; unless cancelled, closes wb and returns true.</summary>
        public bool CloseWorkbook(Workbook wb)
        {
            lock (_gate) CheckOpen(wb);
            bool cancel = false;
            var handler = WorkbookBeforeClose;
            if (handler != null) handler(wb, ref cancel);
            if (cancel) return false;
            lock (_gate)
            {
                _open.Remove(wb);
                if (_activeWorkbook == wb)
                {
                    _activeWorkbook = null;
                    _activeSheet = null;
                }
            }
            return true;
        }

        /// <summary>Harness: a user's edit. Writes the value, then raises SheetChange(sheet, cell).
        /// Writes made by code never raise SheetChange.</summary>
        public void EditCell(Worksheet sheet, int row, int column, object value)
        {
            if (sheet == null) throw new ArgumentNullException("sheet");
            Range cell = sheet.Cells[row, column];
            // Only this harness edit raises SheetChange, while in Excel, cell changes made through
            // the object model raise it as well.
            cell.Value2 = value;
            var handler = SheetChange;
            if (handler != null) handler(sheet, cell);
        }

        internal void ActivateSheetOf(Range range)
        {
            lock (_gate)
            {
                if (_activeWorkbook != range.Sheet.Workbook)
                    throw new InvalidOperationException("Activate failed: the range's workbook is not the active workbook.");
                _activeSheet = range.Sheet;
            }
        }

        private void CheckOpen(Workbook wb)
        {
            if (wb == null) throw new ArgumentNullException("wb");
            if (!_open.Contains(wb)) throw new InvalidOperationException("Workbook '" + wb.Name + "' is not open in this Application.");
        }
    }

    public class Window
    {
        private volatile bool _freezePanes;

        internal Window() { }

        public bool FreezePanes { get { return _freezePanes; } set { _freezePanes = value; } }
    }

    public class Workbook
    {
        private readonly object _gate = new object();
        private readonly DocumentProperties _customDocumentProperties = new DocumentProperties();
        private bool _protectStructure;
        internal readonly Window Window = new Window();

        internal Workbook(Application application, string name, string[] sheetNames)
        {
            Application = application;
            Name = name;
            var sheets = new List<Worksheet>();
            foreach (var sheetName in sheetNames)
            {
                if (sheets.Any(s => string.Equals(s.Name, sheetName, StringComparison.OrdinalIgnoreCase)))
                    throw new ArgumentException("Duplicate sheet name '" + sheetName + "'.", "sheetNames");
                sheets.Add(new Worksheet(this, sheetName));
            }
            Sheets = new Sheets(sheets);
        }

        public Application Application { get; private set; }

        public string Name { get; private set; }

        public Sheets Sheets { get; private set; }

        public DocumentProperties CustomDocumentProperties { get { return _customDocumentProperties; } }

        /// <summary>Stored only; the password is not checked.</summary>
        public void Protect(object Password = null, object Structure = null, object Windows = null)
        {
            // The Windows argument is ignored here, while Excel uses it to protect the workbook's
            // window positions and sizes.
            lock (_gate) _protectStructure = !Args.IsAbsent(Structure) && Convert.ToBoolean(Structure, CultureInfo.InvariantCulture);
        }

        public void Unprotect(object Password = null)
        {
            // Protection is cleared whatever password is given, while Excel refuses to unprotect a
            // password-protected workbook when the password is wrong.
            lock (_gate) _protectStructure = false;
        }

        public bool ProtectStructure { get { lock (_gate) return _protectStructure; } }
    }

    public class Sheets : IEnumerable
    {
        private readonly List<Worksheet> _sheets;

        internal Sheets(List<Worksheet> sheets) { _sheets = sheets; }

        public int Count { get { return _sheets.Count; } }

        /// <summary>1-based position, or a sheet name.</summary>
        public object this[object Index]
        {
            get
            {
                var name = Index as string;
                if (name != null)
                {
                    var found = _sheets.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
                    if (found == null) throw new ArgumentException("No sheet named '" + name + "'.", "Index");
                    return found;
                }
                int i = Args.Index(Index, false);
                // A bad position throws ArgumentOutOfRangeException and a bad name throws
                // ArgumentException here, while Excel's interop raises a COMException for an
                // invalid index.
                if (i < 1 || i > _sheets.Count) throw new ArgumentOutOfRangeException("Index", i, "No sheet at this position.");
                return _sheets[i - 1];
            }
        }

        public IEnumerator GetEnumerator() { return _sheets.ToArray().GetEnumerator(); }
    }

    public interface _Worksheet
    {
        void Protect(object Password = null);
    }

    public class Worksheet : _Worksheet
    {
        internal const int MaxRows = 1048576, MaxColumns = 16384;

        /// <summary>Every read and write of this sheet's cells and formats holds this lock.</summary>
        internal readonly object Gate = new object();
        internal readonly Dictionary<long, object> CellValues = new Dictionary<long, object>();
        internal readonly List<FormatLayer> Layers = new List<FormatLayer>();
        internal static readonly object Unset = new object();
        private bool _protectContents, _autoFilterMode;

        internal Worksheet(Workbook workbook, string name)
        {
            Workbook = workbook;
            Name = name;
        }

        internal Workbook Workbook { get; private set; }

        public string Name { get; private set; }

        /// <summary>From the first filled row/column to the last filled row/column (A1 on an empty sheet).</summary>
        public Range UsedRange
        {
            get
            {
                lock (Gate)
                {
                    int r1, c1, r2, c2;
                    // Only cells holding values count toward the used range here, while Excel's
                    // UsedRange also takes in cells that carry only formatting.
                    if (!Bounds(out r1, out c1, out r2, out c2)) return new Range(this, 1, 1, 1, 1, RangeKind.Cells);
                    return new Range(this, r1, c1, r2, c2, RangeKind.Cells);
                }
            }
        }

        public Range Cells { get { return new Range(this, 1, 1, MaxRows, MaxColumns, RangeKind.Cells); } }

        public Range Rows { get { return new Range(this, 1, 1, MaxRows, MaxColumns, RangeKind.Rows); } }

        public Range Columns { get { return new Range(this, 1, 1, MaxRows, MaxColumns, RangeKind.Columns); } }

        public RangeIndexer Range { get { return new RangeIndexer(this); } }

        /// <summary>Null unless AutoFilterMode is true.</summary>
        public AutoFilter AutoFilter { get { lock (Gate) return _autoFilterMode ? new AutoFilter() : null; } }

        public bool AutoFilterMode
        {
            get { lock (Gate) return _autoFilterMode; }
            // True is accepted here, while Excel lets code set AutoFilterMode only to false and
            // turns filtering on through Range.AutoFilter.
            set { lock (Gate) _autoFilterMode = value; }
        }

        /// <summary>Stored only: writes to a protected sheet are not refused and the password is not checked.</summary>
        public void Protect(object Password = null) { lock (Gate) _protectContents = true; }

        /// <summary>
        /// The password is ignored here, while Excel rejects a wrong password when the sheet was
        /// protected with one.
        /// </summary>
        public void Unprotect(object Password = null) { lock (Gate) _protectContents = false; }

        public bool ProtectContents { get { lock (Gate) return _protectContents; } }

        // ---- cell store (callers hold Gate) ----

        internal static long Key(int row, int column) { return ((long)row << 16) | (long)column; }
        internal static int RowOf(long key) { return (int)(key >> 16); }
        internal static int ColumnOf(long key) { return (int)(key & 0xFFFF); }

        internal object Get(int row, int column)
        {
            object v;
            return CellValues.TryGetValue(Key(row, column), out v) ? v : null;
        }

        internal void Set(int row, int column, object value)
        {
            value = Normalize(value);
            if (value == null) CellValues.Remove(Key(row, column));
            else CellValues[Key(row, column)] = value;
        }

        /// <summary>null, "" and missing are empty; numbers become double.</summary>
        internal static object Normalize(object v)
        {
            var wrapped = v as RangeValue;
            if (wrapped != null) v = wrapped.Raw;
            if (v == null || v is DBNull || v is System.Reflection.Missing) return null;
            var s = v as string;
            if (s != null) return s.Length == 0 ? null : s;
            if (v is double) return v;
            if (v is int || v is long || v is short || v is byte || v is sbyte || v is uint || v is ulong || v is ushort || v is float || v is decimal)
                return Convert.ToDouble(v, CultureInfo.InvariantCulture);
            return v;
        }

        internal bool Bounds(out int r1, out int c1, out int r2, out int c2)
        {
            r1 = c1 = int.MaxValue;
            r2 = c2 = 0;
            foreach (var key in CellValues.Keys)
            {
                int r = RowOf(key), c = ColumnOf(key);
                if (r < r1) r1 = r;
                if (r > r2) r2 = r;
                if (c < c1) c1 = c;
                if (c > c2) c2 = c;
            }
            return r2 > 0;
        }

        internal void ClearArea(int r1, int c1, int r2, int c2)
        {
            foreach (var key in CellValues.Keys.ToList())
            {
                int r = RowOf(key), c = ColumnOf(key);
                if (r >= r1 && r <= r2 && c >= c1 && c <= c2) CellValues.Remove(key);
            }
        }

        /// <summary>Deletes rows r1..r2 within columns c1..c2 and moves the cells below up. For whole
        /// rows the formats move up too.</summary>
        internal void DeleteShiftUp(int r1, int c1, int r2, int c2)
        {
            int n = r2 - r1 + 1;
            var kept = new List<KeyValuePair<long, object>>();
            foreach (var kv in CellValues)
            {
                int r = RowOf(kv.Key), c = ColumnOf(kv.Key);
                if (c < c1 || c > c2 || r < r1) kept.Add(kv);
                else if (r > r2) kept.Add(new KeyValuePair<long, object>(Key(r - n, c), kv.Value));
            }
            CellValues.Clear();
            foreach (var kv in kept) CellValues[kv.Key] = kv.Value;

            // When only some columns are deleted, formats stay at their old rows, while Excel
            // moves cell formatting up together with the shifted cells.
            if (c1 != 1 || c2 != MaxColumns) return;
            foreach (var layer in Layers.ToList())
            {
                if (layer.Prop == "ColumnHidden") continue;
                int a = layer.R1 < r1 ? layer.R1 : layer.R1 > r2 ? layer.R1 - n : r1;
                int b = layer.R2 == MaxRows ? MaxRows : layer.R2 < r1 ? layer.R2 : layer.R2 > r2 ? layer.R2 - n : r1 - 1;
                if (a > b) Layers.Remove(layer);
                else { layer.R1 = a; layer.R2 = b; }
            }
        }

        // ---- format store: layers over areas, the last one wins (callers hold Gate) ----

        internal void SetFormat(string prop, int r1, int c1, int r2, int c2, object value)
        {
            Layers.RemoveAll(l => l.Prop == prop && l.R1 >= r1 && l.R2 <= r2 && l.C1 >= c1 && l.C2 <= c2);
            Layers.Add(new FormatLayer { Prop = prop, R1 = r1, C1 = c1, R2 = r2, C2 = c2, Value = value });
        }

        /// <summary>The value shared by every cell of the area; null when unset or mixed.</summary>
        internal object GetFormat(string prop, int r1, int c1, int r2, int c2)
        {
            if ((long)(r2 - r1 + 1) * (c2 - c1 + 1) <= 1 << 18)
            {
                var grid = PaintFormat(prop, r1, c1, r2, c2);
                object first = grid[0, 0];
                foreach (var v in grid)
                    if (!Equals(v, first)) return null;
                // An area that no layer covers reads as null here, while Excel reports the default
                // format of unformatted cells, such as the standard font name and size.
                return first == Unset ? null : first;
            }
            object seen = Unset;
            for (int i = Layers.Count - 1; i >= 0; i--)
            {
                var l = Layers[i];
                if (l.Prop != prop || l.R1 > r2 || l.R2 < r1 || l.C1 > c2 || l.C2 < c1) continue;
                if (seen == Unset) seen = l.Value;
                else if (!Equals(seen, l.Value)) return null;
                if (l.R1 <= r1 && l.R2 >= r2 && l.C1 <= c1 && l.C2 >= c2) return seen;
            }
            return null;
        }

        /// <summary>Each cell's effective value (Unset where no layer applies).</summary>
        internal object[,] PaintFormat(string prop, int r1, int c1, int r2, int c2)
        {
            var grid = new object[r2 - r1 + 1, c2 - c1 + 1];
            for (int i = 0; i < grid.GetLength(0); i++)
                for (int j = 0; j < grid.GetLength(1); j++) grid[i, j] = Unset;
            foreach (var l in Layers)
            {
                if (l.Prop != prop) continue;
                for (int r = Math.Max(r1, l.R1); r <= Math.Min(r2, l.R2); r++)
                    for (int c = Math.Max(c1, l.C1); c <= Math.Min(c2, l.C2); c++) grid[r - r1, c - c1] = l.Value;
            }
            return grid;
        }
    }

    internal sealed class FormatLayer
    {
        public string Prop;
        public int R1, C1, R2, C2;
        public object Value;
    }
}
