/*
 * Tag values from 1 to 7 naming array, class and typed value kinds.
 */
namespace Bone2D
{
    public enum JSONBinaryTag
    {
        Array = 1,
        Class,
        Value,
        IntValue,
        DoubleValue,
        BoolValue,
        FloatValue,
    }
}
