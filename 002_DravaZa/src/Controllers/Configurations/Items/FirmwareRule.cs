/*
 * Wraps the text of an item's FirmwareRuleFunc element as Name; Clone returns a new instance
 * holding a new copy of that string.
 */
namespace DravaZa.Controllers.Configurations.Items {
   public class FirmwareRule {
        public string Name { get; set; }

        public FirmwareRule(string firmwareRule) {
            Name = firmwareRule;
        }

        private FirmwareRule() {
        }

        public FirmwareRule Clone() {
            return new FirmwareRule() { Name = new (Name) };
        }
    }
}
