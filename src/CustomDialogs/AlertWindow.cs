using System.Linq;
using System.Windows;

namespace Audit.ClientsideLibrary.Alerts
{
    /// <summary>
    /// A window that shows an alert.
    /// </summary>
    public class AlertWindow : Window
    {
        /// <summary>
        /// Closes every alert window still open, as the main window does when it shuts down.
        /// </summary>
        public static void CloseAll()
        {
            foreach (var alert in Application.Current.Windows.OfType<AlertWindow>().ToList())
            {
                alert.Close();
            }
        }
    }
}
