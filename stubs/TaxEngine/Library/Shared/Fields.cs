// Stands in for the product's tax engine: typed field values as view binders hand them out.
namespace MELRILIX.Tax.Library.Shared
{
    public class StringField
    {
        private readonly string _value;

        public StringField(string value)
        {
            _value = value ?? string.Empty;
        }

        public override string ToString()
        {
            return _value;
        }
    }

    public class DoubleField
    {
        public double _value;

        public DoubleField(double value)
        {
            _value = value;
        }

        public override string ToString()
        {
            return _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class IntField
    {
        public IntField(int value)
        {
            Value = value;
        }

        public int Value { get; private set; }

        public override string ToString()
        {
            return Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
