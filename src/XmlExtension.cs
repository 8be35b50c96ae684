/*
 * Extension methods that read typed values from an XElement's text. Parsing is lenient: a failed
 * parse yields the type's default (0, false or DateTime.MinValue) instead of throwing.
 * Comma-separated text becomes vectors, rectangles and arrays. ElementOrDefault returns a shared
 * empty placeholder for a missing child, so reads can be chained without null checks.
 * EnsureElement and AddOrReplace add or swap children by name.
 */
using System.Xml.Linq;
using System;
using System.Globalization;
using UnityEngine;



public static class XmlExtension
{ 
    /// <summary>
    /// A single shared instance with no content, so any typed read of a missing child falls back to
    /// zero, false, an empty string or an empty array.
    /// </summary>
    static XElement defaultElement = new XElement("n");
    public static XElement ElementOrDefault(this XElement value, XName name)
    {
        XElement o = value.Element(name);
        return o == null ? defaultElement : o;
    }

    /// <summary>
    /// Integers count as true when nonzero, so "2" gives true and "0" gives false. The text "true"
    /// or "false" is also accepted in any letter case, and anything else gives false.
    /// </summary>
    public static bool BooleanValue(this XElement value)
    {
        int i;

        if (int.TryParse(value.Value, out i))
            return i != 0;

        bool b;
        if (bool.TryParse(value.Value, out b))
            return b;

        return false;
    }

    public static double DoubleValue(this XElement value)
    {       
        double i;
        double.TryParse(value.Value, out i);       
        return i;
    }

    public static Int64 Int64Value(this XElement value)
    {       
        Int64 i;
        Int64.TryParse(value.Value, out i);
        return i;
    }

    public static Int32 Int32Value(this XElement value)
    {
        Int32 i;
        Int32.TryParse(value.Value, out i);
        return i;
    }

    public static Single SingleValue(this XElement value)
    {
        Single s;
        Single.TryParse(value.Value, out s);
        return s;
    }
    public static String StringValue(this XElement value)
    {
        // Only this method and the readers built on it trim surrounding whitespace; the numeric
        // readers parse the raw Value.
        return value.Value.Trim();
    }

    public static UInt32 UInt32Value(this XElement value)
    {
        UInt32 i;
        UInt32.TryParse(value.Value, out i);
        return i;
    }

    public static UInt64 UInt64Value(this XElement value)
    {
        UInt64 u;
        UInt64.TryParse(value.Value, out u);
        return u;
    }

    public static DateTime DateTimeValue(this XElement value)
    {
        DateTime dt;
        // Accepts only the exact pattern of year-month-day, a space, then 24-hour time with
        // seconds, after trimming; any other text gives DateTime.MinValue.
        DateTime.TryParseExact(value.StringValue(), "yyyy-MM-dd HH:mm:ss", null, DateTimeStyles.None, out dt);

        return dt;
    }

    public static Vector2 Vector2Value(this XElement value)
    {
        // "3.5,2" gives (3.5, 2) and "7" gives (7, 0). Parts beyond the second are ignored, and an
        // unparsable part becomes 0.
        string[] array = value.StringValue().Split(',');

        Single x = 0;
        Single y = 0;
        
        if (array.Length >= 1)
            Single.TryParse(array[0], out x);

        if (array.Length >= 2)
            Single.TryParse(array[1], out y);

        return new Vector2(x, y);
    }

    public static Rect RectValue(this XElement value)
    {
        // Same scheme with four parts: "1,2,3" gives Rect(1, 2, 3, 0).
        string[] array = value.StringValue().Split(',');

        Single x = 0;
        Single y = 0;
        Single w = 0;
        Single h = 0;

        if (array.Length >= 1)
            Single.TryParse(array[0], out x);

        if (array.Length >= 2)
            Single.TryParse(array[1], out y);

        if (array.Length >= 3)
            Single.TryParse(array[2], out w);

        if (array.Length >= 4)
            Single.TryParse(array[3], out h);

        return new Rect(x, y, w, h);
    }

    public static Int32[] Int32ArrayValue(this XElement value)
    {
        string str = value.StringValue();

        // Empty text returns an empty array rather than one zero. Inside a list an unparsable
        // entry becomes 0, so "1,,3" gives [1, 0, 3].
        if (string.IsNullOrEmpty(str)) return new Int32[0];

        string[] array = value.StringValue().Split(',');

        Int32[] ints = new Int32[array.Length];
        
        for (int i = array.Length - 1; i >= 0; --i)
        {
            Int32 s;
            Int32.TryParse(array[i], out s);
            ints[i] = s;
        }

        return ints;
    }

    public static Single[] SingleArrayValue(this XElement value)
    {
        string str = value.StringValue();
        
        // Same empty-text rule and zero fill as Int32ArrayValue, but for floats.
        if (string.IsNullOrEmpty(str)) return new Single[0];

        string[] array = value.StringValue().Split(',');

        Single[] ss = new Single[array.Length];
        
        for (int i = array.Length - 1; i >= 0; --i)
        {
            Single s;
            Single.TryParse(array[i], out s);
            ss[i] = s;
        }

        return ss;
    }

    public static void AddOrReplace(this XElement value, XElement xml, bool copy)
    {
        // Only the first child with the same name is replaced; any further children of that name
        // stay.
        var tmp = value.Element(xml.Name);

        // With copy set, a deep copy is inserted so the given element itself is not attached here.
        if (copy)
            xml = new XElement(xml);

        if (tmp == null)
            value.Add(xml);
        else
            tmp.ReplaceWith(xml);
    }

    public static XElement EnsureElement(this XElement value, XName name)
    {
        // Returns the first existing child of that name or appends a new empty one, so repeated
        // calls return the same element.
        XElement result = value.Element(name);

        if (result == null)
        {
            result = new XElement(name);
            value.Add(result);
        }

        return result;
    }
}
