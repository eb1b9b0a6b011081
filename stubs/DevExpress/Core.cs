// Stand-in for DevExpress.Xpf.Core: DXWindow and the tab control are the WPF types they extend
// and ThemeManager applies no theme, as only a renderer could (plain stand-ins); DXMessageBox
// hands on to WPF's MessageBox (working replacement).
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Core
{
    public class DXWindow : Window { }

    public class DXTabControl : TabControl { }

    public class DXTabItem : TabItem { }

    public static class DXMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText) => MessageBox.Show(messageBoxText);

        public static MessageBoxResult Show(string messageBoxText, string caption) => MessageBox.Show(messageBoxText, caption);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button) => MessageBox.Show(messageBoxText, caption, button);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) => MessageBox.Show(messageBoxText, caption, button, icon);

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) => MessageBox.Show(owner, messageBoxText, caption, button, icon);
    }

    public class Theme
    {
        /// <summary>
        /// All three arguments are dropped, so no theme here carries a name; DevExpress's Theme
        /// keeps them as Name, FullName and Category.
        /// </summary>
        public Theme(string name, string fullName = null, string category = null)
        {
        }

        public static Theme DeepBlue { get; } = new Theme("DeepBlue");
        public static Theme DXStyle { get; } = new Theme("DXStyle");
        public static Theme LightGray { get; } = new Theme("LightGray");
        public static Theme MetropolisDark { get; } = new Theme("MetropolisDark");
        public static Theme MetropolisLight { get; } = new Theme("MetropolisLight");
        public static Theme Office2010Black { get; } = new Theme("Office2010Black");
        public static Theme Office2010Blue { get; } = new Theme("Office2010Blue");
        public static Theme Office2010Silver { get; } = new Theme("Office2010Silver");
        public static Theme Office2013 { get; } = new Theme("Office2013");
        public static Theme Office2013DarkGray { get; } = new Theme("Office2013DarkGray");
        public static Theme Office2013LightGray { get; } = new Theme("Office2013LightGray");
        public static Theme Seven { get; } = new Theme("Seven");
        public static Theme TouchlineDark { get; } = new Theme("TouchlineDark");
        public static Theme VS2010 { get; } = new Theme("VS2010");
    }

    public static class ThemeManager
    {
        public static void SetThemeName(DependencyObject element, string themeName) { }

        public static void SetTheme(DependencyObject element, Theme theme) { }
    }
}
