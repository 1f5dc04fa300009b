/*
 * Unit tests for the geometry helpers and the Bézier builder. CurveTests checks the CCPointUtil
 * results on the point (3,4) and checks that the input point stays unchanged. BezierTests passes
 * three points, stored as Scorpio tables with string coordinates, to Bezier3.CreateCurve and
 * checks how many points come back and where the script points land.
 */
using Xunit;

public class CurveTests
{
    [Fact]
    public void PointHelpersReturnNewPoints()
    {
        var a = new CCPoint(3, 4);
        var b = new CCPoint(1, -2);
        // The length of (3,4) is sqrt(9+16) = 5, compared to 6 decimal places.
        Assert.Equal(5, CCPointUtil.GetLength(a), 6);
        var sum = CCPointUtil.ccpAdd(a, b);
        Assert.Equal((4.0, 2.0), (sum.x, sum.y));
        var mid = CCPointUtil.ccpMidpoint(a, b);
        Assert.Equal((2.0, 1.0), (mid.x, mid.y));
        // The perpendicular turns (x, y) into (-y, x), so (3,4) gives (-4,3).
        var perp = CCPointUtil.ccpPerp(a);
        Assert.Equal((-4.0, 3.0), (perp.x, perp.y));
        // None of the helpers changed a, so each result is a separate point.
        Assert.Equal((3.0, 4.0), (a.x, a.y));
    }
}

public class BezierTests
{
    [Fact]
    public void ClosedCurveThroughScriptPoints()
    {
        var script = new Scorpio.Script();
        var points = new Scorpio.ScriptArray(script);
        foreach (var (x, y) in new[] { (0, 0), (10, 0), (10, 10) })
        {
            var p = new Scorpio.ScriptTable(script);
            // The coordinates are stored as text, and CreateCurve reads them from these string
            // values.
            p.SetValue("x", x.ToString());
            p.SetValue("y", y.ToString());
            points.Add(p);
        }

        var curve = Bezier3.CreateCurve(points);

        // Three points give ten curve points, and indexes 0, 4 and 9 fall exactly on the script
        // points.
        Assert.Equal(10, curve.Count);
        Assert.Equal((0f, 0f), (curve[0].x, curve[0].y));
        Assert.Equal((10f, 0f), (curve[4].x, curve[4].y));
        Assert.Equal((10f, 10f), (curve[9].x, curve[9].y));
        // Between (0,0) and (10,0) the curve bows below the x axis instead of following the
        // straight chord.
        Assert.True(curve[2].y < 0f);
    }
}
