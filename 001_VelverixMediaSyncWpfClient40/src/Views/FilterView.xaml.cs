using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Velverix.MediaSync.WpfClient40.Database;
using WpfClient40.DB.Entities;
using Velverix.MediaSync.WpfClient40.Properties;

namespace Velverix.MediaSync.WpfClient40.Views
{
    public partial class FilterView : UserControl
    {
        /// <summary>
        /// Holds the climates from the database and backs the climate list box, so item Ids map to
        /// bits of the saved climate mask.
        /// </summary>
        private List<MusicClimateEntity> musicClimates;

        public FilterView()
        {
            InitializeComponent();

            UpdateUI();
        }

        /// <summary>
        /// Loads the saved filter settings into the controls. The type and climate switches are
        /// refreshed before the filter switch, so the master switch has the last word on enabling
        /// their controls.
        /// </summary>
        public void UpdateUI()
        {
            filterSwitch.IsChecked = Settings.Default.PrefFilter;
            typeSwitch.IsChecked = Settings.Default.PrefFilterTypeCheck;
            climateSwitch.IsChecked = Settings.Default.PrefFilterClimateCheck;

            // Calling the handlers directly applies the enabled state even when setting IsChecked
            // raised no change event, and saves the values again.
            typeSwitch_IsCheckedChanged(null, null);
            climateSwitch_IsCheckedChanged(null, null);
            filterSwitch_IsCheckedChanged(null, null);

            // The types and climates are reloaded, as a sync can add some. The handlers are
            // detached meanwhile, so replacing a list does not save its cleared selection.
            this.typeComboBox.SelectionChanged -= typeComboBox_SelectionChanged;
            this.typeComboBox.ItemsSource = DbAdapter.GetMediaTypes();
            this.typeComboBox.SelectionChanged += typeComboBox_SelectionChanged;
            typeComboBox.SelectedIndex = Settings.Default.PrefFilterTypeList;

            // Detached while restoring, so adding saved items does not write a partial mask back
            // to the settings.
            this.climateListBox.SelectionChanged -= climateListBox_SelectionChanged;
            {
                this.musicClimates = DbAdapter.GetMusicClimates();
                this.climateListBox.ItemsSource = this.musicClimates;
                this.climateListBox.SelectedItems.Clear();

                // Bit n of the mask selects climate Id n+1. For example 5 (binary 101) selects Ids
                // 1 and 3. A mask of 0 or less selects nothing.
                var select = Settings.Default.PrefFilterClimateMultiList;
                int mask = 1;
                int id = 1;

                while (mask <= select)
                {
                    if ((select & mask) != 0)
                    {
                        // Yields null if no climate has this Id.
                        var item = this.musicClimates.FirstOrDefault(x => x.Id == id);
                        this.climateListBox.SelectedItems.Add(item);
                    }

                    mask *= 2;
                    id++;
                }
            }
            this.climateListBox.SelectionChanged += climateListBox_SelectionChanged;
        }

        /// <summary>
        /// Can be called off the UI thread, so the refresh is marshalled to the dispatcher.
        /// </summary>
        public void ScheduleChanged()
        {
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                UpdateUI();
            }));
        }

        private void typeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Settings.Default.PrefFilterTypeList = typeComboBox.SelectedIndex;
            Settings.Default.Save();
        }

        /// <summary>
        /// Rebuilds the mask from all selected items; climate Id n sets bit n-1. For example, Ids 1
        /// and 3 give 1 + 4 = 5.
        /// </summary>
        private void climateListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int mask = 0;

            foreach (MusicClimateEntity item in this.climateListBox.SelectedItems)
                mask += 1 << (int)(item.Id - 1);

            Settings.Default.PrefFilterClimateMultiList = mask;
            Settings.Default.Save();
        }

        private void filterSwitch_IsCheckedChanged(object sender, System.EventArgs e)
        {
            Settings.Default.PrefFilter = filterSwitch.IsChecked.Value;
            Settings.Default.Save();

            typeTextBlock.IsEnabled = filterSwitch.IsChecked.Value;
            typeSwitch.IsEnabled = filterSwitch.IsChecked.Value;
            // The list controls stay usable only while both the master filter and their own switch
            // are on.
            this.typeComboBox.IsEnabled = filterSwitch.IsChecked.Value && typeSwitch.IsChecked.Value;

            climateTextBlock.IsEnabled = filterSwitch.IsChecked.Value;
            climateSwitch.IsEnabled = filterSwitch.IsChecked.Value;
            this.climateListBox.IsEnabled = filterSwitch.IsChecked.Value && climateSwitch.IsChecked.Value;
        }

        private void typeSwitch_IsCheckedChanged(object sender, System.EventArgs e)
        {
            Settings.Default.PrefFilterTypeCheck = typeSwitch.IsChecked.Value;
            Settings.Default.Save();

            // This looks only at the type switch. UpdateUI calls filterSwitch_IsCheckedChanged
            // afterwards, so the master switch is applied last.
            this.typeComboBox.IsEnabled = typeSwitch.IsChecked.Value;
        }

        private void climateSwitch_IsCheckedChanged(object sender, System.EventArgs e)
        {
            Settings.Default.PrefFilterClimateCheck = climateSwitch.IsChecked.Value;
            Settings.Default.Save();

            // This looks only at the climate switch. UpdateUI calls filterSwitch_IsCheckedChanged
            // afterwards, so the master switch is applied last.
            this.climateListBox.IsEnabled = climateSwitch.IsChecked.Value;
        }
    }
}
