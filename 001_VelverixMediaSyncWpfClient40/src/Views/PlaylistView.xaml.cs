using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Velverix.MediaSync.WpfClient40.Database;
using Velverix.MediaSync.WpfClient40.Properties;
using WpfClient40.DB.Entities;

namespace Velverix.MediaSync.WpfClient40.Views
{
    public partial class PlaylistView : UserControl
    {
        public PlaylistView()
        {
            InitializeComponent();
            UpdateUI();
        }

        /// <summary>
        /// Loads the stored playlists and selects the default one.
        /// </summary>
        private void UpdateUI()
        {
            // Detached while restoring, so the reload is not saved as the user's choice.
            this.playlistListBox.SelectionChanged -= playlistListBox_SelectionChanged;
            {
                List<PlaylistEntity> playlists = DbAdapter.GetPlaylists();
                this.playlistListBox.ItemsSource = playlists;
                this.playlistListBox.SelectedItem = playlists.FirstOrDefault(x => x.Id == Settings.Default.DefaultPlaylistId);
            }
            this.playlistListBox.SelectionChanged += playlistListBox_SelectionChanged;
        }

        /// <summary>
        /// Can be called off the UI thread, so the refresh is marshalled to the dispatcher.
        /// </summary>
        public void ScheduleChanged()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                UpdateUI();
            }));
        }

        private void playlistListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ctrl+click can clear the selection; that keeps the saved playlist.
            if (this.playlistListBox.SelectedItem is PlaylistEntity playlist)
            {
                // An edit date newer than the server's makes the next update post this choice.
                Settings.Default.DefaultPlaylistId = playlist.Id;
                Settings.Default.PlaylistEditDate = DateTime.Now;
                Settings.Default.Save();
            }
        }
    }
}
