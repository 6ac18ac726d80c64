/*
 * Keeps an ordered list of conversion function strings that callers append to, and can make an
 * independent copy of that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DravaZa.Controllers.Configurations.Conversions
{
    public class Conversion
    {
        #region Properties

        public List<string> ConversionFunctions { get; private set; }

        #endregion Properties

        #region Constructors

        public Conversion()
        {
            this.ConversionFunctions = new List<string>();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Entries are appended in call order, and duplicates are kept.
        /// </summary>
        public void AddConversionFunction(string conversionFunction)
        {
            this.ConversionFunctions.Add(conversionFunction);
        }

        public Conversion Clone()
        {
            // The copy gets its own list and a new string for each entry, so appending to the copy
            // leaves the original unchanged; a null entry becomes "" in the copy.
            return new Conversion() { ConversionFunctions = new List<string>(this.ConversionFunctions.Select(conversionFunction => new string(conversionFunction.AsSpan()))) };
        }

        #endregion Methods
    }
}
