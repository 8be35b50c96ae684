/*
 * Enumerates the kinds of JSON value, with None as the default 0.
 */
using System;

namespace LitJson
{
    public enum JsonType {
        None,

        Object,
        Array,
        String,
        Int,
        Long,
        Double,
        Boolean
    }
}
