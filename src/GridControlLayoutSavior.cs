using System.IO;
using DevExpress.Xpf.Grid;

namespace Audit
{
    /// <summary>
    /// Saves a grid's column layout to a file and restores it, through the grid's own layout
    /// serialization.
    /// </summary>
    public class GridControlLayoutSavior
    {
        public void SaveLayout(GridControl grid, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            grid.SaveLayoutToXml(path);
        }

        public void LoadSavedLayout(GridControl grid, string path)
        {
            grid.RestoreLayoutFromXml(path);
        }
    }
}
