/*
 * Internal enumeration of five named states; InArray, the first, is 0.
 */
namespace LitJson
{
    internal enum Condition
    {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }
}
