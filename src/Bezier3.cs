/*
 * Turns a list of points into a smooth chain of cubic Bezier segments. The ScriptArray overload
 * reads an x and y from each element and passes the list to the list overload. That overload
 * treats the points as a closed polygon, derives two control points around each vertex from the
 * midpoints of its neighbouring edges, then samples one segment between each consecutive pair. The
 * closing edge from the last point back to the first is not sampled, so n points give 5 * (n - 1)
 * samples and fewer than two give none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Scorpio;
//贝塞尔曲线
public class CvPoint
{
    public float x;
    public float y;
}

public static class Bezier3
{
    public static List<CvPoint> CreateCurve(ScriptArray scriptArr)
    {
        List<CvPoint> originPoints = new List<CvPoint>();
        List<CvPoint> posList = new List<CvPoint>();
        for (int i = 0; i < scriptArr.Count(); i++)
        {
            CvPoint cv = new CvPoint();
            cv.x = float.Parse(scriptArr.GetValue(i).GetValue("x").ToString());
            cv.y = float.Parse(scriptArr.GetValue(i).GetValue("y").ToString());
            originPoints.Add(cv);
        }

        CreateCurve(originPoints, originPoints.Count, ref posList);
        return posList;
    }

    /// <summary>
    /// Samples are appended to curvePoint without clearing it, and originCount sets how many
    /// leading entries of originPoint are used.
    /// </summary>
    public static void CreateCurve(List<CvPoint> originPoint, int originCount, ref List<CvPoint> curvePoint)
    {
        float scale = 0.6f;                       //比例因子 收缩比

        CvPoint[] midpoints = new CvPoint[originCount];

        for (int i = 0; i < originCount; i++)
        {
            // The modulo wraps the last vertex to the first, so edge i runs from point i to point
            // i + 1 around the closed polygon.
            int next = (i + 1) % originCount;
            if (midpoints[i] == null)
            {
                midpoints[i] = new CvPoint();
            }
            midpoints[i].x = (originPoint[i].x + originPoint[next].x) / 2.0f;
            midpoints[i].y = (originPoint[i].y + originPoint[next].y) / 2.0f;
        }

        CvPoint[] extrapoints = new CvPoint[2 * originCount];

        for (int i = 0; i < originCount; i++)
        {
            int next = (i + 1) % originCount;
            int backward = (i + originCount - 1) % originCount;
            CvPoint midinmid = new CvPoint();
            midinmid.x = (midpoints[i].x + midpoints[backward].x) / 2.0f;
            midinmid.y = (midpoints[i].y + midpoints[backward].y) / 2.0f;

            // The offset shifts both neighbouring edge midpoints so that their midpoint lands on
            // the vertex; the int cast truncates toward zero, e.g. 3.7 becomes 3.
            int offsetx = (int)(originPoint[i].x - midinmid.x);
            int offsety = (int)(originPoint[i].y - midinmid.y);

            // Slot 2i holds the control point on the incoming side of vertex i, and slot 2i + 1
            // holds the one on the outgoing side.
            int extraindex = 2 * i;
            if (extrapoints[extraindex] == null)
            {
                extrapoints[extraindex] = new CvPoint();
            }
            extrapoints[extraindex].x = midpoints[backward].x + offsetx;
            extrapoints[extraindex].y = midpoints[backward].y + offsety;

            // Pulls the control point to 60% of its distance from the vertex, again truncated: a
            // difference of 7 gives (int)4.2 = 4.
            int addx = (int)((extrapoints[extraindex].x - originPoint[i].x) * scale);
            int addy = (int)((extrapoints[extraindex].y - originPoint[i].y) * scale);
            extrapoints[extraindex].x = originPoint[i].x + addx;
            extrapoints[extraindex].y = originPoint[i].y + addy;

            int extranext = (extraindex + 1) % (2 * originCount);
            if (extrapoints[extranext] == null)
            {
                extrapoints[extranext] = new CvPoint();
            }
            extrapoints[extranext].x = (midpoints[i].x + offsetx);
            extrapoints[extranext].y = (midpoints[i].y + offsety);

            addx = (int)((extrapoints[extranext].x - originPoint[i].x) * scale);
            addy = (int)((extrapoints[extranext].y - originPoint[i].y) * scale);
            extrapoints[extranext].x = originPoint[i].x + addx;
            extrapoints[extranext].y = originPoint[i].y + addy;
        }

        CvPoint[] controlpoints = { new CvPoint(), new CvPoint(), new CvPoint(), new CvPoint() };
        for (int i = 0; i < originCount - 1; i++)
        {
            controlpoints[0] = originPoint[i];
            int extraindex = 2 * i;
            // Segment i uses vertex i's outgoing control point 2i + 1 and vertex i + 1's incoming
            // one 2i + 2; since i stops at originCount - 2, this modulo never wraps.
            controlpoints[1] = extrapoints[extraindex + 1];
            int extranext = (extraindex + 2) % (2 * originCount);
            controlpoints[2] = extrapoints[extranext];
            int next = (i + 1) % originCount;
            controlpoints[3] = originPoint[next];

            // u steps through 1, 0.75, 0.5, 0.25 and 0, which are exact in binary, giving five
            // samples from vertex i to vertex i + 1; each shared vertex is therefore added twice
            // by adjacent segments.
            float u = 1.0f;
            while (u >= 0)
            {
                float x = Bezier3funcX(u, controlpoints);
                float y = Bezier3funcY(u, controlpoints);
                u -= 0.25f;
                CvPoint cv = new CvPoint();
                cv.x = x;
                cv.y = y;
                curvePoint.Add(cv);
            }
        }
    }

    /// <summary>
    /// Cubic Bernstein form where u weights control point 0, so u = 1 returns point 0 and u = 0
    /// returns point 3; Bezier3funcY repeats this for y.
    /// </summary>
    static float Bezier3funcX(float uu, CvPoint[] controlP)
    {
        float part0 = controlP[0].x * uu * uu * uu;
        float part1 = 3 * controlP[1].x * uu * uu * (1 - uu);
        float part2 = 3 * controlP[2].x * uu * (1 - uu) * (1 - uu);
        float part3 = controlP[3].x * (1 - uu) * (1 - uu) * (1 - uu);
        return part0 + part1 + part2 + part3;
    }

    static float Bezier3funcY(float uu, CvPoint[] controlP)
    {
        float part0 = controlP[0].y * uu * uu * uu;
        float part1 = 3 * controlP[1].y * uu * uu * (1 - uu);
        float part2 = 3 * controlP[2].y * uu * (1 - uu) * (1 - uu);
        float part3 = controlP[3].y * (1 - uu) * (1 - uu) * (1 - uu);
        return part0 + part1 + part2 + part3;
    }
}
