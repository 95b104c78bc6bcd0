/*
 * Settings page that binds its content to the shared App.Settings and status text. It offers a
 * confirmed reset that clears view-model data, credentials and settings, and an action that adds
 * extra notes through the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace MetroNote
{
    public partial class SettingsPage : PhoneApplicationPage
    {
        public SettingsPage()
        {
            InitializeComponent();

            this.ContentPanel.DataContext = App.Settings;

            App.BindStatus(this.StatusText);
        }

        private void SettingsPage_Loaded(object sender, RoutedEventArgs e)
        {
        }
        
        private void Reset_Click(object sender, EventArgs e)
        {
            // Nothing is cleared unless the user answers OK. Cancel leaves all three stores
            // untouched.
            MessageBoxResult mbr = MessageBox.Show(MetroNoteResources.SettingsResetPrompt, MetroNoteResources.SettingsResetTitle, MessageBoxButton.OKCancel);
            if (mbr == MessageBoxResult.OK)
            {
                App.ViewModel.Clear();
                App.Credentials.Clear();
                App.Settings.Clear();
            }
        }

        private void TestNotes_Click(object sender, EventArgs e)
        {
            App.ViewModel.CreateExtraNotes();
        }
    }
}
