/*
 * Finds a snap point near the cursor while a scene is replayed through the drawing overrides.
 * Line, polyline and polygon vertices, segment midpoints, circle and arc centres and points on
 * circle or arc rims are projected with FormPoint and tested with JDLINE against startPoint and
 * endPoint. The constructor fixes mousePt from shared view memory before any drawing call. A hit
 * stores catchPoint, and the hits that also set ok make later geometry overrides return at once.
 * Segments with no hit are kept in LS in world coordinates, and getCatchPoint, called after
 * drawing, returns the stored hit or derives one from LS.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Snow.Utility;
using Snow.Plot;
using System.Drawing;

namespace Snow
{
    /// <summary>
    /// 点捕捉 
    /// </summary>
    unsafe class GeometryCatch : GeometryPick
    {
        /// <summary>
        /// Cursor position from getMousePT, used only for the depth lookup in the constructor.
        /// </summary>
        System.Drawing.Point PT;
        /// <summary>
        /// Cursor point after the constructor's depth and inv() steps; the rim tests and the last
        /// fallback in getCatchPoint measure from it.
        /// </summary>
        Point3d mousePt;
        /// <summary>
        /// First hit found; when set, getCatchPoint returns it as is.
        /// </summary>
        CatchPoint catchPoint;
        /// <summary>
        /// Base point for the perpendicular fallback in getCatchPoint; that branch runs only when
        /// it is non-null.
        /// </summary>
        CatchPoint firstPoint;

        public GeometryCatch(CoordinateSystem Ccs)
            : base(Ccs)
        {
            // Starts from the point stored in the shared copyMem block; only its Z is replaced
            // below.
            mousePt = IconView.tempData.content->data.copyMem.point;

            PT = getMousePT();
            // The origin is lifted through Ccs.RL2WL when a coordinate system is given, so depth
            // is sampled at that system's origin; with a null Ccs the world origin is used.
            Snow.Point3d ori = new Snow.Point3d(0, 0, 0);
            if (Ccs != null)
            {
                ori = Ccs.RL2WL(ori);
            }

            // Entries 4 and 5 of gmatrix are passed as the view and projection matrices.
            Matrix4d view = IconView.tempData.content->data.copyMem.gmatrix[4];
            Matrix4d project = IconView.tempData.content->data.copyMem.gmatrix[5];

            // Only the third component of Geometry.getMousePt is used, which gives the cursor
            // point a depth.
            mousePt = mousePt.withZ(Geometry.getMousePt(MX(PT.X), MY(PT.Y), ori, view, project)[2]);

            // inv() is applied last, after the depth has been set.
            mousePt = inv() * mousePt;
        }
        /// <summary>
        /// Set by the hits that end the search; the geometry overrides that check it then return
        /// without testing.
        /// </summary>
        bool ok = false;
        /// <summary>
        /// World-space segments collected by testLine when neither end nor midpoint hit but LINE
        /// accepted the screen segment; getCatchPoint uses them for its intersection, perpendicular
        /// and nearest-point fallbacks.
        /// </summary>
        System.Collections.Generic.List<Plot.SegmentLine3d> LS = new System.Collections.Generic.List<Plot.SegmentLine3d>();

        /// <summary>
        /// Tests one vertex: pf is its screen point from FormPoint, pt the local point; on a JDLINE
        /// hit it stores a plain CatchPoint at worldMatrax * pt and sets ok.
        /// </summary>
        bool FindPoint(Point3d pt, System.Drawing.Point pf)
        {
            if (JDLINE(startPoint, endPoint, pf))
            {
                Point3d pt2 = worldMatrax * pt;

                catchPoint = new Snow.Plot.CatchPoint(pt2);
                ok = true;
                return true;
            }

            return false;
        }
        /// <summary>
        /// Tests a segment given in local coordinates together with both screen projections. Ends
        /// win over the midpoint, and only a segment whose screen pair passes LINE is examined
        /// further, so segments that fail LINE neither snap to a midpoint nor enter LS.
        /// </summary>
        bool testLine(Point3d p13, System.Drawing.Point p1, Point3d p23, System.Drawing.Point p2)
        {
            if (FindPoint(p13, p1))
            {
                return true;
            }

            if (FindPoint(p23, p2))
            {
                return true;
            }

            if (LINE(p1, p2) > 0)
            {
                {
                    Snow.Plot.SegmentLine3d line = new Snow.Plot.SegmentLine3d(p13, p23);

                    // The midpoint is taken in local coordinates and projected by FormPoint again
                    // rather than averaged from the two screen points.
                    Point3d e1 = line.MidPoint();
                    System.Drawing.Point e2 = FormPoint(e1);

                    if (JDLINE(startPoint, endPoint, e2))
                    {
                        Point3d pt2 = worldMatrax * e1;

                        // Unlike FindPoint this branch leaves ok unset, so later drawing calls
                        // keep testing and may replace catchPoint.
                        catchPoint = new Plot.MidPoint(pt2);
                        return true;
                    }
                }


                {
                    // Stored in world coordinates so getCatchPoint can use LS after the matrix
                    // stack used while drawing is gone.
                    Point3d pt2 = worldMatrax * p23;
                    Point3d pt3 = worldMatrax * p13;

                    Snow.Plot.SegmentLine3d line = new Snow.Plot.SegmentLine3d(pt3, pt2);

                    LS.Add(line);
                }
            }

            return false;
        }


        /// <summary>
        /// Returns 4, distinct from the 8 of GeometryEdit and the 16 of GeometryRegion.
        /// </summary>
        public override int Reason()
        {
            //点捕捉
            const int PICK_CATCH = 4;
            return PICK_CATCH;
        }
        /// <summary>
        /// Fallback order when no direct hit was stored: the intersection of the first two recorded
        /// segments, then the foot of a perpendicular from firstPoint, then the nearest point on any
        /// recorded segment; null when nothing is near.
        /// </summary>
        public CatchPoint getCatchPoint()
        {
            if (catchPoint != null)
            {
                return catchPoint;
            }


            // Only LS[0] and LS[1] are intersected, and the result counts only if its screen
            // projection passes JDLINE.
            if (LS.Count > 1)
            {
                Point3d ep = new Point3d();
                var L1 = LS[1];
                var L0 = LS[0];
                if (L0.IntersectPoint(L1, ref ep))
                {
                    System.Drawing.Point apt = FormPoint(ep);

                    if (JDLINE(startPoint, endPoint, apt))
                    {
                        // ep is returned without worldMatrax, since LS already holds world
                        // coordinates.
                        return new Plot.IntersectionPoint(ep);
                    }
                }
            }

            if (firstPoint != null)
            {
                foreach (var L in LS)
                {
                    Point3d p = firstPoint.getPoint();
                    Point3d pt = L.LatelyPoint(p);
                    var aPt = FormPoint(pt);

                    if (JDLINE(startPoint, endPoint, aPt))
                    {
                        return new Plot.VerticalPoint(worldMatrax * pt);
                    }
                }
            }

            // Last fallback: in LS order, the first segment whose nearest point to mousePt
            // projects onto a JDLINE hit wins.
            foreach (var L in LS)
            {
                Point3d pt = L.LatelyPoint(mousePt);
                var aPt = FormPoint(pt);

                if (JDLINE(startPoint, endPoint, aPt))
                {
                    return new Snow.Plot.LatelyPoint(pt);
                }
            }

            return null;
        }
        #region 图元

        #region line
        /// <summary>
        /// Widths are ignored; only the centre line is tested, lifted with To3d.
        /// </summary>
        public override void DrawLine(Snow.Point2d sp, Snow.Point2d ep, double startW, double endW)
        {


            {
                Point3d ep2 = ep.To3d();
                Point3d sp2 = sp.To3d();
                DrawLine(sp2, ep2);
            }
        }
        public override void DrawLine(Snow.Point2d sp, Snow.Point2d ep)
        {


            {
                Point3d ep2 = ep.To3d();
                Point3d sp2 = sp.To3d();
                DrawLine(sp2, ep2);
            }
        }
        /// <summary>
        /// Passes the segment and its screen projections to testLine; a midpoint hit or a new LS
        /// entry leaves ok false.
        /// </summary>
        public override void DrawLine(Snow.Point3d sp, Snow.Point3d ep)
        {
            if (ok)
            {
                return;
            }

            {
                var psp = FormPoint(sp);
                var pep = FormPoint(ep);
                testLine(sp, psp, ep, pep);
            }
        }
        /// <summary>
        /// Builds both points at Z 0 and forwards to the 3-D overload, which checks ok again.
        /// </summary>
        public override void DrawLine(double x1, double y1, double x2, double y2)
        {
            if (ok)
            {
                return;
            }

            {
                Point3d ep = new Point3d(x2, y2, 0);
                Point3d sp = new Point3d(x1, y1, 0);
                DrawLine(sp, ep);
            }
        }
        #endregion


        #region text
        /// <summary>
        /// Text gives no catch points.
        /// </summary>
        public override void DrawString(System.String txt, Snow.Point3d pt, double H, double A, double Xz, int alignment)
        {


        }
        public override void DrawMString(System.String txt, Snow.Point3d pt, double H, double A, double Xz, int alignment)
        {


        }


        #endregion

        #region polyline
        /// <summary>
        /// Width polylines go through the shared DrawPolylineW helper with this picker as the
        /// target.
        /// </summary>
        public override void DrawPolyline(System.Collections.Generic.IList<Snow.PolyPoint> ps, double wide, bool close)
        {

            DrawPolylineW(this, ps, wide, close);
        }
        /// <summary>
        /// The width is dropped and the plain 2-D overload does the work.
        /// </summary>
        public override void DrawPolyline(System.Collections.Generic.IList<Snow.Point2d> ps, double wide, bool close)
        {


            this.DrawPolyline(ps, close);
        }
        /// <summary>
        /// Tests the first vertex alone, then each edge through testLine, and with close also the
        /// edge from the last vertex back to the first. A list with fewer than two points gives
        /// nothing.
        /// </summary>
        public override void DrawPolyline(System.Collections.Generic.IList<Snow.Point2d> ps, bool close)
        {
            if (ok)
            {
                return;
            }

            if (ps == null)
            {
                return;
            }

            if (ps.Count < 2)
            {
                return;
            }

            {
                Point3d at0 = ps[0].To3d();
                System.Drawing.Point pt0 = FormPoint(at0);

                {
                    Point3d pt1 = ps[0].To3d();
                    if (FindPoint(pt1, pt0))
                    {
                        return;
                    }
                }

                // ltPT carries the previous vertex's screen point, so each vertex is projected by
                // FormPoint once.
                System.Drawing.Point ltPT = pt0;
                System.Drawing.Point pt2;

                for (int cur = 1; cur < ps.Count; cur++)
                {
                    Point3d pt1 = ps[cur].To3d();
                    pt2 = FormPoint(pt1);

                    Point3d pt11 = ps[cur].To3d();
                    Point3d pt22 = ps[cur - 1].To3d();
                    if (testLine(pt22, ltPT, pt11, pt2))
                    {
                        return;
                    }

                    ltPT = pt2;
                }

                if (close)
                {
                    Point3d pt1 = ps[0].To3d();
                    Point3d pt3 = ps[ps.Count - 1].To3d();
                    // The closing edge reuses pt0 from the first projection; its result is not
                    // needed because the method ends here.
                    testLine(pt3, ltPT, pt1, pt0);
                }
            }
            return;


        }
        /// <summary>
        /// Same walk as the 2-D overload, on points that are already 3-D.
        /// </summary>
        public override void DrawPolyline(System.Collections.Generic.IList<Snow.Point3d> ps, bool close)
        {
            if (ok)
            {
                return;
            }

            if (ps == null)
            {
                return;
            }

            if (ps.Count < 2)
            {
                return;
            }

            {
                Point3d pt1 = ps[0];
                System.Drawing.Point pt0 = FormPoint(pt1);

                {
                    if (FindPoint(pt1, pt0))
                    {
                        return;
                    }
                }

                System.Drawing.Point ltPT = pt0;
                System.Drawing.Point pt2;

                for (int cur = 1; cur < ps.Count; cur++)
                {
                    pt2 = FormPoint(ps[cur]);

                    if (testLine(ps[cur - 1], ltPT, ps[cur], pt2))
                    {
                        return;
                    }

                    ltPT = pt2;
                }

                if (close)
                {
                    Point3d pt3 = ps[0];
                    Point3d pt4 = ps[ps.Count - 1];
                    testLine(pt4, ltPT, pt3, pt0);
                }
            }
            return;


        }


        /// <summary>
        /// A fill is tested as its closed outline.
        /// </summary>
        public override void FillPolyline(System.Collections.Generic.IList<Snow.Point2d> ps)
        {


            this.DrawPolyline(ps, true);
        }
        #endregion

        #region circle
        /// <summary>
        /// Radii below 1 are skipped before ok is checked. The centre is tried first; failing that,
        /// a cursor inside the ring r − 10 &lt; L &lt; r + 10 around the world centre snaps to the
        /// rim.
        /// </summary>
        public override void DrawCircle(Snow.Point3d pt, double r)
        {
            if (r < 1)
            {
                return;
            }

            if (ok)
            {
                return;
            }

            //圆心
            {
                var aPT = FormPoint(pt);

                if (JDLINE(startPoint, endPoint, aPT))
                {
                    var pt0 = worldMatrax * pt;

                    catchPoint = new CatchPoint(pt0)
                    {
                        name = "圆心"
                    };
                    ok = true;
                    return;
                }
            }

            {
                var pt0 = worldMatrax * pt;

                // Example: world centre (0, 0), r 50, cursor (55, 0): L is 55, inside 40..60, so
                // the snap is (50, 0) at the centre's Z.
                var v = (mousePt.To2d() - pt0.To2d());
                var L = v.Length();
                if (L < r + 10 && L > r - 10)
                {
                    v = v.Normal() * r;
                    Point3d pt9 = new Point3d(pt0.X + v.X, pt0.Y + v.Y, pt0.Z);
                    catchPoint = new Plot.LatelyPoint(pt9);
                    ok = true;
                    return;
                }
            }
        }
        /// <summary>
        /// Only the centre is tested; a filled circle gives no rim snap.
        /// </summary>
        public override void FillCircle(Snow.Point3d pt, double r)
        {
            if (ok)
            {
                return;
            }

            //圆心
            {
                var aPT = FormPoint(pt);

                if (JDLINE(startPoint, endPoint, aPT))
                {
                    var pt0 = worldMatrax * pt;

                    catchPoint = new CatchPoint(pt0)
                    {
                        name = "圆心"
                    };
                    ok = true;
                    return;
                }
            }
        }
        #endregion

        #region arc
        /// <summary>
        /// Works in a local frame moved to the centre and scaled by r, where the ends are the unit
        /// vectors su and eu and the centre is the origin. Ends are tried before the centre, and
        /// each early return pops the frame so PushMatrix and PopMatrix stay paired.
        /// </summary>
        public override void DrawArc(Snow.Point3d circle, double r, double startangle, double endangle)
        {
            if (ok)
            {
                return;
            }

            Vector2d su = new Vector2d(Module1.cos(startangle), Module1.sin(startangle));
            Vector2d eu = new Vector2d(Module1.cos(endangle), Module1.sin(endangle));

            this.PushMatrix();
            this.Translated(circle);
            this.Scaled(r, r, 1);


            {
                Point3d pt1 = new Point3d(su.X, su.Y, 0);

                 
                {
                    var aPT = FormPoint(pt1);

                    if (JDLINE(startPoint, endPoint, aPT))
                    {
                        var pt0 = worldMatrax * pt1;

                        catchPoint = new CatchPoint(pt0);
                        ok = true;
                        base.PopMatrix();
                        return;
                    }
                }
            }

            {
                Point3d pt1 = new Point3d(eu.X, eu.Y, 0);

                
                {
                    var aPT = FormPoint(pt1);

                    if (JDLINE(startPoint, endPoint, aPT))
                    {
                        var pt0 = worldMatrax * pt1;

                        catchPoint = new CatchPoint(pt0);
                        ok = true;
                        base.PopMatrix();
                        return;
                    }
                }
            }

            {
                Point3d pt1 = new Point3d(0, 0, 0);

                
                {
                    var aPT = FormPoint(pt1);

                    if (JDLINE(startPoint, endPoint, aPT))
                    {
                        var pt0 = worldMatrax * pt1;

                        catchPoint = new CatchPoint(pt0)
                        {
                            name = "圆心"
                        };
                        ok = true;
                        base.PopMatrix();
                        return;
                    }
                }
            }




            // Popped here so the ring test below runs in the caller's frame.
            base.PopMatrix();

            {
                // As in DrawCircle, the centre is taken through worldMatrax and the cursor is
                // measured from it in X and Y only; within the same ±10 ring around the radius the
                // nearest point lies on the circle at the centre's Z.
                var pt0 = worldMatrax * circle;
                var pt1 = mousePt.To2d() - pt0.To2d();
                var L = pt1.Length();
                if (L < r + 10 && L > r - 10)
                {
                    var v = pt1.Normal() * r;

                    Point3d pt9 = new Point3d(pt0.X + v.X, pt0.Y + v.Y, pt0.Z);
                    catchPoint = new Plot.LatelyPoint(pt9);
                    ok = true;
                }
                return;
            }
        }
        /// <summary>
        /// The width is ignored.
        /// </summary>
        public override void DrawArc(Snow.Point2d sp, Snow.Point2d ep, double tu, double wide)
        {
            DrawArc(sp, ep, tu);
        }
        /// <summary>
        /// Arc given by two ends and tu. The ends are tried before the chord check, so even a chord
        /// of 1 or less can snap to an end; after that come the midpoint, the centre and finally
        /// the rim.
        /// </summary>
        public override void DrawArc(Snow.Point2d sp, Snow.Point2d ep, double tu)
        {
            if (ok)
            {
                return;
            }

            //圆的起点
            {
                var aPT = FormPoint(sp.To3d());

                if (JDLINE(startPoint, endPoint, aPT))
                {
                    var pt0 = worldMatrax * sp.To3d();
                    catchPoint = new CatchPoint(pt0);
                    ok = true;
                    return;
                }
            }
            //圆的终点
            {
                var aPT = FormPoint(ep.To3d());

                if (JDLINE(startPoint, endPoint, aPT))
                {
                    var pt0 = worldMatrax * ep.To3d();
                    catchPoint = new CatchPoint(pt0);
                    ok = true;
                    return;
                }
            }



            double d;
            var dir = ep - sp;
            d = dir.Length();
            if (d <= 1)
            {
                return;
            }

            // For positive tu the walk starts from ep instead of sp, after dir is passed through
            // R(); tu is then used as its magnitude.
            if (tu > 0)
            {
                //左右互转
                dir = dir.R();

                sp = ep;
            }

            tu = Module1.fabs(tu);

            {
                // Local frame with its origin at the starting end and X along dir, so for tu ≤ 0
                // the chord runs from (0, 0) to (d, 0); every exit below pops it.
                this.PushMatrix();
                var pt1 = sp.To3d();
                this.Translated(pt1);
                this.Rotated(new Vector3d(0, 0, 1), dir.Angle());

                // pt2 sits above the chord's midpoint at height d/2 · tu; with d 10 and tu 0.5 it
                // is (5, 2.5). It is offered as the arc's MidPoint.
                Vector2d pt2 = new Vector2d(d * 0.5, d * 0.5 * tu);

                {
                    //圆的中点
                    {
                        var pt3 = new Point3d(pt2.X, pt2.Y, 0);

                        var aPT = FormPoint(pt3);

                        if (JDLINE(startPoint, endPoint, aPT))
                        {
                            var pt0 = worldMatrax * pt3;

                            catchPoint = new MidPoint(pt0);


                            ok = true;
                            PopMatrix();
                            return;
                        }
                    }

                    //圆心
                    Vector2d center = ((pt2 * 0.5) / tu).Rotate90().R() + (pt2 * 0.5);
                    // center is measured from the local origin, which is an end of the arc, so its
                    // length is the radius.
                    double radius = center.Length();
                    Point3d center3 = new Point3d(center.X, center.Y, 0);
                    {
                        var aPT = FormPoint(center3);

                        if (JDLINE(startPoint, endPoint, aPT))
                        {
                            var pt0 = worldMatrax * center3;

                            catchPoint = new CatchPoint(pt0)
                            {
                                name = "圆心"
                            };
                            ok = true;
                            PopMatrix();
                            return;
                        }
                    }

                    //超过就退出 求最近点
                    center3 = worldMatrax * center3;
                    // The same ±10 band as DrawCircle, here around the world centre and the
                    // derived radius.
                    var v = mousePt.To2d() - center3.To2d();
                    var L = v.Length();
                    if (L > radius + 10 || L < radius - 10)
                    {
                        PopMatrix();
                        return;
                    }


                    // u starts at 2·atan(tu) and steps down by ARCPINHUA; with tu 1 it starts at
                    // π/2, and ln1 is the whole number of steps that fit.
                    double u = Module1.atan(tu) * 2;
                    int ln1 = (int)(u / Geometry.ARCPINHUA);
                    //圆上
                    {
                        Vector2d pNxt;
                        var pt4 = new Point3d(0, 0, 0);
                        var aPT = FormPoint(pt4);
                        System.Drawing.Point aPT2;
                        bool hit = false;
                        for (int i = 0; i < ln1; i++)
                        {
                            u -= Geometry.ARCPINHUA;
                            pNxt = new Vector2d(Module1.cos(u), Module1.sin(u));
                            // For a circle through the origin with centre c, the point in unit
                            // direction n is n · 2(n · c); pNxt * center is that dot product, so
                            // pt3 lies on the arc.
                            var pt3 = (pNxt * (pNxt * center * 2));

                            pt4 = new Snow.Point3d(pt3.X, pt3.Y, 0);

                            aPT2 = FormPoint(pt4);

                            // Each screen chord from the previous sample is tested with LINE, and
                            // the first that passes ends the walk.
                            if (LINE(aPT, aPT2) > 0)
                            {
                                hit = true;
                                break;
                            }

                            aPT = aPT2;
                        }

                        // A hit snaps to the rim point facing the cursor, not to the sampled
                        // chord.
                        if (hit)
                        {
                            v = v.Normal() * radius;
                            Point3d pt9 = new Point3d(center3.X + v.X, center3.Y + v.Y, center3.Z);
                            catchPoint = new LatelyPoint(pt9);
                            ok = true;
                        }
                    }
                }
            }

            // Pairs with the PushMatrix above on every path that did not return inside the frame.
            PopMatrix();

            return;
        }



        #endregion

        #region cylinder


        /// <summary>
        /// Cylinders give no catch points.
        /// </summary>
        public override void DrawCylinder(Point3d sp, Point3d ep, double sr, double er)
        {
        }
        #endregion

        #region 面
        /// <summary>
        /// Each polygon goes through DrawPolygon, which checks ok again, so the loop stops testing
        /// after such a hit.
        /// </summary>
        public override void DrawPolygonList(PolygonList ps, int mod)
        {
            if (ok)
            {
                return;
            }

            if (ps == null)
            {
                return;
            }

            if (ps.Count < 1)
            {
                return;
            }


            for (int i = 0; i < ps.Count; ++i)
            {
                DrawPolygon(ps[i], mod);
            }
        }
        /// <summary>
        /// Polygons are always treated as closed: the first vertex, each edge, then the edge from
        /// At(-1), paired with ltPT (the last vertex's screen point), back to the first.
        /// </summary>
        public override void DrawPolygon(Polygon ps, int mod)
        {
            if (ok)
            {
                return;
            }

            if (ps == null)
            {
                return;
            }

            if (ps.Count < 2)
            {
                return;
            }

            {
                Point3d pt1 = ps.At(0).To3d();
                System.Drawing.Point pt0 = FormPoint(pt1);

                {
                    Point3d pt = ps.At(0 % ps.Count).To3d();
                    if (FindPoint(pt, pt0))
                    {
                        return;
                    }
                }

                System.Drawing.Point ltPT = pt0;
                System.Drawing.Point pt2;

                for (int cur = 1; cur < ps.Count; cur++)
                {
                    Point3d pt = ps.At(cur).To3d();
                    pt2 = FormPoint(pt);
                    Point3d ptx = ps.At(cur - 1).To3d();
                    if (testLine(ptx, ltPT, pt, pt2))
                    {
                        return;
                    }

                    ltPT = pt2;
                }

                {
                    Point3d pt1x = ps.At(0).To3d();
                    Point3d pt2x = ps.At(-1).To3d();
                    testLine(pt2x, ltPT, pt1x, pt0);
                }
                return;
            }
        }
        #endregion

        #endregion

    }
}
