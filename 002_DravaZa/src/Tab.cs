/*
 * Holds the state of one open tab: its content grid, file details, which actions it supports and a
 * close callback. Tabs are created only through BuildTab, which runs a caller-supplied initializer
 * on a fresh instance.
 */
using DravaZa.Controllers.Configurations.Groups;
using DravaZa.Controllers.Configurations.Items;

using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace DravaZa
{

    public class Tab
    {
        public Grid Content { get; set; }
        public List<KeyValuePair<Group, Item>> OriginalItemMap { get; set; }
        public string FileExtension { get; set; }
        public string FilePath { get; set; }
        public bool SupportsSave { get; set; }
        public bool SupportsSaveAs { get; set; }
        public bool SupportsExportToExcel { get; set; }
        public bool SupportsCompare { get; set; }

        public Func<bool> OnConfigurationTabClose { get; set; }

        /// <summary>
        /// Private, so every tab goes through BuildTab and starts with an empty rather than null
        /// OriginalItemMap.
        /// </summary>
        private Tab()
        {
            OriginalItemMap = new List<KeyValuePair<Group, Item>>();
        }

        public static Tab BuildTab(Action<Tab> tabAction)
        {
            Tab tab = new();
            tabAction.Invoke(tab);

            return tab;
        }
    }
}
