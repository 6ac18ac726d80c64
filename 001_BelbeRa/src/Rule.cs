namespace BelbeRa
{
    /// <summary>
    /// The OBTERENRule text of an item definition.
    /// </summary>
    public class Rule
    {
        public readonly string Text;

        private Rule(string text)
        {
            Text = text;
        }

        /// <summary>
        /// Null when the item has no rule.
        /// </summary>
        public static Rule Parse(string text)
        {
            return text == null ? null : new Rule(text);
        }
    }
}
