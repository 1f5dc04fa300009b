using System;
/// <summary>
/// Mutable point with double coordinates. The helpers below always return new instances and never
/// modify their arguments.
/// </summary>
public class CCPoint
{
    public double x;
    public double y;
    public CCPoint(double px, double py)
    {
        x = px;
        y = py;
    }
}
public static class CCPointUtil
{
    //! returns opposite of point
    public static CCPoint ccpNeg(CCPoint v)
    {
        return new CCPoint(-v.x, -v.y);
    }
    //CCPoint addition
    public static CCPoint ccpAdd(CCPoint v1, CCPoint v2)
    {
        return new CCPoint(v1.x + v2.x, v1.y + v2.y);
    }
    //CCPoint subtraction
    public static CCPoint ccpSub(CCPoint v1, CCPoint v2)
    {
        return new CCPoint(v1.x - v2.x, v1.y - v2.y);
    }

    //! returns point multiplied by given factor
    public static CCPoint ccpMult(CCPoint v,float s)
    {
        // The float factor is widened to double.
        return new CCPoint(v.x * s, v.y * s);
    }
    //! returns mipoint beetween two points
    public static CCPoint ccpMidpoint(CCPoint v1, CCPoint v2)
    {
        return ccpMult(ccpAdd(v1, v2), 0.5f);
    }
    //! returns perpendicular of a point
    public static CCPoint ccpPerp(CCPoint v)
    {
        // Rotates 90° counter-clockwise: (1,0) becomes (0,1).
        return new CCPoint(-v.y, v.x);
    }
    //! returns perpendicular of a point
    public static CCPoint ccpRPerp(CCPoint v)
    {
        // Rotates 90° clockwise: (1,0) becomes (0,-1).
        return new CCPoint(v.y, -v.x);
    }
    //! rotates two points
    public static CCPoint ccpRotate(CCPoint v1, CCPoint v2)
    {
        // Complex multiplication: rotates v1 by v2's angle and scales by v2's length. (1,0) with
        // (0,1) gives (0,1).
        return new CCPoint(v1.x * v2.x - v1.y * v2.y, v1.x * v2.y + v1.y * v2.x);
    }
    //! unrotates two points
    public static CCPoint ccpUnrotate(CCPoint v1, CCPoint v2)
    {
        // Multiplies by v2's conjugate, which undoes ccpRotate when v2 has unit length.
        return new CCPoint(v1.x * v2.x + v1.y * v2.y, v1.y * v2.x - v1.x * v2.y);
    }
    public static double GetLength(CCPoint v)
    {
        return Math.Sqrt(v.x * v.x + v.y * v.y);
    }
}
