using System.IO;
using System.Linq;
using DevExpress.Xpf.Grid;

namespace Audit
{
    /// <summary>
    /// Saves a grid's column layout to a file and restores it: one line per column with its
    /// field name, visibility and position. Columns the grid no longer has, and lines in another
    /// form, are skipped.
    /// </summary>
    public class GridControlLayoutSavior
    {
        public void SaveLayout(GridControl grid, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, grid.Columns.Select(c => c.FieldName + "\t" + c.Visible + "\t" + c.VisibleIndex));
        }

        public void LoadSavedLayout(GridControl grid, string path)
        {
            foreach (var fields in File.ReadAllLines(path).Select(l => l.Split('\t')).Where(f => f.Length == 3))
            {
                var column = grid.Columns.FirstOrDefault(c => c.FieldName == fields[0]);
                if (column != null && bool.TryParse(fields[1], out var visible) && int.TryParse(fields[2], out var index))
                {
                    column.Visible = visible;
                    column.VisibleIndex = index;
                }
            }
        }
    }
}
