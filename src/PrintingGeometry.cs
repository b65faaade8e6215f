/*
 * Draws onto a System.Drawing Graphics by mapping each model point through the current world
 * matrix and then through ToPagePoint's offset, Y flip and scale. SetColor adjusts colours by
 * ColorMode, widths given in model units are scaled by the smaller of ScaleX and ScaleY, and arcs
 * are approximated by polylines whose points are built in a temporary local frame pushed onto the
 * matrix stack. SetMode can turn all drawing off; while it is off, colour changes are ignored too.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace Snow
{
    public class PrintingGeometry : Geometry
    {

        protected Color mColor;
        protected bool isPrinting;
        protected Matrax3d worldMatrax;
        protected Stack<Matrax3d> worldMatraxS;

        /// <summary>
        /// Model-space corner with the smallest X and Y; subtracted from every point before
        /// scaling.
        /// </summary>
        protected Point2d min_Pt;
        /// <summary>
        /// Page units per model unit on each axis, taken from zs in the constructor.
        /// </summary>
        protected double ScaleX, ScaleY;

        /// <summary>
        /// Pen width used as given, without page scaling, for centre-point arcs and polygon
        /// outlines.
        /// </summary>
        protected Graphics Graphics;
        protected float LineW;
        protected float TextLineW;
        protected float TextLineW2;

        /// <summary>
        /// Model height of the area, maxPt.Y − minPt.Y, used to flip Y so larger model Y lands
        /// higher on the page.
        /// </summary>
        protected double PageHeight;
        protected int ColorMode;


        protected PointF ToPagePoint(Point2d pt)
        {
            // Matrix first, then page mapping; e.g. minPt (0,0), PageHeight 100 and scale 2 map
            // model (10,30) to X = 20 and Y = (100 − 30)·2 = 140.
            pt = worldMatrax * pt;
            pt.Y = pt.Y - min_Pt.Y;
            pt.Y = PageHeight - pt.Y;
            pt.X = pt.X - min_Pt.X;
            pt.X = pt.X * ScaleX;
            pt.Y = pt.Y * ScaleY;
            return new PointF((float)pt.X, (float)pt.Y);
        }

        protected PointF ToPagePoint(Point3d pt)
        {
            // Same mapping for 3D points; z only acts through worldMatrax and is dropped from the
            // result.
            pt = worldMatrax * pt;
            pt.Y = pt.Y - min_Pt.Y;
            pt.Y = PageHeight - pt.Y;
            pt.X = pt.X - min_Pt.X;
            pt.X = pt.X * ScaleX;
            pt.Y = pt.Y * ScaleY;
            return new PointF((float)pt.X, (float)pt.Y);
        }

        public override int Reason()
        {
            // Shifts 65536 right by 10, giving 64.
            return 65536 >> 10;
        }

        public PrintingGeometry(Graphics g, Point2d minPt, Point2d maxPt, Point2d zs, int colorMode, float lineW, float textLineW, Dictionary<string, DimType> dims)
            : base(dims)
        {
            this.Graphics = g;
            this.ColorMode = colorMode;
            this.TextLineW = textLineW;
            this.LineW = lineW;
            this.TextLineW2 = 1f;

            mColor = Color.Black;
            this.isPrinting = true;
            this.worldMatraxS = new Stack<Matrax3d>();
            // A unit scale matrix, so points pass unchanged until a transform is applied.
            this.worldMatrax = Matrax3d.CreateScaled(1, 1, 1);
            ScaleX = zs.X;
            ScaleY = zs.Y;
            min_Pt = minPt;
            PageHeight = maxPt.Y - minPt.Y;
        }

        public override void SetMode(int v)
        {
            // Only bit 1 of v matters: v = 2 or 3 switches drawing off, v = 0 or 1 switches it on.
            int n = ((v >> 1) & 1);
            isPrinting = n == 0;
        }

        public override void SetColor(Color c)
        {
            this.SetColor(c.R, c.G, c.B);
        }

         public override void SetColor(byte r, byte g, byte b, byte a)
        {
            this.SetColor(r, g, b);
        }


        public override void SetColor(byte r, byte g, byte b)
        {
            if (!isPrinting)
                return;

            // Near-white colours, every channel above 240, become black before the mode is
            // applied.
            if (r > 240 && g > 240 && b > 240)
            {
                r = 0;
                g = 0;
                b = 0;
            }

            switch (ColorMode)
            {
                case 1:
                    // Grey level weights green twice: r = 100, g = 200, b = 40 gives (100 + 400 +
                    // 40) >> 2 = 135 for all channels; the sum is at most 1020, so the byte cast
                    // never wraps.
                    b = g = r = (byte)((r + g * 2 + b) >> 2);
                    break;
                case 2:
                    // Mode 2 draws everything black; any other mode keeps the colour.
                    b = g = r = 0;
                    break;
            }

            LastColor_R = r;
            LastColor_G = g;
            LastColor_B = b;
            LastColor_A = 0;
            mColor = Color.FromArgb(255, r, g, b);
        }

        public override void PushMatrix()
        {
            this.worldMatraxS.Push(this.worldMatrax);
        }

        public override void PopMatrix()
        {
            // Popping an empty stack keeps the current matrix instead of throwing.
            if (this.worldMatraxS.Count == 0)
                return;
            this.worldMatrax = this.worldMatraxS.Pop();
        }

        public override void Translated(Point3d pt)
        {
            this.worldMatrax = this.worldMatrax * Matrax3d.CreateTranslated(new Vector3d(pt.X, pt.Y, pt.Z));
        }

        public override void Rotated(Vector3d n, double a)
        {
            // A zero angle skips building and multiplying a rotation matrix.
            if (a == 0)
                return;
            Matrax3d m = Matrax3d.CreateRotate(n, a);
            this.worldMatrax = this.worldMatrax * m;
        }

        public override void Scaled(double x, double y, double z)
        {
            Matrax3d m = Matrax3d.CreateScaled(x, y, z);
            this.worldMatrax = this.worldMatrax * m;
        }

        public override void StartName(object data)
        {
        }

        public override void EndName()
        {
        }

        public override void EditText(object data)
        {
        }

        public override void DrawLine(Point2d sp, Point2d ep, double startW, double endW)
        {
            if (!isPrinting)
                return;

            Point2d pt;
            PointF[] ps = new PointF[4];


            // Builds the wide segment as a quadrilateral: the unit direction turned 90° gives the
            // side offset, scaled by half of each end width with its sign ignored.
            Vector2d n = ep - sp;

            n = n.Normal();

            Vector2d l1 = n.Rotate90();

            startW = Math.Abs(startW / 2);
            endW = Math.Abs(endW / 2);

            Vector2d l;

            l = (l1 * startW);
            // Corners go sp+, sp−, ep−, ep+, so they run around the outline instead of crossing.
            pt = sp + l;
            ps[0] = ToPagePoint(pt);

            l = (l1 * startW);
            pt = sp - l;
            ps[1] = ToPagePoint(pt);
            l = (l1 * endW);
            pt = ep - l;
            ps[2] = ToPagePoint(pt);
            l = (l1 * endW);
            pt = ep + l;
            ps[3] = ToPagePoint(pt);

            // This width is in model units, since the corners are mapped like any other point,
            // unlike the pen widths elsewhere.
            Graphics.FillPolygon(new SolidBrush(mColor), ps);
        }

        public override void DrawLine(Point2d sp, Point2d ep)
        {
            if (!isPrinting)
                return;
            PointF p1, p2;
            // Thin lines use a default one-unit Pen whatever the scale.
            p2 = ToPagePoint(ep);
            p1 = ToPagePoint(sp);
            Graphics.DrawLine(new Pen(mColor), p1, p2);
        }

        public override void DrawLine(Point3d sp, Point3d ep)
        {
            if (!isPrinting)
                return;
            PointF p1, p2;
            p2 = ToPagePoint(ep);
            p1 = ToPagePoint(sp);
            Graphics.DrawLine(new Pen(mColor), p1, p2);
        }

        public override void DrawLine(double x1, double y1, double x2, double y2)
        {
            if (!isPrinting)
                return;
            PointF p1, p2;
            p2 = ToPagePoint(new Point2d(x2, y2));
            p1 = ToPagePoint(new Point2d(x1, y1));
            Graphics.DrawLine(new Pen(mColor), p1, p2);
        }

        public override void DrawPolyline(IList<PolyPoint> ps, double wide, [MarshalAs(UnmanagedType.U1)] bool close)
        {
            if (!isPrinting)
                return;
            DrawPolylineW(this, ps, wide, close);
        }

        public override void DrawPolyline(IList<Point2d> ps, double wide, [MarshalAs(UnmanagedType.U1)] bool close)
        {
            if (!isPrinting)
                return;

            PointF[] pts = null;
            // A null list or fewer than two points draws nothing.
            if (ps != null && ps.Count > 1)
            {
                double S;
                // Width is scaled by the smaller page scale and kept at least 1; e.g. wide 0.3
                // with scales 2 and 3 gives 0.6, raised to 1.
                if (ScaleX < ScaleY)
                    S = ScaleX;
                else
                    S = ScaleY;

                wide *= S;
                if (wide < 1)
                    wide = 1;
                pts = new PointF[ps.Count];
                for (int i = 0; i < ps.Count; i++)
                {
                    Point2d pt = ps[i];

                    PointF p1 = ToPagePoint(pt);
                    pts[i] = p1;
                }
                // close adds the edge back to the first point through DrawPolygon; otherwise
                // DrawLines leaves it open.
                if (close)
                    Graphics.DrawPolygon(new Pen(mColor, (float)wide), pts);
                else
                    Graphics.DrawLines(new Pen(mColor, (float)wide), pts);
            }
        }

        public override void DrawPolyline(IList<Point2d> ps, [MarshalAs(UnmanagedType.U1)] bool close)
        {
            if (!isPrinting)
                return;


            PointF[] pts = null;
            if (ps != null && ps.Count > 1)
            {
                pts = new PointF[ps.Count];
                for (int i = 0; i < ps.Count; i++)
                {
                    Point2d pt = ps[i];

                    PointF p1 = ToPagePoint(pt);
                    pts[i] = p1;
                }
                if (close)
                    Graphics.DrawPolygon(new Pen(mColor), pts);
                else
                    Graphics.DrawLines(new Pen(mColor), pts);
            }
        }

        public override void DrawPolyline(IList<Point3d> ps, [MarshalAs(UnmanagedType.U1)] bool close)
        {
            if (!isPrinting)
                return;
            PointF[] pts = null;
            if (ps != null && ps.Count > 1)
            {
                pts = new PointF[ps.Count];
                for (int i = 0; i < ps.Count; i++)
                {
                    Point3d pt = ps[i];

                    PointF p1 = ToPagePoint(pt);
                    pts[i] = p1;
                }
                if (close)
                    Graphics.DrawPolygon(new Pen(mColor), pts);
                else
                    Graphics.DrawLines(new Pen(mColor), pts);
            }
        }

        public override void FillPolyline(IList<Point2d> ps)
        {
            if (!isPrinting)
                return;

            PointF[] pts = null;
            if (ps != null && ps.Count > 1)
            {
                int N = ps.Count;
                pts = new PointF[N];
                Point2d pt;
                for (int i = 0; i < ps.Count; i++)
                {
                    pt = ps[i];
                    PointF p1 = ToPagePoint(pt);
                    pts[i] = p1;
                }
                Graphics.FillPolygon(new SolidBrush(mColor), pts);
            }
        }

        public override void DrawCircle(Point3d pt, double r)
        {
            if (!isPrinting)
                return;

            double S;

            // Only the centre goes through worldMatrax; the radius is scaled by the smaller page
            // scale alone, so Scaled has no effect on it.
            PointF p = ToPagePoint(pt);

            if (ScaleX < ScaleY)
                S = ScaleX;
            else
                S = ScaleY;

            r *= S;

            // A 0–360° arc in the square around the centre gives the outline; e.g. r = 5 with
            // scale 2 is drawn in a 20 × 20 box.
            Graphics.DrawArc(new Pen(mColor), (float)(p.X - r), (float)(p.Y - r),
                (float)(r * 2), (float)(r * 2), 0, 360);

        }

        public override void FillCircle(Point3d pt, double r)
        {
            if (!isPrinting)
                return;

            double S;

            PointF p = ToPagePoint(pt);

            if (ScaleX < ScaleY)
                S = ScaleX;
            else
                S = ScaleY;

            r *= S;

            RectangleF rect = new RectangleF(
                    (float)(p.X - r), (float)(p.Y - r), (float)(r * 2), (float)(r * 2));

            Graphics.FillEllipse(new SolidBrush(mColor), rect);
        }

        /// <summary>
        /// Approximated as a polyline in unit-circle space moved and scaled by the pushed
        /// transform.
        /// </summary>
        public override void DrawArc(Point3d circle, double r, double startangle, double endangle)
        {
            if (!isPrinting)
                return;
            PointF[] pts = null;

            // The sweep a comes from the angle between the unit start and end vectors: Acos gives
            // 0 to π, and when sv % ev is not positive the reflex sweep 2π − a is used instead.
            Vector2d sv = new Vector2d(Math.Cos(startangle), Math.Sin(startangle));
            Vector2d ev = new Vector2d(Math.Cos(endangle), Math.Sin(endangle));

            double a = Math.Acos(sv * ev);
            if (a < Math.PI && (sv % ev) <= 0)
                a = 2 * Math.PI - a;

            PushMatrix();
            //旋转和缩放
            Translated(circle);

            Scaled(r, r, 1);

            // PINHUA segments per quarter turn: a = π/2 gives n = PINHUA.
            int n = (int)(a / Math.PI * 2 * PINHUA);
            pts = null;

            // Short sweeps become one straight chord from the start point to the end point.
            if (n < 2)
            {
                pts = new PointF[2];
                Point2d pt = new Point2d(sv.X, sv.Y);
                PointF p1 = ToPagePoint(pt);
                pts[0] = p1;

                pt = new Point2d(ev.X, ev.Y);
                p1 = ToPagePoint(pt);
                pts[1] = p1;
            }
            else
            {
                double R = a / n;
                if (n > 1)
                {
                    pts = new PointF[n + 1];

                    Point2d pt = new Point2d(sv.X, sv.Y);
                    PointF p1 = ToPagePoint(pt);
                    pts[0] = p1;

                    // Each step rotates the previous point by R with the rotation formula, so cos
                    // and sin are computed once; n steps of R cover the whole sweep a.
                    double c = Math.Cos(R);
                    double s = Math.Sin(R);

                    for (int i = 0; i < n; i++)
                    {

                        double X1 = sv.X * c - sv.Y * s;
                        double Y1 = sv.X * s + sv.Y * c;

                        pt = new Point2d(X1, Y1);

                        p1 = ToPagePoint(pt);
                        pts[i + 1] = p1;

                        sv.X = X1;
                        sv.Y = Y1;

                    }
                }
            }
            // The frame is popped before drawing because the points are already in page space.
            PopMatrix();
            if (pts != null)
                Graphics.DrawLines(new Pen(mColor, LineW), pts);
        }

        /// <summary>
        /// tu sets the bulge; a positive tu swaps the direction and start point so the arc is
        /// always built with the same turning sense. The width is scaled by the smaller scale,
        /// minimum 1, as DrawPolyline scales it.
        /// </summary>
        public override void DrawArc(Point2d sp, Point2d ep, double tu, double wide)
        {
            if (!isPrinting)
                return;
            double XZ = this.ScaleX;
            double YZ = this.ScaleY;
            double S;
            if (XZ < YZ)
                S = XZ;
            else
                S = YZ;
            wide *= S;
            if (wide < 1)
                wide = 1;

            PointF[] pts = null;
            Vector2d v = ep - sp;
            double L = v.Length();
            // Chords of length 1 or less in model units are not drawn at all.
            if (L <= 1)
                return;

            if (tu > 0)
            {
                v = v.R();
                sp = ep;
            }
            tu = Math.Abs(tu);
            // Local frame: origin at the possibly swapped start point, turned by the chord's angle
            // v.Angle().
            PushMatrix();
            Point3d pt = sp.To3d();
            //旋转和缩放
            Translated(pt);
            Vector3d n = new Vector3d(0, 0, 1);
            Rotated(n, v.Angle());

            Vector2d ss = new Vector2d(L / 2, L / 2 * tu);

            Vector2d st = ss / 2;

            //半径向量
            Vector2d bjxl;
            bjxl = st.Rotate90() / tu;
            Vector2d stV;

            stV = bjxl.R() + st;

            // The arc spans twice the angle atan(tu), in at least one segment: the chord.
            double u = Math.Atan(tu) * 2;
            int n1 = Math.Max((int)(u / ARCPINHUA), 1);
            double R = u / n1;

            Point2d oPt;
            Vector2d V;
            {
                pts = new PointF[n1 + 1];

                oPt = new Point2d();
                PointF p1 = ToPagePoint(oPt);
                pts[0] = p1;
                for (int i = 0; i < n1; i++)
                {
                    // Ray angles fall from 2·atan(tu) towards 0; e.g. tu = 1 starts at π/2, and
                    // the last ray, at u = 0, lies along the local x-axis.
                    u = u - R;
                    V = new Vector2d(Math.Cos(u), Math.Sin(u));
                    bjxl = V;
                    // 2·(V·stV) is the distance from the origin along direction V to the circle
                    // through the origin centred at stV, so each point lands on that circle.
                    bjxl = bjxl * (bjxl * stV * 2);
                    oPt = new Point2d(bjxl.X, bjxl.Y);
                    p1 = ToPagePoint(oPt);
                    pts[i + 1] = p1;
                }

                // The pen uses the scaled width computed at the top, not LineW.
                Graphics.DrawLines(new Pen(mColor, (float)wide), pts);
            }
            PopMatrix();
        }


        /// <summary>
        /// Drawn with a width of 1, which the four-argument overload scales.
        /// </summary>
        public override void DrawArc(Point2d sp, Point2d ep, double tu)
        {
            DrawArc(sp, ep, tu, 1);
        }

        public override void DrawCylinder(Point3d sp, Point3d ep, double sr, double er)
        {
            return;
        }

        public override void DrawPolygonList(PolygonList ps, int mod)
        {
            if (!isPrinting)
                return;

            // Each polygon is passed to DrawPolygon with the same mod.
            for (int i = 0; i < ps.Count; i++)
                DrawPolygon(ps[i], mod);
        }

        public override void DrawPolygon(Polygon ps, int mod)
        {
            if (!isPrinting)
                return;
            PointF[] pts = null;
            if (ps != null && ps.Count > 1)
            {
                pts = new PointF[ps.Count];
                for (int i = 0; i < ps.Count; i++)
                {
                    Point2d pt = ps[i];

                    PointF p1 = ToPagePoint(pt);
                    pts[i] = p1;
                }
                // mod does not change the result here: every polygon is an outline closed back to
                // its first point, with pen width LineW unscaled.
                Graphics.DrawPolygon(new Pen(mColor, LineW), pts);
            }
        }

    }
}
