/*
 * Declares the value kinds a field mapping can use: text, date, decimal, integer.
 */
namespace CYMEVEL.Migration.Common
{
    public enum FieldMappingType
    {
        Text,
        Date,
        Decimal,
        Integer
    }
}
