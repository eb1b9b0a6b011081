// Stand-in for the DevExpress WPF dock manager (DevExpress.Xpf.Docking; plain stand-in, with a
// working layout save and load): the manager holds its root group, the groups their panels and the
// panels their content; DockController closes and docks panels, which only a renderer would place.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Docking.Internal;
using DevExpress.Xpf.Layout.Core;

namespace DevExpress.Xpf.Layout.Core
{
    public enum DockType { Right, Top, Bottom }
}

namespace DevExpress.Xpf.Docking
{
    public class LayoutPanel : ContentControl
    {
        public object Caption { get; set; }
        public string ActualCaption => Caption?.ToString();
        private bool isClosed;

        /// <summary>A closed panel is not shown; docking it again shows it.</summary>
        public bool IsClosed
        {
            get => isClosed;
            internal set
            {
                isClosed = value;
                Visibility = value ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }
        }
        public ObservableCollection<PlaceHolder> SerializableDockSituation { get; } = new ObservableCollection<PlaceHolder>();
    }

    public class LayoutGroup : ItemsControl { }

    public class DockLayoutManager : Control
    {
        public LayoutGroup LayoutRoot { get; set; }
        public DockController DockController { get; }

        public DockLayoutManager()
        {
            DockController = new DockController(this);
        }

        /// <summary>Raised when a panel is hidden, which only a renderer's auto-hide does.</summary>
        public event EventHandler<ItemEventArgs> DockItemHidden;
        public event EventHandler<DockItemClosedEventArgs> DockItemClosed;
        /// <summary>Raised when a panel's context menu opens, which only a renderer shows.</summary>
        public event EventHandler<ShowingMenuEventArgs> ShowingMenu;

        internal void OnDockItemClosed(LayoutPanel item) => DockItemClosed?.Invoke(this, new DockItemClosedEventArgs(item));

        private static IEnumerable<LayoutPanel> PanelsOf(LayoutGroup group) => group.Items.OfType<LayoutPanel>().Concat(group.Items.OfType<LayoutGroup>().SelectMany(PanelsOf));

        private LayoutPanel[] Panels => LayoutRoot == null ? new LayoutPanel[0] : PanelsOf(LayoutRoot).ToArray();

        /// <summary>Writes each panel's name and whether it is closed to an XML file.</summary>
        public void SaveLayoutToXml(string path)
        {
            new XElement("Layout", Panels.Select(p => new XElement("Panel", new XAttribute("Name", p.Name), new XAttribute("IsClosed", p.IsClosed)))).Save(path);
        }

        /// <summary>Closes or opens the panels as SaveLayoutToXml stored them.</summary>
        public void RestoreLayoutFromXml(string path)
        {
            foreach (var saved in XElement.Load(path).Elements("Panel"))
            {
                var panel = Panels.FirstOrDefault(p => p.Name == (string)saved.Attribute("Name"));
                if (panel != null)
                    panel.IsClosed = (bool)saved.Attribute("IsClosed");
            }
        }
    }

    public class DockController
    {
        private readonly DockLayoutManager manager;

        internal DockController(DockLayoutManager manager)
        {
            this.manager = manager;
        }

        public void Close(LayoutPanel item)
        {
            item.IsClosed = true;
            manager.OnDockItemClosed(item);
        }

        public void Dock(LayoutPanel item) => item.IsClosed = false;

        public void Dock(LayoutPanel item, LayoutPanel target, DockType type) => item.IsClosed = false;
    }
}

namespace DevExpress.Xpf.Docking.Base
{
    public class ItemEventArgs : EventArgs
    {
        public DevExpress.Xpf.Docking.LayoutPanel Item { get; }

        public ItemEventArgs(DevExpress.Xpf.Docking.LayoutPanel item)
        {
            Item = item;
        }
    }

    public class DockItemClosedEventArgs : ItemEventArgs
    {
        public DockItemClosedEventArgs(DevExpress.Xpf.Docking.LayoutPanel item) : base(item) { }
    }

    public class ShowingMenuEventArgs : EventArgs
    {
        public PopupMenu Menu { get; }
    }
}

namespace DevExpress.Xpf.Docking.Internal
{
    /// <summary>Where a panel sat: its group and its parent there.</summary>
    public class PlaceHolder
    {
        public PlaceHolder(DevExpress.Xpf.Docking.LayoutGroup group, DependencyObject parent)
        {
        }
    }
}
