using DravaZa.Common.DynamicElements;
using DravaZa.Controllers;
using DravaZa.Controllers.Configurations;
using DravaZa.Controllers.Configurations.Groups;
using DravaZa.Controllers.Configurations.Items;
using System.Collections.Generic;
using System.Windows.Controls;

namespace DravaZa.Common
{
    /// <summary>
    /// Builds the WPF Grid for a configuration tab by passing the controller to a new
    /// ConfigurationElement, then forwarding the configuration and the group/item pairs to it.
    /// </summary>
    public static class DynamicUIElements
    {
        public static Grid BuildTabContentConfiguration(Controller controller, Configuration configuration, List<KeyValuePair<Group, Item>> itemByGroupList)
        {
            // A new ConfigurationElement is created on each call, so one instance is never shared
            // between builds.
            return new ConfigurationElement(controller).BuildTabContentConfiguration(configuration, itemByGroupList);
        }
    }
}
