/*
 * Fills the About window's labels with the product name, version and company from
 * ApplicationResources, putting "Version " in front of the version number.
 */
using DravaZa.Common;

using System.Windows;

namespace DravaZa
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();

            lblProductName.Content = ApplicationResources.ProductName;
            lblVersion.Content = $"Version {ApplicationResources.ProductVersion}";
            lblCompany.Content = ApplicationResources.CompanyName;
        }
    }
}
