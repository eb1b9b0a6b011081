// Stand-in for MahApps.Metro's ProgressRing (plain stand-in): the WPF control it extends.
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    public class ProgressRing : Control { }
}
