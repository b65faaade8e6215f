/*
 * Tests that drive the drawing code and check either the call log in Module1.Calls or the dark
 * pixels on a small Bitmap. Calls is one static list shared by every test, so each step clears it
 * before drawing. The assembly attribute turns off parallel runs, which would interleave entries.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Snow;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DrawingTests
{
    /// <summary>The glVertex2d points the stand-in recorded.</summary>
    static List<Point2d> Vertices()
    {
        return Module1.Calls.Where(c => c.StartsWith("glVertex2d(")).Select(c =>
        {
            // Skips the 11 characters of "glVertex2d(", drops the closing parenthesis and parses
            // with the invariant culture the entries were written in.
            var v = c.Substring(11).TrimEnd(')').Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new Point2d(v[0], v[1]);
        }).ToList();
    }

    [Fact]
    public void ViewDrawsLineGripDimensionAndBulge()
    {
        var g = new Geometry(null);
        Module1.Calls.Clear();
        new DbLine(new Point3d(0, 0, 0), new Point3d(10, 5, 0)).Draw(g);
        Assert.Equal(new[] { "glBegin(1)", "glVertex3d(0,0,0)", "glVertex3d(10,5,0)", "glEnd()" }, Module1.Calls);

        Module1.Calls.Clear();
        new Grip(null, new Point3d(10, 10, 0), 1).Draw(g, 1);
        Assert.Equal("glColor3ub(91,91,91)", Module1.Calls[0]);
        Assert.Contains(new Point2d(4, 4), Vertices());

        Module1.Calls.Clear();
        var sp = new Point2d(0, 0);
        var v = new Vector2d(100, 0);
        Geometry.DrawAlignedDim(g, ref sp, ref v, null, null, 10);
        // A 100-unit aligned dimension prints its length as the first DrawString argument.
        Assert.Contains(Module1.Calls, c => c.StartsWith("DrawString(100,"));

        Module1.Calls.Clear();
        g.DrawPolyline(new[] { new PolyPoint { X = 0, Y = 0, C = 1 }, new PolyPoint { X = 100, Y = 0 } }, 0, false);
        var ps = Vertices();
        Assert.Equal(0, ps[0].X, 9); Assert.Equal(0, ps[0].Y, 9);
        Assert.Equal(100, ps.Last().X, 9); Assert.Equal(0, ps.Last().Y, 9);
        // Bulge 1 on the chord (0, 0)-(100, 0) is a half circle of radius 50 centred at (50, 0),
        // bowing toward negative Y.
        Assert.Equal(-50, ps.Min(p => p.Y), 0);
        Assert.All(ps, p => Assert.Equal(50, (p - new Point2d(50, 0)).Length(), 6));

        Module1.Calls.Clear();
        g.DrawPolyline(new[] { new PolyPoint { X = 0, Y = 0 }, new PolyPoint { X = 100, Y = 0, C = 1 }, new PolyPoint { X = 100, Y = 100 }, new PolyPoint { X = 0, Y = 100 } }, 10, false);
        // Drops everything before glBegin(8) (GL_QUAD_STRIP), so Calls[0] is that begin and
        // glEnd's index minus 1 counts the strip's vertices.
        Module1.Calls.RemoveRange(0, Module1.Calls.IndexOf("glBegin(8)"));
        var band = Vertices().Take(Module1.Calls.IndexOf("glEnd()") - 1).Select(p => (p - new Point2d(100, 50)).Length()).ToList();
        // Width 10 on the bulged side puts 5 units either side of the radius-50 arc centred at
        // (100, 50), giving a band from 45 to 55.
        Assert.Equal(new[] { 45.0, 55 }, new[] { band.Min(), band.Max() }.Select(d => Math.Round(d, 6)));

        Module1.Calls.Clear();
        g.DrawArc(new Point3d(0, 0, 0), 10, 0.08, 0.08 + Math.PI);
        // A half turn starting at 0.08 rad is pinned to exactly 181 vertices.
        Assert.Equal(181, Vertices().Count);

        Module1.Calls.Clear();
        g.DrawCylinder(new Point3d(0, 0, 0), new Point3d(10, 0, 0), 1, 1);
        Assert.Equal(new[] { "gluNewQuadric()", "gluDeleteQuadric()" }, Module1.Calls.Where(c => c.Contains("Quadric")));

        Module1.Calls.Clear();
        Geometry.SetBlendColor(g, Color.FromArgb(128, 255, 0, 0));
        Geometry.EndBlendColor(g);
        // 2929 is GL_DEPTH_TEST and 3042 is GL_BLEND. Setting the colour turns depth testing off
        // and blending on, and EndBlendColor undoes both in reverse order.
        Assert.Equal(new[] { "glColor4ub(255,0,0,128)", "glDisable(2929)", "glEnable(3042)", "glDisable(3042)", "glEnable(2929)" }, Module1.Calls);
    }

    static Bitmap Page(Action<PrintingGeometry> draw)
    {
        var bmp = new Bitmap(100, 100);
        using (var gr = Graphics.FromImage(bmp))
        {
            gr.Clear(Color.White);
            draw(new PrintingGeometry(gr, new Point2d(0, 0), new Point2d(100, 100), new Point2d(1, 1), 0, 1, 1, null));
        }
        return bmp;
    }

    static int Dark(Bitmap b)
    {
        int n = 0;
        for (int x = 0; x < b.Width; x++)
            for (int y = 0; y < b.Height; y++)
                if (b.GetPixel(x, y).R < 128) n++;
        return n;
    }

    [Fact]
    public void PrintingBlackensTheLineAndHidesWhatIsOff()
    {
        var bmp = Page(p => new DbLine(new Point3d(10, 30, 0), new Point3d(90, 30, 0)).Draw(p));
        // Drawing y = 30 appears at bitmap row 70, so Y is flipped on the page, while row 50 stays
        // light.
        Assert.True(bmp.GetPixel(50, 70).R < 128);
        Assert.True(bmp.GetPixel(50, 50).R > 128);

        // After SetMode(2), the arc leaves no ink at all.
        Assert.Equal(0, Dark(Page(p => { p.SetMode(2); new DbArc(new Point3d(50, 50, 0), 20, 0, Math.PI).Draw(p); })));
    }

    [Fact]
    public void WideBulgePrintsAsWideAsItsStraightPart()
    {
        var pts = new[] { new PolyPoint { X = 10, Y = 50, C = 0.5 }, new PolyPoint { X = 90, Y = 50 } };
        int thin = Dark(Page(p => p.DrawPolyline(pts, 1, false)));
        int wide = Dark(Page(p => p.DrawPolyline(pts, 6, false)));
        // Width 6 must darken more than three times as many pixels as width 1; the failure message
        // shows both counts.
        Assert.True(wide > thin * 3, thin + " " + wide);
        Assert.True(Dark(Page(p => p.DrawPolyline(new[] { new PolyPoint { X = 10, Y = 50, C = 0.05 }, new PolyPoint { X = 90, Y = 50 } }, 1, false))) > 0);
    }

    [Fact]
    public void ExplodeSplitsTextLinesAndKeepsArcs()
    {
        var es = new List<Entity>();
        Assert.True(new DbMText(new Point3d(0, 0, 0), "ab\ncd", 2, 0, 0, 1).Explode(es));
        var ts = es.Cast<DbText>().ToList();
        Assert.Equal(new[] { "cd", "ab" }, ts.Select(t => t.Text));
        // The lines come back last first, with the upper line raised by 1.2 times the height of 2.
        Assert.Equal(0, ts[0].Y, 9); Assert.Equal(2.4, ts[1].Y, 9);

        var e = new ExplodeGeometry(null);
        e.Translated(new Point3d(10, 0, 0));
        new DbArc(new Point3d(1, 2, 0), 5, 0, 1).Draw(e);
        var arc = Assert.IsType<DbArc>(Assert.Single(e.EntityS));
        // The Translated offset (10, 0, 0) is added to the exploded arc's centre, and its radius
        // stays 5.
        Assert.Equal(new Point3d(11, 2, 0), arc.Center); Assert.Equal(5, arc.Radius);
    }

    [Fact]
    public void IntersectFindsCrossingsWithLineCircleAndBulge()
    {
        var ig = new IntersectGeometry(null, new Line2d(new Point2d(0, 0), new Vector2d(1, 0)));
        new DbLine(new Point3d(5, -5, 0), new Point3d(5, 5, 0)).Draw(ig);
        ig.DrawCircle(new Point3d(20, 0, 0), 3);
        ig.DrawPolyline(new[] { new PolyPoint { X = 30, Y = -10, C = 1 }, new PolyPoint { X = 30, Y = 10 } }, 0, false);
        new DbLine(new Point3d(50, 1, 0), new Point3d(60, 5, 0)).Draw(ig);
        // Crossings along the X axis: 5 from the vertical line, 17 and 23 from the radius-3 circle
        // at 20, and 40 from the half-circle bulge bowing toward +X. The line that lies wholly
        // above the axis adds nothing.
        Assert.Equal(new[] { 5.0, 17, 23, 40 }, ig.PointS.Select(p => Math.Round(p.X, 9)));
        Assert.All(ig.PointS, p => Assert.Equal(0, p.Y, 9));

        ig = new IntersectGeometry(null, new Line2d(new Point2d(0, 5), new Vector2d(1, 0)));
        new DbArc(new Point3d(0, 0, 0), 10, Math.PI / 6, Math.PI / 2).Draw(ig);
        // The line y = 5 meets the arc only at its 30° start, x = 10 cos 30° ≈ 8.66.
        Assert.Equal(8.66, Assert.Single(ig.PointS).X, 2);
        ig = new IntersectGeometry(null, new Line2d(new Point2d(0, 0), new Vector2d(1, 0)));
        ig.DrawPolyline(new[] { new PolyPoint { X = 0, Y = 0, C = 0.5 }, new PolyPoint { X = 10, Y = 5 } }, 0, false);
        ig.DrawArc(new Point3d(20, 0, 0), 2, 1, 1);
        // The bulge meets the axis at its start, 0, and at 6.25. An arc with equal start and end
        // angles counts as a full circle and is hit at 18 and 22.
        Assert.Equal(new[] { 0, 6.25, 18, 22 }, ig.PointS.Select(p => Math.Round(p.X, 9)).OrderBy(x => x));
    }
}
