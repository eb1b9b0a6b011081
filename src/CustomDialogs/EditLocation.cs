using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using Audit.Data.ViewModels;

namespace Audit.CustomDialogs
{
    /// <summary>
    /// The content of the "Manage Locations" window: the selected locations (all of them when
    /// none is selected) with their vehicle's name, VIN and description to edit. The edits go
    /// straight to the tracked vehicles; the window's owner saves when it closes.
    /// </summary>
    public class EditLocation : UserControl
    {
        public EditLocation(MainViewModel mainViewModel)
        {
            var locations = mainViewModel.LocationViewModel.Locations;
            var selected = locations.Where(l => l.IsSelected).ToList();
            var grid = new DataGrid
            {
                AutoGenerateColumns = false,
                CanUserAddRows = false,
                CanUserDeleteRows = false,
                ItemsSource = selected.Any() ? selected : locations.ToList()
            };
            grid.Columns.Add(new DataGridTextColumn { Header = "Location", Binding = new Binding("Name"), IsReadOnly = true });
            grid.Columns.Add(new DataGridTextColumn { Header = "Vehicle", Binding = new Binding("Vehicle.Name") });
            grid.Columns.Add(new DataGridTextColumn { Header = "VIN", Binding = new Binding("Vehicle.Vin") });
            grid.Columns.Add(new DataGridTextColumn { Header = "Description", Binding = new Binding("Vehicle.Description") });
            Content = grid;
        }
    }
}
