/*
 * Extension methods on UnityEngine.Rect for overlap tests, intersection, translation, top-left
 * position and per-axis scaling.
 */
using UnityEngine;




public static class RectExtension

{

    // 求两矩形是否相交、相交部分

    // 边碰边也算相交

    static public bool IntersectsWith(this Rect value, Rect r)

    {

        return (value.xMin <= r.xMax) && (value.xMax >= r.xMin) && (value.yMin <= r.yMax) && (value.yMax >= r.yMin);

    }



    static public Rect Intersect(this Rect a, Rect b)

    {

        // Disjoint rects give an all-zero Rect. Rects that only touch give a zero-width or
        // zero-height strip: (0,0,10,10) and (10,0,5,5) give width 0 and height 5.
        if (!IntersectsWith(a, b))

        {

            return new Rect(0, 0, 0, 0);

        }

        return Rect.MinMaxRect( Mathf.Max(a.xMin, b.xMin), Mathf.Max (a.yMin, b.yMin), Mathf.Min (a.xMax, b.xMax), Mathf.Min (a.yMax, b.yMax));

    }
    
    

    // ---------



    // 平移

    static public Rect Offset(this Rect r, Vector2 delta)

    {

        return new Rect(r.x + delta.x, r.y + delta.y, r.width, r.height);

    }



    // 平移

    static public Rect Offset(this Rect r, float dx, float dy)

    {

        return new Rect(r.x + dx, r.y + dy, r.width, r.height);

    }

    
    
    // ---------



    // 求左上角坐标

    static public Vector2 Position(this Rect r)

    {

        return new Vector2(r.x, r.y);

    }

    
    
    // ---------



    // 将大正方形缩小到小矩形

    // 实现根据分辨率缩小的功能

    static public Rect Scale(this Rect r, Vector2 scale)

    {

        // Position and size are multiplied per axis: (10,20,30,40) scaled by (0.5,2) becomes
        // (5,40,15,80).
        return new Rect(r.x * scale.x, r.y * scale.y, r.width * scale.x, r.height * scale.y);

    }

}
