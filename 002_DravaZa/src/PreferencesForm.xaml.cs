/*
 * Shows the shared firmware-update suggestion preference in a checkbox when the window opens. When
 * the window closes, it writes the checkbox state back to the same preferences object and saves
 * it.
 */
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
            Preferences preferences = FileHandler.Preferences;
            ckbSuggestFirmwareUpdate.IsChecked = preferences.IsSuggestFirmwareUpdateEnabled;

            // Subscribers
            Closing += PreferencesForm_Closing;
        }

        #region Events

        private void PreferencesForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Preferences preferences = FileHandler.Preferences;
            // A checkbox left in the indeterminate (null) state is stored as false.
            preferences.IsSuggestFirmwareUpdateEnabled = ckbSuggestFirmwareUpdate.IsChecked.GetValueOrDefault();
            preferences.SavePreferences();
        }

        #endregion
    }
}
