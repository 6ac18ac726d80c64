using DravaZa.Common;

using System.Windows;

namespace DravaZa
{
    /// <summary>
    /// Interaction logic for PreferencesForm.xaml
    /// </summary>
    public partial class PreferencesForm : Window
    {
        public PreferencesForm()
        {
            InitializeComponent();

            // Load the preferences
            Preferences Preferences = FileHandler.Preferences;
            ckbSuggestFirmwareUpdate.IsChecked = Preferences.IsSuggestFirmwareUpdateEnabled;

            // Subscribers
            Closing += PreferencesForm_Closing;
        }

        #region Events

        /// <summary>
        /// Saves on every close, whatever way the window is closed.
        /// </summary>
        private void PreferencesForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Preferences Preferences = FileHandler.Preferences;
            // An indeterminate checkbox (null) is saved as false.
            Preferences.IsSuggestFirmwareUpdateEnabled = ckbSuggestFirmwareUpdate.IsChecked.GetValueOrDefault();
            Preferences.SavePreferences();
        }

        #endregion
    }
}
