/*
 * Computes the world-space axis-aligned box of what is drawn through it. Each override reduces its
 * primitive to sample points and passes them to SetVal, which applies worldMatrax and widens
 * X1..X2, Y1..Y2 and Z1..Z2. HasPoints is false until the first point, and the six bounds mean
 * nothing before it turns true. Circles and arcs contribute sampled rim points, polygons the
 * corners of their Bound, and cylinders nothing.
 */
using System;
using System.Collections.Generic;
using Snow.Utility;
using Snow.Plot;

namespace Snow
{
    internal class GeometryRegion : GeometryPick
    {
        /// <summary>
        /// Min and max corners of the box; read them only when HasPoints is true.
        /// </summary>
        public double X1, Y1, Z1, X2, Y2, Z2;
        public override int Reason()
        {
            //区域选择
            const int PICK_REGION = 16;
            return PICK_REGION;
        }
        public bool HasPoints = false;

        /// <summary>
        /// Adds the four corners of the widened segment: each end is offset both ways along the
        /// unit normal by half its width, with the sign dropped. For sp (0, 0), ep (10, 0), startW
        /// 2 and endW −4 the offsets are 1 and 2, so Y spans −2 to 2.
        /// </summary>
        public override void DrawLine(Snow.Point2d sp, Snow.Point2d ep, double startW, double endW)
        {
            var v = (ep - sp).Normal().Rotate90();

            startW = Module1.fabs(startW / 2);
            endW = Module1.fabs(endW / 2);

            {
                Snow.Point2d pt1;
                pt1 = sp + v * startW;
                SetVal(pt1);
            }

            {
                Snow.Point2d pt1;
                pt1 = sp - v * startW;
                SetVal(pt1);
            }


            {
                Snow.Point2d pt1;
                pt1 = ep - v * endW;
                SetVal(pt1);
            }

            {
                Snow.Point2d pt1;
                pt1 = ep + v * endW;
                SetVal(pt1);
            }
            
        }
        public override void DrawLine(Snow.Point2d sp, Snow.Point2d ep)
        {


            {
                SetVal(sp);
                SetVal(ep);
            }
        }
        public override void DrawLine(Snow.Point3d sp, Snow.Point3d ep)
        {
            {
                SetVal(sp);
                SetVal(ep);
            }
        }
        public override void DrawLine(double x1, double y1, double x2, double y2)
        {

            {
                this.SetVal(x1, y1, 0);
                this.SetVal(x2, y2, 0);
            }
        }

        /// <summary>
        /// Width polylines are expanded by the shared DrawPolylineW helper with this picker as the
        /// target.
        /// </summary>
        public override void DrawPolyline(System.Collections.Generic.IList<Snow.PolyPoint> ps, double wide, bool close)
        {
            DrawPolylineW(this, ps, wide, close);
        }
        /// <summary>
        /// The width is ignored; only the vertices are added.
        /// </summary>
        public override void DrawPolyline(System.Collections.Generic.IList<Snow.Point2d> ps, double wide, bool close)
        {


            foreach (var v in ps)
            {
                this.SetVal(v);
            }
        }
        /// <summary>
        /// Only the vertices are added; close changes nothing because the closing edge adds no new
        /// point.
        /// </summary>
        public override void DrawPolyline(System.Collections.Generic.IList<Snow.Point2d> ps, bool close)
        {
            foreach (var v in ps)
            {
                this.SetVal(v);
            }
        }
        public override void DrawPolyline(System.Collections.Generic.IList<Snow.Point3d> ps, bool close)
        {
            foreach (var v in ps)
            {
                this.SetVal(v);
            }
        }


        public override void FillPolyline(System.Collections.Generic.IList<Snow.Point2d> ps)
        {
            this.DrawPolyline(ps, true);
        }

        /// <summary>
        /// Radii below 1 add nothing. The rim is sampled at ln angles starting at ARCPINHUA in
        /// steps of ARCPINHUA, in a frame moved to pt, so the box is that of the samples and can
        /// sit slightly inside the true circle.
        /// </summary>
        public override void DrawCircle(Snow.Point3d pt, double r)
        {
            if (r < 1)
            {
                return;
            }

            base.PushMatrix();
            base.Translated(pt);
            double s1 = Geometry.ARCPINHUA;
            int ln = (int)(Math.PI * 2 / Geometry.ARCPINHUA);
            var sn = Geometry.ARCPINHUA;
            for (int i = 0; i < ln; i++, s1 += sn)
            {
                var pt1 = new Point3d(r * Module1.cos(s1), r * Module1.sin(s1), 0);
                this.SetVal(pt1);
            }
            base.PopMatrix();
        }
        /// <summary>
        /// Filled and outlined circles give the same box.
        /// </summary>
        public override void FillCircle(Snow.Point3d pt, double r)
        {
            DrawCircle(pt, r);
        }

        /// <summary>
        /// Sweeps from startangle to endangle on a unit circle, in a frame scaled by r and moved to
        /// circle.
        /// </summary>
        public override void DrawArc(Snow.Point3d circle, double r, double startangle, double endangle)
        {
            double tu;
            Vector2d su = new Vector2d(Module1.cos(startangle), Module1.sin(startangle));
            Vector2d eu = new Vector2d(Module1.cos(endangle), Module1.sin(endangle));

            //圆弧角度
            tu = Module1.acos(Math.Max(-1, Math.Min(1, su * eu)));
            // When su % eu is not positive and the angle is below π, the arc is taken the long way
            // round: tu becomes 2π − tu.
            if (tu < 3.1415926535897931d && (su % eu) <= 0)
            {
                tu = 6.283185307179586 - tu;
            }


            this.PushMatrix();
            this.Translated(circle);
            this.Scaled(r, r, 1);

            {
                // The segment count is tu/π · 2 · PINHUA, so a half turn gets 2 · PINHUA segments.
                int ln = (int)(tu / Math.PI * 2 * Geometry.PINHUA);

                {
                    Point3d pt1 = new Point3d(su.X, su.Y, 0);
                    this.SetVal(pt1);
                }

                // Below two segments only the start and end points are added.
                if (ln < 2)
                {
                    Point3d pt1 = new Point3d(eu.X, eu.Y, 0);
                    this.SetVal(pt1);
                }
                else
                {
                    // Otherwise su is rotated by tu/ln at each step with the rotation formula, tu
                    // being reused for the cosine; after ln steps it reaches the end point, which
                    // is added as the last sample.
                    double ltu = tu / ln;

                    tu = Module1.cos(ltu);
                    double fa = Module1.sin(ltu);

                    double x1, y1;

                    for (int i = 0; i < ln; ++i)
                    {
                        x1 = su.X * tu - su.Y * fa;
                        y1 = su.X * fa + su.Y * tu;
                        {
                            Point3d pt1 = new Point3d(x1, y1, 0);
                            this.SetVal(pt1);
                        }

                        su.X = x1;
                        su.Y = y1;
                    }
                }

                // Pops inside the block, pairing with the PushMatrix above.
                base.PopMatrix();
            }
        }
        public override void DrawArc(Snow.Point2d sp, Snow.Point2d ep, double tu, double wide)
        {
            this.DrawArc(sp, ep, tu);
        }
        /// <summary>
        /// Same arc form and local frame as the two-point DrawArc of GeometryCatch: the chord runs
        /// from (0, 0) to (d, 0), and samples go from the end at the origin along the rim to the
        /// other end. A chord of 1 or less adds nothing, not even its ends.
        /// </summary>
        public override void DrawArc(Snow.Point2d sp, Snow.Point2d ep, double tu)
        {
            double d, u;
            Vector2d p1;

            var pt1 = ep - sp;
            d = pt1.Length();
            if (d <= 1)
            {
                return;
            }

            if (tu > 0)
            {
                //左右互转
                pt1 = pt1.R();

                sp = ep;
            }

            tu = Module1.fabs(tu);

            this.PushMatrix();
            {
                var pt2 = sp.To3d();
                this.Translated(pt2);
                this.Rotated(new Vector3d(0, 0, 1), pt1.Angle());

                Vector2d pt0 = new Vector2d(d * 0.5, d * 0.5 * tu);


                {
                    Vector2d pt3v;
                    //圆心
                    {
                        // pt3v is the derived centre; each sample below is n · 2(n · pt3v) for a
                        // unit direction n, a point on the circle through the origin.
                        pt3v = ((pt0 * 0.5) / tu).Rotate90().R() + (pt0 * 0.5);
                    }

                    // Directions start at 2·atan(tu) and step down by ARCPINHUA, ln1 times.
                    u = Module1.atan(tu) * 2;
                    int ln1 = (int)(u / Geometry.ARCPINHUA);
                    var ln = Geometry.ARCPINHUA;
                    //圆上
                    {
                        {
                            Vector2d pNxt;
                            var pt4 = new Point3d(0, 0, 0);
                            SetVal(pt4);
                            for (int i = 0; i < ln1; i++)
                            {
                                u -= ln;
                                pNxt = new Vector2d(Module1.cos(u), Module1.sin(u));
                                p1 = (pNxt * (pNxt * pt3v * 2));
                                Snow.Point3d pt3 = new Snow.Point3d(p1.X, p1.Y, 0);

                                this.SetVal(pt3);
                            }
                            // 弦的另一端
                            SetVal(new Point3d(d, 0, 0));
                        }
                    }
                }
            }

            base.PopMatrix();
            return;

        }



        #region cylinder


        public override void DrawCylinder(Point3d sp, Point3d ep, double sr, double er)
        {
        }
        #endregion

        #region 面
        /// <summary>
        /// Only the four corners of the Bound rectangle are added, at Z 0 before worldMatrax; mod
        /// is ignored.
        /// </summary>
        public override void DrawPolygonList(PolygonList ps, int mod)
        {
            Snow.Point2d p4, p3, p2, p1;
            var r = ps.Bound;

            p1 = new Point2d(r.X1, r.Y1);
            this.SetVal(p1);

            p2 = new Point2d(r.X2, r.Y1);
            this.SetVal(p2);

            p3 = new Point2d(r.X2, r.Y2);
            this.SetVal(p3);

            p4 = new Point2d(r.X1, r.Y2);
            this.SetVal(p4);
        }
        /// <summary>
        /// Same as DrawPolygonList, using one polygon's Bound.
        /// </summary>
        public override void DrawPolygon(Polygon ps, int mod)
        {
            Snow.Point2d p4, p3, p2, p1;
            var r = ps.Bound;

            p1 = new Point2d(r.X1, r.Y1);
            this.SetVal(p1);

            p2 = new Point2d(r.X2, r.Y1);
            this.SetVal(p2);

            p3 = new Point2d(r.X2, r.Y2);
            this.SetVal(p3);

            p4 = new Point2d(r.X1, r.Y2);
            this.SetVal(p4);
        }
        #endregion

        /// <summary>
        /// The point is transformed by worldMatrax first, so the box is in world space for the
        /// matrix current at the call. The first point sets both min and max, and later points only
        /// widen them.
        /// </summary>
        public void SetVal(Point3d pt)
        {

            pt = worldMatrax * pt;
            if (HasPoints)
            {
                X1 = pt.X < X1 ? pt.X : X1;
                X2 = pt.X > X2 ? pt.X : X2;
                Y1 = pt.Y < Y1 ? pt.Y : Y1;
                Y2 = pt.Y > Y2 ? pt.Y : Y2;

                Z1 = pt.Z < Z1 ? pt.Z : Z1;
                Z2 = pt.Z > Z2 ? pt.Z : Z2;

            }
            else
            {
                X1 = X2 = pt.X;
                Y1 = Y2 = pt.Y;

                Z1 = Z2 = pt.Z;

                HasPoints = true;
            }
        }
        /// <summary>
        /// 2-D points are placed at Z 0 before the transform.
        /// </summary>
        public void SetVal(Point2d pt)
        {
            var pt2 = new Point3d(pt.X, pt.Y, 0); ;

            this.SetVal(pt2);
        }

        public void SetVal(double x, double y, double z)
        {
            var pt2 = new Point3d(x, y, z); ;

            this.SetVal(pt2);
        }
    }
}
