/*
 * Enumerates JSON token kinds: object and array bounds, property names, four number-or-string
 * kinds, Boolean and Null. None is 0.
 */
using System;

namespace LitJson
{
    public enum JsonToken {
        None,

        ObjectStart,
        PropertyName,
        ObjectEnd,

        ArrayStart,
        ArrayEnd,

        Int,
        Long,
        Double,
        String,

        Boolean,
        Null
    }
}
