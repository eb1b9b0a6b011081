/*
 * Lets the user pick a UI theme from a combo box and passes the chosen DevExpress Theme to the
 * shared MainViewModel. The constructor fills the box with fixed names. Each selection is then
 * matched by exact text against the switch in cmbThemes_SelectionChanged, which writes the match
 * to ViewModel.SelectedUserTheme. A name added to the list without a matching case does nothing
 * when selected.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using Audit.Data.ViewModels;

namespace Audit.CustomDialogs
{
    /// <summary>
    /// Interaction logic for ChangeTheme.xaml
    /// </summary>
    public partial class ChangeTheme : UserControl
    {
        /// <summary>
        /// The view model handed in by the caller; every theme choice is written to its
        /// SelectedUserTheme.
        /// </summary>
        MainViewModel ViewModel;

        public ChangeTheme(MainViewModel viewmodel)
        {
            InitializeComponent();
            ViewModel = viewmodel;
            // These texts must match the case labels below character for character, including
            // casing.
            cmbThemes.Items.Add("EZM");
            cmbThemes.Items.Add("DeepBlue");
            cmbThemes.Items.Add("DXStyle");
            cmbThemes.Items.Add("LightGray");
            cmbThemes.Items.Add("MetropolisDark");
            cmbThemes.Items.Add("MetropolisLight");
            cmbThemes.Items.Add("Office2010Black");
            cmbThemes.Items.Add("Office2010Blue");
            cmbThemes.Items.Add("Office2010Silver");
            cmbThemes.Items.Add("Office2013");
            cmbThemes.Items.Add("Office2013DarkGray");
            cmbThemes.Items.Add("Office2013LightGray");
            cmbThemes.Items.Add("Seven");
            cmbThemes.Items.Add("TouchlineDark");
            cmbThemes.Items.Add("vs2010");
        }

        private void cmbThemes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reads the text of the newly selected entry; it is compared against the same strings
            // that were added in the constructor.
            string selecteditem = ((ComboBox)sender).SelectedItem.ToString();


            switch (selecteditem)
            {
                case "EZM":
                    // EZM is not one of the predefined Theme members, so a new Theme is built each
                    // time it is chosen, from its name, a versioned theme name and a category.
                    Theme t = new Theme("EZM", "DevExpress.Xpf.Themes.EZM.v14.2", "Custom Themes");
                    ViewModel.SelectedUserTheme = t;
                    break;
                case "DeepBlue":
                    ViewModel.SelectedUserTheme = Theme.DeepBlue;
                    break;
                case "DXStyle":
                    ViewModel.SelectedUserTheme = Theme.DXStyle;
                    break;
                case "LightGray":
                    ViewModel.SelectedUserTheme = Theme.LightGray;
                    break;
                case "MetropolisDark":
                    ViewModel.SelectedUserTheme = Theme.MetropolisDark;
                    break;
                case "MetropolisLight":
                    ViewModel.SelectedUserTheme = Theme.MetropolisLight;
                    break;
                case "Office2010Black":
                    ViewModel.SelectedUserTheme = Theme.Office2010Black;
                    break;
                case "Office2010Blue":
                    ViewModel.SelectedUserTheme = Theme.Office2010Blue;
                    break;
                case "Office2010Silver":
                    ViewModel.SelectedUserTheme = Theme.Office2010Silver;
                    break;
                case "Office2013":
                    ViewModel.SelectedUserTheme = Theme.Office2013;
                    break;
                case "Office2013DarkGray":
                    ViewModel.SelectedUserTheme = Theme.Office2013DarkGray;
                    break;
                case "Office2013LightGray":
                    ViewModel.SelectedUserTheme = Theme.Office2013LightGray;
                    break;
                case "Seven":
                    ViewModel.SelectedUserTheme = Theme.Seven;
                    break;
                case "TouchlineDark":
                    ViewModel.SelectedUserTheme = Theme.TouchlineDark;
                    break;
                // The label is lowercase because it must equal the combo box text, not the name of
                // the Theme member it maps to.
                case "vs2010":
                    ViewModel.SelectedUserTheme = Theme.VS2010;
                    break;
            }
        }
        
    }
}
