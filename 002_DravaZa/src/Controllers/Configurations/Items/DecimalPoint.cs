/*
 * Stores a decimal-point setting as a type, Literal or Item as chosen in item parsing, plus an
 * integer value; the private constructor serves Clone.
 */
namespace DravaZa.Controllers.Configurations.Items {
    public class DecimalPoint  {
        public DecimalPointType Type { get; set; }
        public int Value { get; set; }

        public DecimalPoint(DecimalPointType type, int value) {
            Type = type;
            Value = value;
        }

        private DecimalPoint() {
        }

        public DecimalPoint Clone() {
            return new DecimalPoint() {
                Type = Type,
                Value = Value
            };
        }
    }
}
