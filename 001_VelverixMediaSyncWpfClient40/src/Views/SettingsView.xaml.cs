/*
 * Shows the stored user settings in a form that stays read-only until GodMode raises Activated. On
 * save, it writes the edited values back to Settings.Default, saves them and asks the main window
 * to run TestUpdate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Velverix.MediaSync.WpfClient40.Code;
using Velverix.MediaSync.WpfClient40.Properties;

namespace Velverix.MediaSync.WpfClient40.Views
{
    public partial class SettingsView : UserControl
    {
        /// <summary>
        /// Shows the saved values; the fields stay read-only until GodMode is activated. The
        /// password is never shown.
        /// </summary>
        public SettingsView()
        {
            InitializeComponent();

            // The fields are filled once here, so values changed elsewhere later are not shown in
            // this view.
            usernameTextBox.Text = Settings.Default.Username;
            pinTextBox.Text = Settings.Default.Pin;
            proxyServerTextBox.Text = Settings.Default.ProxyServer;
            proxyPortTextBox.Text = Settings.Default.ProxyPort;
            autoplaySwitch.IsChecked = Settings.Default.AutoplayOnStart;

            GodMode.Instance.Activated += GodMode_Activated;
        }

        private void GodMode_Activated(object sender, EventArgs e)
        {
            // Unlocking only changes the controls; nothing is stored until the save button is
            // clicked.
            usernameTextBox.IsReadOnly = false;
            passwordBox.IsEnabled = true;
            pinTextBox.IsReadOnly = false;
            proxyServerTextBox.IsReadOnly = false;
            proxyPortTextBox.IsReadOnly = false;
            autoplaySwitch.IsEnabled = true;
        }

        /// <summary>
        /// Saves the fields and tests the connection with them.
        /// </summary>
        private void saveButton_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.Username = usernameTextBox.Text;
            // An empty box keeps the stored password.
            if (passwordBox.Password.Length > 0)
            {
                Settings.Default.Password = new SimpleCipher().Encrypt(passwordBox.Password);
            }
            Settings.Default.Pin = pinTextBox.Text;
            Settings.Default.ProxyServer = proxyServerTextBox.Text;
            Settings.Default.ProxyPort = proxyPortTextBox.Text;
            // IsChecked is a nullable bool, so .Value throws InvalidOperationException if the
            // switch is indeterminate. That would happen after the earlier settings were assigned
            // in memory but before Save.
            Settings.Default.AutoplayOnStart = autoplaySwitch.IsChecked.Value;
            Settings.Default.Save();

            ((MainWindow)Application.Current.MainWindow).TestUpdate();
        }
    }
}
