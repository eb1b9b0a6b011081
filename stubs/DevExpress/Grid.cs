// Stand-in for the DevExpress WPF grid (DevExpress.Xpf.Grid; plain stand-in, with working
// replacements for the CSV/XLSX export and the layout save and load): rows come from ItemsSource
// in list order (a row handle is the list index; no grouping, sorting or filtering), cell values
// from the columns' FieldName or, for unbound columns, from CustomUnboundColumnData.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using ClosedXML.Excel;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.XtraPrinting;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False }
}

namespace DevExpress.Data
{
    public enum UnboundColumnType { Bound, Decimal }
}

namespace DevExpress.Xpf.Grid
{
    public class GridColumn
    {
        public string Name { get; set; }
        public object Header { get; set; }
        public string FieldName { get; set; }
        public object Tag { get; set; }
        public bool ReadOnly { get; set; }
        public bool Visible { get; set; } = true;
        public int VisibleIndex { get; set; }
        public double Width { get; set; }
        public bool AllowPrinting { get; set; } = true;
        public UnboundColumnType UnboundType { get; set; }
        public DefaultBoolean AllowEditing { get; set; }
        public DefaultBoolean AllowResizing { get; set; }
        public DefaultBoolean AllowGrouping { get; set; }
        public DefaultBoolean AllowSorting { get; set; }
        public DataTemplate CellTemplate { get; set; }
        public ButtonEditSettings EditSettings { get; set; }
    }

    public class GridColumnCollection : ObservableCollection<GridColumn>
    {
        public GridColumn GetColumnByName(string name) => this.FirstOrDefault(c => c.Name == name);
    }

    public class GridControl : Control
    {
        private TableView view;

        public object ItemsSource { get; set; }
        public GridColumnCollection Columns { get; } = new GridColumnCollection();
        public object SelectedItem { get; set; }
        public bool ShowLoadingPanel { get; set; }

        public TableView View
        {
            get => view;
            set
            {
                view = value;
                if (value != null)
                    value.Grid = this;
            }
        }

        public event EventHandler<GridColumnDataEventArgs> CustomUnboundColumnData;
        public event EventHandler<CustomColumnDisplayTextEventArgs> CustomColumnDisplayText;

        internal List<object> Rows => (ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();

        public int VisibleRowCount => Rows.Count;

        /// <summary>Rows are read from ItemsSource each time, so there is nothing to refresh.</summary>
        public void RefreshData() { }
        public void ClearGrouping() { }

        public object GetRow(int rowHandle) => rowHandle >= 0 && rowHandle < VisibleRowCount ? Rows[rowHandle] : null;
        public int GetListIndexByRowHandle(int rowHandle) => rowHandle;
        public int GetRowHandleByVisibleIndex(int visibleIndex) => visibleIndex;
        public bool IsGroupRowHandle(int rowHandle) => false;
        public bool IsGroupRowExpanded(int rowHandle) => false;
        public int GetChildRowCount(int rowHandle) => 0;
        public int GetChildRowHandle(int rowHandle, int childIndex) => -1;

        /// <summary>
        /// Gives the selected item's index, or none; DevExpress returns the handle of every
        /// selected row when several are selected.
        /// </summary>
        public int[] GetSelectedRowHandles()
        {
            int index = Rows.IndexOf(SelectedItem);
            return SelectedItem == null || index < 0 ? new int[0] : new[] { index };
        }

        public object GetCellValue(int rowHandle, GridColumn column) => GetCellValue(GetRow(rowHandle), rowHandle, column);

        private object GetCellValue(object row, int rowHandle, GridColumn column)
        {
            if (row == null)
                return null;
            if (column.UnboundType != UnboundColumnType.Bound)
            {
                var args = new GridColumnDataEventArgs { Column = column, ListSourceRowIndex = rowHandle, IsGetData = true };
                CustomUnboundColumnData?.Invoke(this, args);
                return args.Value;
            }
            foreach (string part in (column.FieldName ?? "").Split('.'))
                row = row?.GetType().GetProperty(part)?.GetValue(row);
            return row;
        }

        public Task<object> GetRowValueAsync(int rowHandle, string fieldName)
        {
            var column = Columns.FirstOrDefault(c => c.FieldName == fieldName) ?? new GridColumn { FieldName = fieldName };
            return Task.FromResult(GetCellValue(rowHandle, column));
        }

        internal string GetCellDisplayText(object row, int rowHandle, GridColumn column)
        {
            object value = GetCellValue(row, rowHandle, column);
            var args = new CustomColumnDisplayTextEventArgs { Column = column, Value = value, ListSourceIndex = rowHandle, DisplayText = value?.ToString() ?? "" };
            CustomColumnDisplayText?.Invoke(this, args);
            return args.DisplayText;
        }

        /// <summary>The columns that are shown and exported: visible, printable ones, in VisibleIndex order.</summary>
        internal List<GridColumn> ExportColumns => Columns.Where(c => c.Visible && c.AllowPrinting).OrderBy(c => c.VisibleIndex).ToList();

        /// <summary>Writes each column's layout (visibility, position, width) to an XML file.</summary>
        public void SaveLayoutToXml(string path)
        {
            // The file keeps only these five attributes per column and is not DevExpress's layout
            // format, which also holds sorting, grouping and filtering.
            new XElement("Layout", Columns.Select(c => new XElement("Column", new XAttribute("FieldName", c.FieldName ?? ""), new XAttribute("Name", c.Name ?? ""),
                new XAttribute("Visible", c.Visible), new XAttribute("VisibleIndex", c.VisibleIndex), new XAttribute("Width", c.Width)))).Save(path);
        }

        /// <summary>Gives the columns present the layout stored for them by SaveLayoutToXml.</summary>
        public void RestoreLayoutFromXml(string path)
        {
            foreach (var saved in XElement.Load(path).Elements("Column"))
            {
                var column = Columns.FirstOrDefault(c => (c.FieldName ?? "") == (string)saved.Attribute("FieldName") && (c.Name ?? "") == (string)saved.Attribute("Name"));
                if (column == null)
                    continue;
                column.Visible = (bool)saved.Attribute("Visible");
                column.VisibleIndex = (int)saved.Attribute("VisibleIndex");
                column.Width = (double)saved.Attribute("Width");
            }
        }
    }

    public class TableView
    {
        public GridControl Grid { get; internal set; }
        public bool AutoWidth { get; set; } = true;

        public object FocusedRow
        {
            get => Grid?.SelectedItem;
            set => Grid.SelectedItem = value;
        }

        /// <summary>
        /// Never raised here, as no cell editor exists; DevExpress raises it while the user edits a
        /// cell.
        /// </summary>
        public event EventHandler<CellValueChangedEventArgs> CellValueChanging;

        /// <summary>There is no cell editor holding an uncommitted value.</summary>
        public void PostEditor() { }
        /// <summary>Column widths are only measured by a renderer.</summary>
        public void BestFitColumns() { }
        public void MoveFocusedRow(int rowHandle) => FocusedRow = Grid.GetRow(rowHandle);

        private IEnumerable<string[]> ExportRows(List<GridColumn> columns)
        {
            yield return columns.Select(c => (c.Header ?? c.FieldName)?.ToString() ?? "").ToArray();
            var rows = Grid.Rows;
            for (int handle = 0; handle < rows.Count; handle++)
                yield return columns.Select(c => Grid.GetCellDisplayText(rows[handle], handle, c)).ToArray();
        }

        /// <summary>Writes the exported columns' headers, then each row's displayed text, as CSV.</summary>
        public void ExportToCsv(string path, CsvExportOptions options)
        {
            string Quote(string s) => s.Contains(options.Separator) || s.Contains("\"") || s.Contains("\n") ? "\"" + s.Replace("\"", "\"\"") + "\"" : s;
            // Of the options only Separator is read; DevExpress's CSV export also honours its
            // other settings, such as the encoding.
            File.WriteAllLines(path, ExportRows(Grid.ExportColumns).Select(r => string.Join(options.Separator, r.Select(Quote))));
        }

        /// <summary>Writes the same table as ExportToCsv to the first sheet of a workbook, through ClosedXML.</summary>
        public void ExportToXlsx(string path, XlsxExportOptions options)
        {
            // The options are not read and each cell, headers included, gets its text as a string;
            // DevExpress's export applies the options.
            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.Worksheets.Add("Sheet1");
                int r = 1;
                foreach (var row in ExportRows(Grid.ExportColumns))
                {
                    for (int c = 0; c < row.Length; c++)
                        sheet.Cell(r, c + 1).Value = row[c];
                    r++;
                }
                workbook.SaveAs(path);
            }
        }
    }

    /// <summary>
    /// A cell element's row is the row object it shows (its DataContext), and its row handle that
    /// row's place in the rows of the grid that holds the element.
    /// </summary>
    public class RowData
    {
        public object Row { get; private set; }
        public int? RowHandle { get; private set; }

        public static RowData GetRowData(DependencyObject element)
        {
            object row = (element as FrameworkElement)?.DataContext;
            DependencyObject parent = element;
            while (parent != null && !(parent is GridControl))
                parent = LogicalTreeHelper.GetParent(parent) ?? (parent is Visual ? VisualTreeHelper.GetParent(parent) : null);
            int index = (parent as GridControl)?.Rows.IndexOf(row) ?? -1;
            return new RowData { Row = row, RowHandle = index >= 0 ? index : (int?)null };
        }
    }

    public class GridColumnDataEventArgs : EventArgs
    {
        public GridColumn Column { get; internal set; }
        public int ListSourceRowIndex { get; internal set; }
        public bool IsGetData { get; internal set; }
        public object Value { get; set; }
    }

    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public GridColumn Column { get; internal set; }
        public object Value { get; internal set; }
        public int ListSourceIndex { get; internal set; }
        public string DisplayText { get; set; }
    }

    public class CellValueChangedEventArgs : RoutedEventArgs
    {
        public GridColumn Column { get; internal set; }
        public object Value { get; internal set; }
        public int RowHandle { get; internal set; }
    }
}
