// Stands in for the product's tax UI entities: the data type of a form field.
namespace MELRILIX.Tax.UI.Entities.FormDef
{
    public enum DataType : byte
    {
        Text,
        Money,
        Float,
        Percent,
        Check,
        Date,
        PhoneNumber,
        SocialSecurityNumber
    }
}
