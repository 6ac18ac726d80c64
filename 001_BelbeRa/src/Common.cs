namespace BelbeRa
{
    /// <summary>
    /// Values shared by the definition loader and the items that carry a decimal point.
    /// </summary>
    public class Common
    {
        /// <summary>
        /// The characters trimmed from XML text.
        /// </summary>
        public char[] whiteSpace = { ' ', '\t', '\r', '\n' };

        /// <summary>
        /// A decimal point given as a digit count, or taken from another item.
        /// </summary>
        public enum eDecPtType { eLiteral, eItem }
    }
}
