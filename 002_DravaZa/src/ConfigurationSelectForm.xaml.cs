/*
 * Modal picker for a configuration. The model list is filled from
 * FileHandler.ConfigurationsByModelID, and choosing a model lists that model's item map versions.
 * OK stores the chosen configuration and sets OKClicked before closing.
 */
using DravaZa.Common;
using DravaZa.Controllers.Configurations;
using PreferredCommunicationProtocol;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DravaZa
{
    /// <summary>
    /// Modal choice of a loaded configuration by model and item map version.
    /// </summary>
    public partial class ConfigurationSelectForm : Window
    {
        public bool OKClicked { get; private set; }
        public Configuration Configuration { get; private set; }

        public ConfigurationSelectForm()
        {
            InitializeComponent();

            cmbModel.ItemsSource = FileHandler.ConfigurationsByModelID.ToList();
            cmbModel.SelectedIndex = 0;
        }

        #region Events

        private void cmbModel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The nullable cast turns "no selection" into null instead of an exception, so the
            // version list is simply cleared.
            var model = (KeyValuePair<ModelID, ModelConfigurations>?)cmbModel.SelectedItem;
            cmbItemMapVersion.ItemsSource = model?.Value.ConfigurationsByItemMapVersion.ToList();
            // Selects the last version. With no model or no versions, Count - 1 is -1, which
            // leaves nothing selected.
            cmbItemMapVersion.SelectedIndex = cmbItemMapVersion.Items.Count - 1;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Without a selected version the click does nothing and the window stays open.
            if (cmbItemMapVersion.SelectedItem is KeyValuePair<int, Configuration> version)
            {
                Configuration = version.Value;
                OKClicked = true;
                Close();
            }
        }

        #endregion
    }
}
