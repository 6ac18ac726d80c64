/*
 * Collects the loaded configurations of one model under the model ID's description, keyed by each
 * configuration's ItemMapVersion; adding a second configuration with the same version throws,
 * because Dictionary.Add rejects duplicate keys.
 */
using Extensions;
using PreferredCommunicationProtocol;

namespace DravaZa.Controllers.Configurations {
    public class ModelConfigurations {
        public string Description { get; set; }
        public Dictionary<int, Configuration> ConfigurationsByItemMapVersion { get; private set; }

        public ModelConfigurations(ModelID modelID) {
            Description = modelID.GetDescription();
            ConfigurationsByItemMapVersion = new Dictionary<int, Configuration>();
        }

        public void AddConfiguration(Configuration configuration) {
            ConfigurationsByItemMapVersion.Add(configuration.ItemMapVersion, configuration);
        }
    }
}
