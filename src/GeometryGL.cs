/*
 * Supplies the default OpenGL drawing for Geometry: each virtual method emits immediate-mode
 * glBegin, glVertex and glEnd calls through Module1, and SetColor also records the colour in the
 * LastColor fields. Other targets override these methods. The static WideLine and BulgePoints
 * compute shapes without OpenGL, so GeometryPick tests the same outlines that are drawn here.
 * FillCircle brackets its translation with PushMatrix and PopMatrix.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Snow
{
    /// <summary>
    /// Geometry 的 OpenGL 绘制部分，各绘制目标重写这些方法。
    /// </summary>
    public partial class Geometry
    {
        public virtual void SetColor(Color c)
        {
            this.SetColor(c.R, c.G, c.B, c.A);
        }

        /// <summary>
        /// The colour is recorded before it is sent, so the LastColor fields match the colour sent
        /// last.
        /// </summary>
        public virtual void SetColor(byte r, byte g, byte b, byte a)
        {
            LastColor_R = r;
            LastColor_G = g;
            LastColor_B = b;
            LastColor_A = a;
            Module1.glColor4ub(r, g, b, a);
        }

        /// <summary>
        /// The three-byte form records alpha as 255, fully opaque.
        /// </summary>
        public virtual void SetColor(byte r, byte g, byte b)
        {
            LastColor_R = r;
            LastColor_G = g;
            LastColor_B = b;
            LastColor_A = 255;
            Module1.glColor3ub(r, g, b);
        }

        public virtual void DrawLine(Point2d sp, Point2d ep)
        {
            Module1.glBegin(1);
            Module1.glVertex2d(sp.X, sp.Y);
            Module1.glVertex2d(ep.X, ep.Y);
            Module1.glEnd();
        }

        public virtual void DrawLine(Point3d sp, Point3d ep)
        {
            Module1.glBegin(1);
            Module1.glVertex3d(sp.X, sp.Y, sp.Z);
            Module1.glVertex3d(ep.X, ep.Y, ep.Z);
            Module1.glEnd();
        }

        /// <summary>
        /// 带宽度的线：四边形，两端各向两侧偏移宽度的一半
        /// </summary>
        public virtual void DrawLine(Point2d sp, Point2d ep, double startW, double endW)
        {
            Module1.glBegin(7);
            foreach (Point2d p in WideLine(sp, ep, startW, endW))
            {
                Module1.glVertex2d(p.X, p.Y);
            }
            Module1.glEnd();
        }

        /// <summary>
        /// The corners of a wide segment, half of each width to either side, in the order
        /// PrintingGeometry fills them.
        /// </summary>
        internal static Point2d[] WideLine(Point2d sp, Point2d ep, double startW, double endW)
        {
            // The corners are offset along a unit normal to the segment, and Math.Abs makes a
            // negative width act like its magnitude. With sp (0,0), ep (10,0), startW 2 and endW
            // 4, the corners lie 1 unit either side of sp and 2 either side of ep, ordered around
            // the outline so the quad does not cross itself.
            Vector2d l = (ep - sp).Normal().Rotate90();
            Vector2d s = l * Math.Abs(startW / 2), e = l * Math.Abs(endW / 2);
            return new[] { sp + s, sp - s, ep - e, ep + e };
        }

        /// <summary>
        /// 填充圆：按 ARCPINHUA 分段的多边形
        /// </summary>
        public virtual void FillCircle(Point3d pt, double r)
        {
            // The vertex count is 2π divided by ARCPINHUA, truncated: a step of 0.1 gives 62
            // vertices, and the polygon closes from the last vertex back to the first.
            int cy = (int)((2 * Math.PI) / ARCPINHUA);
            PushMatrix();
            Translated(pt);
            Module1.glBegin(9);
            for (int i = 0; i < cy; i++)
            {
                Module1.glVertex2d(r * Module1.cos(i * ARCPINHUA), r * Module1.sin(i * ARCPINHUA));
            }
            Module1.glEnd();
            PopMatrix();
        }

        /// <summary>
        /// 凸度圆弧，以线带绘制，从 sp 到 ep
        /// </summary>
        public virtual void DrawArc(Point2d sp, Point2d ep, double tu)
        {
            List<Point2d> pts = BulgePoints(sp, ep, tu);
            if (pts == null)
                return;
            Module1.glBegin(3);
            foreach (Point2d p in pts)
            {
                Module1.glVertex2d(p.X, p.Y);
            }
            Module1.glEnd();
        }

        /// <summary>
        /// The points of the bulge arc from sp to ep, built the way PrintingGeometry builds it;
        /// null for a chord of 1 or less.
        /// </summary>
        internal static List<Point2d> BulgePoints(Point2d sp, Point2d ep, double tu)
        {
            Vector2d v = ep - sp;
            double L = v.Length();
            // Chords of length 1 or less return null, so callers draw or test nothing.
            if (L <= 1)
                return null;
            Point2d o = sp;
            bool back = tu > 0;
            // For a positive bulge the points are built from ep, and the list is reversed at the
            // end, so ep, which is added first, becomes the last point.
            if (back)
            {
                v = v.R();
                o = ep;
            }
            tu = Math.Abs(tu);
            Vector2d ux = v.Normal(), uy = ux.Rotate90();
            Vector2d ss = new Vector2d(L / 2, L / 2 * tu);
            Vector2d st = ss / 2;
            // 圆心
            Vector2d stV = (st.Rotate90() / tu).R() + st;

            // u is the arc's included angle, 2·atan(bulge), split into at least one equal step
            // near ARCPINHUA. A bulge of 1 gives u = π/2.
            double u = Math.Atan(tu) * 2;
            int n1 = Math.Max((int)(u / ARCPINHUA), 1);
            double R = u / n1;
            List<Point2d> pts = new List<Point2d>();
            pts.Add(o);
            for (int i = 0; i < n1; i++)
            {
                u = u - R;
                Vector2d V = new Vector2d(Math.Cos(u), Math.Sin(u));
                V = V * (V * stV * 2);
                pts.Add(o + ux * V.X + uy * V.Y);
            }
            if (back)
                pts.Reverse();
            return pts;
        }

        /// <summary>
        /// 带宽度的凸度圆弧：先画中心线，宽度大于 1 时再以四边形带画出两侧各偏移宽度一半的圆弧带，同 DrawPolyline
        /// </summary>
        public virtual void DrawArc(Point2d sp, Point2d ep, double tu, double wide)
        {
            this.DrawArc(sp, ep, tu);
            List<Point2d> pts = BulgePoints(sp, ep, tu);
            Arc2d arc = Arc2d.CreatorArc(sp, ep, tu);
            // The centre line is already drawn, so a width of 1 or less, a short chord or a null
            // Arc2d still leaves a plain arc.
            if (pts == null || arc == null || wide <= 1)
                return;
            Module1.glBegin(8);
            foreach (Point2d p in pts)
            {
                // Each point is pushed half the width outward and inward along its radius from the
                // arc centre, which gives the two rims of the strip.
                Vector2d r = (p - arc.Centre).Normal() * (wide / 2);
                Module1.glVertex2d(p.X + r.X, p.Y + r.Y);
                Module1.glVertex2d(p.X - r.X, p.Y - r.Y);
            }
            Module1.glEnd();
        }

        /// <summary>
        /// 多边形轮廓，闭合线环
        /// </summary>
        public virtual void DrawPolygon(Polygon ps, int mod)
        {
            if (ps == null || ps.Count < 2)
                return;
            Module1.glBegin(2);
            foreach (Point2d p in ps)
            {
                Module1.glVertex2d(p.X, p.Y);
            }
            Module1.glEnd();
        }

        public virtual void DrawPolygonList(PolygonList ps, int mod)
        {
            for (int i = 0; i < ps.Count; i++)
                DrawPolygon(ps[i], mod);
        }

        /// <summary>
        /// Like gluUnProject: the world point under the window point (mx, my), y up, at the window
        /// depth of ori, with the viewport from IconView.tempData.
        /// </summary>
        public static unsafe double[] getMousePt(double mx, double my, Point3d ori, Snow.Utility.Matrix4d view, Snow.Utility.Matrix4d project)
        {
            // Requires IconView.tempData.content to point at a filled view block; the viewport
            // holds x, y, width and height.
            int* vp = IconView.tempData.content->data.copyMem.viewport;
            Matrax3d m = project.ToMatrax() * view.ToMatrax();
            // Window x and y are mapped into the -1 to 1 device range, and z is ori's depth under
            // the same matrix, so the result lies at ori's depth. A mouse at the viewport centre
            // maps to x and y of 0.
            Point3d n = new Point3d((mx - vp[0]) / vp[2] * 2 - 1, (my - vp[1]) / vp[3] * 2 - 1, (m * ori).Z);
            Point3d p = m.Inverse() * n;
            return new double[] { p.X, p.Y, p.Z };
        }

        /// <summary>
        /// 单行文字宽度：每个字符一格，宽 H * xscale
        /// </summary>
        public static double GetStringWidth(string txt, double H, double xscale)
        {
            if (string.IsNullOrEmpty(txt))
                return 0;
            // Null or empty text is 0 wide; otherwise each character takes one cell, so "abc" at H
            // 10 and xscale 0.8 is 24 wide.
            return txt.Length * H * xscale;
        }
    }
}
