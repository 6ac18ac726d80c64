using System;
using System.Collections.Generic;

namespace BelbeRa
{
    /// <summary>
    /// Process-wide UI options shared by all callers, with no synchronization.
    /// </summary>
    public static class GlobalVariables
    {
        /// <summary>
        /// Gets or sets a value indicating whether gal/inch unit is selected.
        /// </summary>
        public static bool Units
        {
            get { return galInch; }
            set { galInch = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Multi-Level Points option
        /// is selected.
        /// </summary>
        public static bool Multiplier
        {
            get { return mulActive; }
            set { mulActive = value; }
        }
        /// <summary>
        /// Gets or sets the number of Tanks to show in the UI.
        /// </summary>
        public static int NumberOfTanks
        {
            get { return numTanks; }
            set { numTanks = value; }
        }
        public static bool D3Upgrade
        {
            get { return upgrade; }
            set { upgrade = value; }
        }

        /// <summary>
        /// Gets or sets the names of the items that depend on the Multi-Level Points option.
        /// </summary>
        public static List<String> MulDepItems
        {
            get { return muldItems; }
            set { muldItems = value; }
        }

        #region Private Fields
        private static bool galInch = true;
        private static bool mulActive = false;
        private static int numTanks = 0;
        private static bool upgrade = false;
        /// <summary>
        /// Stays null until multListsetup runs, so readers must handle null.
        /// </summary>
        private static List<String> muldItems = null;
        #endregion Private Fields
    }
}
