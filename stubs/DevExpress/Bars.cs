// Stand-in for the DevExpress WPF bars and ribbon (DevExpress.Xpf.Bars, DevExpress.Xpf.Ribbon;
// plain stand-in): the ribbon window is a WPF Window; the ribbon holds its pages, the pages their
// groups and the groups and sub-menus their bar items, which hold what the code sets on them.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Bars
{
    public enum GlyphSize { Large }

    public class ItemClickEventArgs : RoutedEventArgs
    {
        public BarItem Item { get; }
    }

    public class BarItem : FrameworkContentElement
    {
        public object Content { get; set; }
        public ImageSource Glyph { get; set; }
        public ImageSource LargeGlyph { get; set; }
        public GlyphSize GlyphSize { get; set; }

        /// <summary>Raised when the item is clicked in the ribbon, which only a renderer shows.</summary>
        public event EventHandler<ItemClickEventArgs> ItemClick;
    }

    public class BarButtonItem : BarItem { }

    public class BarCheckItem : BarItem
    {
        public bool? IsChecked { get; set; }
    }

    public class BarSubItem : BarItem
    {
        public ObservableCollection<BarItem> Items { get; } = new ObservableCollection<BarItem>();
    }

    public class BarStaticItem : BarItem
    {
        public bool IsVisible { get; set; }
        public bool ShowBorder { get; set; }
    }

    /// <summary>The context menu a ribbon or dock manager is about to show.</summary>
    public class PopupMenu : ContextMenu
    {
        public void ClosePopup() => IsOpen = false;
        public void Close() => IsOpen = false;
    }
}

namespace DevExpress.Xpf.Ribbon
{
    public class DXRibbonWindow : Window { }

    public class RibbonControl : Control
    {
        public bool AllowMinimizeRibbon { get; set; }
        public ObservableCollection<RibbonPage> Pages { get; } = new ObservableCollection<RibbonPage>();

        /// <summary>Raised when the ribbon's context menu opens, which only a renderer shows.</summary>
        public event EventHandler<RibbonPopupMenuShowingEventArgs> RibbonPopupMenuShowing;
    }

    public class RibbonPage : FrameworkContentElement
    {
        public string Caption { get; set; }
        public ObservableCollection<RibbonPageGroup> Groups { get; } = new ObservableCollection<RibbonPageGroup>();
    }

    public class RibbonPageGroup : FrameworkContentElement
    {
        public string Caption { get; set; }
        public ObservableCollection<BarItem> Items { get; } = new ObservableCollection<BarItem>();
    }

    public class RibbonStatusBarControl : Control
    {
        public ObservableCollection<BarItem> LeftItems { get; } = new ObservableCollection<BarItem>();
        public ObservableCollection<BarItem> RightItems { get; } = new ObservableCollection<BarItem>();
    }

    public class RibbonPopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenu Menu { get; }
    }
}
