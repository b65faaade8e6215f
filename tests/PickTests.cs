/*
 * Tests the picking geometries against a simulated view: View writes a cursor point, matrices and
 * a 200 × 200 viewport into IconView.tempData, which GeometryCatch and GeometryEdit read while
 * entities draw into them. GeometryCatch gathers snap candidates and getCatchPoint returns the
 * chosen one or null; GeometryName picks entities by click box or window; GeometryRegion grows a
 * bounding box.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Snow;
using Snow.Plot;
using Snow.Utility;
using Xunit;

public unsafe class PickTests
{
    /// <summary>
    /// Maps world x and y from 0..200 onto -1..1, for example 200 × 0.01 − 1 = 1.
    /// </summary>
    static readonly Matrax3d Ortho = Matrax3d.CreateTranslated(new Vector3d(-1, -1, 0)) * Matrax3d.CreateScaled(0.01, 0.01, 1);

    /// <summary>Fills IconView.tempData as the view would: a 200 x 200 top view, one unit a pixel.</summary>
    internal static void View(double x, double y)
    {
        // The block is allocated once in unmanaged memory and reused by every later call.
        if (IconView.tempData.content == null)
            IconView.tempData.content = (ViewBlock*)Marshal.AllocHGlobal(sizeof(ViewBlock));
        CopyMem* m = &IconView.tempData.content->data.copyMem;
        m->point = new Point3d(x, y, 0);
        m->gmatrix[4] = new Matrix4d(Matrax3d.Matrax);
        m->gmatrix[5] = new Matrix4d(Ortho);
        m->viewport[0] = 0; m->viewport[1] = 0; m->viewport[2] = 200; m->viewport[3] = 200;
    }

    static CatchPoint Snap(double x, double y, Action<GeometryCatch> draw)
    {
        View(x, y);
        var g = new GeometryCatch(null);
        draw(g);
        return g.getCatchPoint();
    }

    static void Near(double x, double y, CatchPoint p)
    {
        Assert.Equal(x, p.getPoint().X, 6);
        Assert.Equal(y, p.getPoint().Y, 6);
    }

    static readonly DbLine Line = new DbLine(new Point3d(0, 0, 0), new Point3d(100, 0, 0));

    [Fact]
    public void SnapsToEndMiddleCentreCrossingAndEdge()
    {
        var end = Snap(98, 2, Line.Draw);
        // An end point comes back as the base CatchPoint itself, while the midpoint, crossing and
        // edge kinds below are subclasses.
        Assert.Equal(typeof(CatchPoint), end.GetType());
        Near(100, 0, end);

        Near(50, 0, Assert.IsType<MidPoint>(Snap(52, 1, Line.Draw)));

        var centre = Snap(52, 49, g => g.DrawCircle(new Point3d(50, 50, 0), 20));
        Assert.Equal("圆心", centre.name);
        Near(50, 50, centre);
        // Translated shifts the world matrix, so the circle at local (-50, 50) is drawn centred at
        // (50, 50).
        Snap(52, 49, g =>
        {
            g.PushMatrix();
            g.Translated(new Point3d(100, 0, 0));
            g.DrawCircle(new Point3d(-50, 50, 0), 20);
            Assert.Equal(100, (g.worldMatrax * new Point3d(0, 0, 0)).X, 6);
        });
        var triangle = new PolygonList { new Polygon { new Point2d(0, 0), new Point2d(100, 0), new Point2d(100, 100) } };
        Near(100, 0, Snap(98, 2, g => g.DrawPolygonList(triangle, 0)));

        // y = x and y = 60 − x cross at (30, 30), one unit from the cursor (31, 29) on each axis.
        var cross = Snap(31, 29, g =>
        {
            new DbLine(new Point3d(0, 0, 0), new Point3d(100, 100, 0)).Draw(g);
            new DbLine(new Point3d(0, 60, 0), new Point3d(90, -30, 0)).Draw(g);
        });
        Near(30, 30, Assert.IsType<IntersectionPoint>(cross));

        // The edge point keeps the circle's z of 5, and (71, 50) projects onto the rim at (70,
        // 50).
        var edge = Assert.IsType<LatelyPoint>(Snap(71, 50, g => g.DrawCircle(new Point3d(50, 50, 5), 20)));
        Near(70, 50, edge);
        Assert.Equal(5, edge.getPoint().Z, 6);
        // Bulge 1 from (0, 100) to (100, 100) is a half circle of radius 50 about (50, 100); the
        // cursor lies 45° down and right of that centre, so the nearest point is (50 + 50√½, 100 −
        // 50√½), with z 5 taken from the translation.
        var bulge = Assert.IsType<LatelyPoint>(Snap(86, 64, g =>
        {
            g.Translated(new Point3d(0, 0, 5));
            g.DrawArc(new Point2d(0, 100), new Point2d(100, 100), 1);
        }));
        Near(50 + 50 * Math.Sqrt(0.5), 100 - 50 * Math.Sqrt(0.5), bulge);
        Assert.Equal(5, bulge.getPoint().Z, 6);
    }

    [Fact]
    public void FarCursorSnapsToNothingAndADistantArcTakesNoSnap()
    {
        // From (50, 100) the line is 100 away and the arc about (150, 150) farther still, so
        // nothing snaps.
        Assert.Null(Snap(50, 100, g => { Line.Draw(g); g.DrawArc(new Point3d(150, 150, 0), 20, 0, Math.PI); }));
        // An arc drawn first must not keep the line end drawn after it from taking the snap.
        Near(100, 0, Snap(99, 1, g => { new DbArc(new Point3d(150, 150, 0), 20, 0, Math.PI).Draw(g); Line.Draw(g); }));
        // An arc from 0 to π is the upper half, so (150, 172) snaps to its top, (150, 170).
        Near(150, 170, Assert.IsType<LatelyPoint>(Snap(150, 172, g => g.DrawArc(new Point3d(150, 150, 0), 20, 0, Math.PI))));
        Near(120, 170, Assert.IsType<LatelyPoint>(Snap(120, 172, g =>
        {
            g.PushMatrix();
            g.Translated(new Point3d(100, 0, 0));
            // After the translation the arc's centre is (120, 150), so its top is (120, 170).
            new DbArc(new Point3d(20, 150, 0), 20, 0, Math.PI).Draw(g);
            g.PopMatrix();
        })));
        var raised = Assert.IsType<LatelyPoint>(Snap(150, 172, g => new DbArc(new Point3d(150, 150, 5), 20, 0, Math.PI).Draw(g)));
        Near(150, 170, raised);
        Assert.Equal(5, raised.getPoint().Z, 6);
    }

    static List<object> Names(bool window, Point a, Point b, params Entity[] lines)
    {
        // Screen y runs downward, so world y 50 is pixel 150 in the 200-high view.
        var g = new GeometryName(null, Ortho, Matrax3d.Matrax, 200, 200, window, a, b);
        foreach (var l in lines)
        {
            g.StartName(l);
            l.Draw(g);
            g.EndName();
        }
        return g.DataList;
    }

    [Fact]
    public void NamePicksByClickAndByWindow()
    {
        var a = new DbLine(new Point3d(20, 50, 0), new Point3d(80, 50, 0));
        var b = new DbLine(new Point3d(20, 100, 0), new Point3d(80, 100, 0));
        var c = new DbLine(new Point3d(20, 150, 0), new Point3d(300, 150, 0));
        // The click box around pixel (50, 150) touches only line a at world y 50.
        Assert.Equal(new object[] { a }, Names(false, new Point(47, 147), new Point(53, 153), a, b, c));
        // A window picks only what lies wholly inside: pixel y 10..110 is world y 90..190, so b
        // qualifies, but c runs out to x 300.
        Assert.Equal(new object[] { b }, Names(true, new Point(10, 10), new Point(190, 110), a, b, c));
        // With window off, the same corners select whatever the box touches, so c joins b.
        Assert.Equal(new object[] { b, c }, Names(false, new Point(190, 110), new Point(10, 10), a, b, c));

        var t = new DbMText(new Point3d(50, 50, 0), "ab\ncd", 10, 0, 0, 1);
        // The two-line text reaches outside world y 40..60, so the window misses it while the
        // touching box catches it.
        Assert.Empty(Names(true, new Point(40, 140), new Point(90, 160), t));
        Assert.Equal(new object[] { t }, Names(false, new Point(90, 160), new Point(40, 140), t));
    }

    [Fact]
    public void EditFindsTheTextUnderTheBox()
    {
        View(60, 55);
        var g = new GeometryEdit();
        new DbText(new Point3d(150, 150, 0), "far", 10, 0, 0, 1).Draw(g);
        // A text away from the cursor leaves END false; one under the cursor sets END and copies
        // its text, insertion point, height and angle into the geometry.
        Assert.False(g.END);
        new DbText(new Point3d(50, 50, 0), "abcd", 10, 0, 0.1, 1).Draw(g);
        Assert.True(g.END);
        Assert.Equal("abcd", g.Text);
        Assert.Equal(new Point3d(50, 50, 0), g.point);
        Assert.Equal(10, g.height);
        Assert.Equal(0.1, g.text_a);
        Assert.Equal(2, g.text_inde);
    }

    [Fact]
    public void RegionBoxesLineCircleAndTextAndTheDocumentHandsItBack()
    {
        var r = new GeometryRegion();
        new DbLine(new Point3d(0, 0, 0), new Point3d(10, 5, 0)).Draw(r);
        Assert.Equal(new[] { 0.0, 0, 10, 5 }, new[] { r.X1, r.Y1, r.X2, r.Y2 });

        r = new GeometryRegion();
        r.DrawCircle(new Point3d(50, 50, 0), 10);
        Assert.Equal(new[] { 40.0, 40, 60, 60 }, new[] { r.X1, r.Y1, r.X2, r.Y2 }, new Tolerance());

        r = new GeometryRegion();
        new DbText(new Point3d(0, 0, 0), "ab", 2, 1, 0, 1).Draw(r);
        Assert.Equal(new[] { -2.0, 0, 2, 2 }, new[] { r.X1, r.Y1, r.X2, r.Y2 }, new Tolerance());

        r = new GeometryRegion();
        // Equal start and end angles give a full circle here: y reaches ±10 only through the
        // radius-10 circle, since a short arc at 0.08 rad would reach y ≈ 0.8.
        r.DrawArc(new Point3d(0, 0, 0), 10, 0.08, 0.08);
        r.DrawArc(new Point2d(-30, 0), new Point2d(-20, 0), 0.5);
        r.DrawArc(new Point2d(20, 0), new Point2d(30, 0), -0.5);
        Assert.Equal(new[] { -30.0, 30 }, new[] { r.X1, r.X2 }, new Tolerance());
        Assert.Equal(-10, r.Y1, 3); Assert.Equal(10, r.Y2, 3);

        var doc = new SnowDraw();
        var line = new DbLine(new Point3d(1, 2, 0), new Point3d(10, 5, 0));
        doc.Add(line);
        Point3d min = new Point3d(), max = new Point3d();
        // A line's box is its two end points; the text adds height 2 and width 2 × 2 = 4 and keeps
        // its z of 5.
        line.GetBoundingBox(ref min, ref max);
        Assert.Equal(new Point3d(1, 2, 0), min);
        Assert.Equal(new Point3d(10, 5, 0), max);
        var text = new DbText(new Point3d(0, 0, 5), "ab", 2, 0, 0, 1);
        doc.Add(text);
        text.GetBoundingBox(ref min, ref max);
        Assert.Equal(new Point3d(0, 0, 5), min);
        Assert.Equal(new Point3d(4, 2, 5), max);
    }

    class Tolerance : IEqualityComparer<double>
    {
        /// <summary>
        /// Treats bounds as equal within 1e-9, since they come from floating-point work.
        /// </summary>
        public bool Equals(double a, double b) { return Math.Abs(a - b) < 1e-9; }
        public int GetHashCode(double d) { return 0; }
    }
}
