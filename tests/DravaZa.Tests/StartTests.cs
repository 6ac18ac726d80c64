/*
 * Checks that loading the shipped files fills FileHandler's static model configurations and
 * preferences. It checks the exact set of eight model IDs, one description and the JCD4B item map
 * versions.
 */
using System.Linq;
using DravaZa.Common;
using PreferredCommunicationProtocol;
using Xunit;

namespace DravaZa.Tests
{
    public class StartTests
    {
        [Fact]
        public void LoadRequiredFilesLoadsTheShippedConfigurationsAndPreferences()
        {
            FileHandler.LoadRequiredFiles();

            var models = FileHandler.ConfigurationsByModelID;
            Assert.Equal(new[] { ModelID.eAppCodeModelIDJCD4B, ModelID.NorrotoD1, ModelID.NorrotoD2, ModelID.NorrotoD2G2,
                ModelID.NorrotoD3, ModelID.NorrotoDBDO, ModelID.NorrotoB, ModelID.NorrotoC },
                models.Keys.OrderBy(id => (int)id));
            Assert.Equal("TG-D4B Tank Monitor", models[ModelID.eAppCodeModelIDJCD4B].Description);
            Assert.Equal(new[] { 1, 2 }, models[ModelID.eAppCodeModelIDJCD4B].ConfigurationsByItemMapVersion.Keys.OrderBy(v => v));
            // Every configuration's own ModelID must equal the model key it is filed under.
            Assert.All(models, model => Assert.All(model.Value.ConfigurationsByItemMapVersion.Values,
                configuration => Assert.Equal((int)model.Key, configuration.ModelID)));
            Assert.True(FileHandler.Preferences.IsSuggestFirmwareUpdateEnabled);
        }
    }
}
