/*
 * Token kinds reported while reading JSON: object and array bounds, property names, number widths,
 * strings, booleans and null.
 */
namespace LitJson
{
    public enum JsonToken
    {
        None,

        ObjectStart,
        PropertyName,
        ObjectEnd,

        ArrayStart,
        ArrayEnd,

        Int,
        Long,
        Single,
        Double,

        String,

        Boolean,
        Null
    }
}
