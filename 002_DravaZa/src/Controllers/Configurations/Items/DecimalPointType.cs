/*
 * Two decimal point kinds; Literal, as value zero, is the default.
 */
namespace DravaZa.Controllers.Configurations.Items;

public enum DecimalPointType
{
    Literal, Item
}
