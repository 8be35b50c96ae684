/*
 * Declares parser symbols numbered upward from 65536, just past Char.MaxValue. Because of this,
 * none of them can equal any char code stored in the same int.
 */
using System;

namespace LitJson
{
    internal enum ParserToken {
        None = System.Char.MaxValue + 1,

        Number = System.Char.MaxValue + 2,
        True,
        False,
        Null,
        CharSeq,
        Char,
        Text,
        Object,
        ObjectPrime,
        Pair,
        PairRest,
        Array,
        ArrayPrime,
        Value,
        ValueRest,
        String,

        End,

        Epsilon
    }
}
