namespace BelbeRa
{
    /// <summary>
    /// A set of item values over one definition, starting from copies of the definition's items.
    /// </summary>
    public class OBTERENItemEnvironment : OBTERENItemSet
    {
        public OBTERENItemDef ItemDef { get; private set; }

        public OBTERENItemEnvironment(OBTERENItemDef itemDef)
        {
            ItemDef = itemDef;
            foreach (OBTERENItem item in itemDef.GetAllItems())
            {
                PutItem(item.Copy());
            }
        }

        /// <summary>
        /// The item then looks up other items and enums through this environment.
        /// </summary>
        public override void PutItem(OBTERENItem item)
        {
            item.Environment = this;
            base.PutItem(item);
        }
    }
}
