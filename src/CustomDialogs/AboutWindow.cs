using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Audit
{
    /// <summary>
    /// Shows the program's name and version.
    /// </summary>
    public class AboutWindow : Window
    {
        public AboutWindow()
        {
            Title = "About Audit";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = "Audit v. " + Assembly.GetExecutingAssembly().GetName().Version, FontWeight = FontWeights.Bold });
            panel.Children.Add(new TextBlock { Text = "Audits how vehicle doors close.", Margin = new Thickness(0, 5, 0, 10) });
            panel.Children.Add(new Button { Content = "OK", IsDefault = true, IsCancel = true, Width = 75, HorizontalAlignment = HorizontalAlignment.Right });
            Content = panel;
        }
    }
}
