/*
 * Holds a parameter's minimum and maximum as text, where each may be a number or one of a few
 * named constants, and checks values against them. Both GetLimitFromConstant and IsWithinLimits
 * turn the UINT8 names into the 16-bit signed range, -32768 to 32767, and the FLT names into the
 * float range.
 */
using System;

namespace DravaZa.Controllers.Configurations.Items
{
    public class Limits
    {
        public string Minimum { get; set; }
        public string Maximum { get; set; }

        public Limits(string min, string max)
        {
            Minimum = min;
            Maximum = max;
        }

        /// <summary>
        /// Used only by Clone.
        /// </summary>
        private Limits()
        {
        }

        /// <summary>
        /// Any other name, including a plain number, returns null.
        /// </summary>
        public static string GetLimitFromConstant(string limit)
        {
            string limitFromConstant;
            switch (limit)
            {
                case "UINT8_MIN":
                    limitFromConstant = short.MinValue.ToString();
                    break;
                case "UINT8_MAX":
                    limitFromConstant = short.MaxValue.ToString();
                    break;
                case "FLT_MIN":
                    limitFromConstant = float.MinValue.ToString();
                    break;
                case "FLT_MAX":
                    limitFromConstant = float.MaxValue.ToString();
                    break;
                default:
                    limitFromConstant = null;
                    break;
            }
            return limitFromConstant;
        }

        /// <summary>
        /// The range is inclusive, and parsing follows the current culture. An unparsable value or
        /// bound returns false. Example: minimum "0" and maximum "100" accept "100" and reject
        /// "100.5".
        /// </summary>
        public bool IsWithinLimits(string value)
        {
            bool withinLimits = false;
            if (double.TryParse(value, out var result))
            {
                double max;
                string maximum = Maximum;
                // Maximum is resolved first, so an unparsable maximum returns false before Minimum
                // is read.
                if (maximum == "UINT8_MAX")
                {
                    max = short.MaxValue;
                }
                else if (maximum == "FLT_MAX")
                {
                    max = float.MaxValue;
                }
                else
                {
                    if (!double.TryParse(Maximum, out max))
                        return false;
                }
                double min;
                switch (Minimum)
                {
                    case "UINT8_MIN":
                        min = short.MinValue;
                        break;
                    case "FLT_MIN":
                        // float.MinValue is the most negative float, -3.4028235E+38, not the
                        // smallest positive normal value that FLT_MIN names in C.
                        min = float.MinValue;
                        break;
                    default:
                        if (!double.TryParse(Minimum, out min))
                            return false;
                        break;
                }
                if (result >= min && result <= max)
                    withinLimits = true;
            }
            return withinLimits;
        }

        public Limits Clone()
        {
            return new Limits()
            {
                Maximum = new string(this.Maximum),
                Minimum = new string(this.Minimum)
            };
        }
    }
}
