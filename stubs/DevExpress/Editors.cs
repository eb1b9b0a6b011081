// Stand-in for the DevExpress WPF editors (DevExpress.Xpf.Editors; plain stand-in): each editor is
// the WPF control it extends, holds its value and raises EditValueChanged (and, for the others,
// SelectedIndexChanged, Checked/Unchecked, ColorChanged, CustomDisplayText) when it changes.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DevExpress.Xpf.Editors
{
    public class EditValueChangedEventArgs : RoutedEventArgs
    {
        public object NewValue { get; }

        public EditValueChangedEventArgs(object newValue)
        {
            NewValue = newValue;
        }
    }

    public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);

    public class CustomDisplayTextEventArgs : RoutedEventArgs
    {
        public object EditValue { get; set; }
        public string DisplayText { get; set; }
    }

    public class ClosePopupEventArgs : RoutedEventArgs { }

    /// <summary>Setting Value raises EditValueChanged, then CustomDisplayText, whose text becomes Text.</summary>
    public class SpinEdit : Control
    {
        private decimal value;

        public string Text { get; set; }

        public decimal Value
        {
            get => value;
            set
            {
                decimal old = this.value;
                this.value = value;
                if (old != value)
                    EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(value));
                var args = new CustomDisplayTextEventArgs { EditValue = value, DisplayText = value.ToString() };
                CustomDisplayText?.Invoke(this, args);
                Text = args.DisplayText;
            }
        }

        public event EditValueChangedEventHandler EditValueChanged;
        public event EventHandler<CustomDisplayTextEventArgs> CustomDisplayText;
        /// <summary>Raised by the spin buttons, which only a renderer shows.</summary>
        public event EventHandler Spin;
    }

    public class ComboBoxEdit : ComboBox
    {
        public object EditValue => SelectedItem;
        public object SelectedItemValue => SelectedValue;

        public event RoutedEventHandler SelectedIndexChanged;
        public event EditValueChangedEventHandler EditValueChanged;
        public event EventHandler<ClosePopupEventArgs> PopupClosed;

        public void ShowPopup() => IsDropDownOpen = true;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            SelectedIndexChanged?.Invoke(this, new RoutedEventArgs());
            EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(SelectedItem));
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
            PopupClosed?.Invoke(this, new ClosePopupEventArgs());
        }
    }

    public class CheckEdit : CheckBox
    {
        public event EditValueChangedEventHandler EditValueChanged;

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == IsCheckedProperty)
                EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(e.NewValue));
        }
    }

    public class PopupColorEdit : Control
    {
        private Color color;

        public Color Color
        {
            get => color;
            set
            {
                bool changed = color != value;
                color = value;
                if (changed)
                    ColorChanged?.Invoke(this, new RoutedEventArgs());
            }
        }

        public event RoutedEventHandler ColorChanged;
    }

    /// <summary>A button of a button editor; the command runs when it is clicked.</summary>
    public class ButtonInfo
    {
        public ICommand Command { get; set; }
    }
}

namespace DevExpress.Xpf.Editors.Settings
{
    /// <summary>The editor a grid column gives its cells: the buttons it holds.</summary>
    public class ButtonEditSettings
    {
        public ObservableCollection<DevExpress.Xpf.Editors.ButtonInfo> Buttons { get; } = new ObservableCollection<DevExpress.Xpf.Editors.ButtonInfo>();
    }
}
