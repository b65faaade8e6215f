using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Snow.Utility;

namespace Snow
{
    /// <summary>
    /// 屏幕空间的拾取测试，GeometryCatch、GeometryEdit、GeometryName、GeometryRegion 共用。
    /// Val[0]：有点在框外；Val[1]：有点在框内；Val[2]：有线段两端在框外而穿过框。
    /// 不调用 OpenGL。
    /// </summary>
    public unsafe class GeometryPick : Geometry
    {
        /// <summary>
        /// 鼠标两侧的像素数
        /// </summary>
        const int PickSize = 5;

        public byte[] Val = new byte[3];
        public Matrax3d worldMatrax = Matrax3d.Matrax;
        protected Stack<Matrax3d> worldMatraxS = new Stack<Matrax3d>();
        protected Matrax3d projectMatrax = Matrax3d.Matrax;
        protected Matrax3d modelMatrax = Matrax3d.Matrax;
        protected int Width, Height;
        /// <summary>
        /// 选择框，窗口像素，y 向下，任一角在前
        /// </summary>
        public System.Drawing.Point startPoint, endPoint;
        /// <summary>
        /// 从左到右的窗口选择
        /// </summary>
        protected bool isL;

        public GeometryPick(Dictionary<string, DimType> d, Matrax3d pm, Matrax3d mm, int w, int h, bool isL, System.Drawing.Point spt, System.Drawing.Point ept)
            : base(d)
        {
            this.projectMatrax = pm;
            this.modelMatrax = mm;
            this.Width = w;
            this.Height = h;
            this.isL = isL;
            this.startPoint = spt;
            this.endPoint = ept;
        }

        /// <summary>
        /// Takes the view from IconView.tempData, with a box of PickSize pixels either side of the
        /// mouse; without view state it keeps identity matrices, a zero viewport and the box at
        /// the origin.
        /// </summary>
        public GeometryPick()
            : base(null)
        {
            if (IconView.tempData.content == null)
                return;
            CopyMem* mem = &IconView.tempData.content->data.copyMem;
            this.modelMatrax = mem->gmatrix[4].ToMatrax();
            this.projectMatrax = mem->gmatrix[5].ToMatrax();
            this.Width = mem->viewport[2];
            this.Height = mem->viewport[3];
            System.Drawing.Point c = FormPoint(mem->point);
            this.startPoint = new System.Drawing.Point(c.X - PickSize, c.Y - PickSize);
            this.endPoint = new System.Drawing.Point(c.X + PickSize, c.Y + PickSize);
        }

        public GeometryPick(CoordinateSystem ccs)
            : this()
        {
        }

        #region 屏幕
        /// <summary>
        /// The window pixel (y down) of p drawn under worldMatrax.
        /// </summary>
        public System.Drawing.Point FormPoint(Point3d p)
        {
            Point3d n = projectMatrax * (modelMatrax * (worldMatrax * p));
            return new System.Drawing.Point((int)Math.Round((n.X + 1) / 2 * Width), (int)Math.Round(Height - (n.Y + 1) / 2 * Height));
        }

        /// <summary>
        /// p lies in the box spanned by a and b, edges included.
        /// </summary>
        public bool JDLINE(System.Drawing.Point a, System.Drawing.Point b, System.Drawing.Point p)
        {
            return p.X >= Math.Min(a.X, b.X) && p.X <= Math.Max(a.X, b.X) && p.Y >= Math.Min(a.Y, b.Y) && p.Y <= Math.Max(a.Y, b.Y);
        }

        /// <summary>
        /// Above 0 when the screen segment touches the pick box (Liang-Barsky clipping).
        /// </summary>
        public int LINE(System.Drawing.Point p1, System.Drawing.Point p2)
        {
            double dx = p2.X - p1.X, dy = p2.Y - p1.Y, t0 = 0, t1 = 1;
            double[] p = { -dx, dx, -dy, dy };
            double[] q = { p1.X - Math.Min(startPoint.X, endPoint.X), Math.Max(startPoint.X, endPoint.X) - p1.X,
                p1.Y - Math.Min(startPoint.Y, endPoint.Y), Math.Max(startPoint.Y, endPoint.Y) - p1.Y };
            for (int i = 0; i < 4; i++)
            {
                if (p[i] == 0)
                {
                    if (q[i] < 0) return 0;
                    continue;
                }
                double t = q[i] / p[i];
                if (p[i] < 0) t0 = Math.Max(t0, t);
                else t1 = Math.Min(t1, t);
            }
            return t0 <= t1 ? 1 : 0;
        }

        public Matrax3d inv()
        {
            return worldMatrax.Inverse();
        }

        /// <summary>
        /// 选择框中心
        /// </summary>
        public System.Drawing.Point getMousePT()
        {
            return new System.Drawing.Point((startPoint.X + endPoint.X) / 2, (startPoint.Y + endPoint.Y) / 2);
        }

        public double MX(int x)
        {
            return x;
        }

        public double MY(int y)
        {
            return Height - y;
        }

        public bool IsSelected()
        {
            if (isL)
                return Val[1] != 0 && Val[0] == 0;
            return Val[1] != 0 || Val[2] != 0;
        }

        /// <summary>
        /// Tests one primitive's outline. A window pick takes it only when every point is inside;
        /// otherwise each point sets Val[1] or Val[0], and a segment crossing the box with both
        /// ends outside sets Val[2].
        /// </summary>
        protected void TestPolyline(IList<Point3d> ps, bool close)
        {
            System.Drawing.Point[] px = ps.Select(FormPoint).ToArray();
            bool[] inside = px.Select(p => JDLINE(startPoint, endPoint, p)).ToArray();
            if (isL)
            {
                Val[inside.All(b => b) ? 1 : 0] = 1;
                return;
            }
            foreach (bool b in inside)
                Val[b ? 1 : 0] = 1;
            int n = px.Length;
            for (int i = 1; i < n + (close && n > 2 ? 1 : 0); i++)
            {
                int j = i % n;
                if (!inside[i - 1] && !inside[j] && LINE(px[i - 1], px[j]) > 0)
                    Val[2] = 1;
            }
        }

        static List<Point3d> To3d(IEnumerable<Point2d> ps)
        {
            return ps.Select(p => p.To3d()).ToList();
        }
        #endregion

        #region 状态
        public override void SetColor(Color c)
        {
        }

        public override void SetColor(byte r, byte g, byte b, byte a)
        {
        }

        public override void SetColor(byte r, byte g, byte b)
        {
        }

        public override void PushMatrix()
        {
            this.worldMatraxS.Push(this.worldMatrax);
        }

        public override void PopMatrix()
        {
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
            if (a == 0)
                return;
            this.worldMatrax = this.worldMatrax * Matrax3d.CreateRotate(n, a);
        }

        public override void Scaled(double x, double y, double z)
        {
            this.worldMatrax = this.worldMatrax * Matrax3d.CreateScaled(x, y, z);
        }
        #endregion

        #region 图元
        public override void DrawLine(Point2d sp, Point2d ep, double startW, double endW)
        {
            TestPolyline(To3d(WideLine(sp, ep, startW, endW)), true);
        }

        public override void DrawLine(Point2d sp, Point2d ep)
        {
            TestPolyline(new[] { sp.To3d(), ep.To3d() }, false);
        }

        public override void DrawLine(Point3d sp, Point3d ep)
        {
            TestPolyline(new[] { sp, ep }, false);
        }

        /// <summary>
        /// A side of a text box: DrawTextBox tests the whole box, so a side alone tests nothing.
        /// </summary>
        public override void DrawLine(double x1, double y1, double x2, double y2)
        {
        }

        public override void DrawPolyline(IList<Point2d> ps, double wide, bool close)
        {
            this.DrawPolyline(ps, close);
        }

        public override void DrawPolyline(IList<Point2d> ps, bool close)
        {
            if (ps == null || ps.Count == 0)
                return;
            TestPolyline(To3d(ps), close);
        }

        public override void DrawPolyline(IList<Point3d> ps, bool close)
        {
            if (ps == null || ps.Count == 0)
                return;
            TestPolyline(ps, close);
        }

        public override void FillPolyline(IList<Point2d> ps, double h, bool close)
        {
            this.DrawPolyline(ps, close);
        }

        public override void FillPolyline(IList<Point3d> ps)
        {
            this.DrawPolyline(ps, true);
        }

        public override void FillPolyline(IList<Point2d> ps)
        {
            this.DrawPolyline(ps, true);
        }

        public override void DrawCircle(Point3d pt, double r)
        {
            this.DrawArc(pt, r, 0, Math.PI * 2);
        }

        public override void FillCircle(Point3d pt, double r)
        {
            this.DrawArc(pt, r, 0, Math.PI * 2);
        }

        /// <summary>
        /// Sampled at ARCPINHUA steps, counter-clockwise from startangle to endangle.
        /// </summary>
        public override void DrawArc(Point3d circle, double r, double startangle, double endangle)
        {
            double sweep = endangle - startangle;
            if (sweep < 2 * Math.PI)
            {
                sweep %= 2 * Math.PI;
                if (sweep <= 0) sweep += 2 * Math.PI;
            }
            int n = Math.Max((int)(sweep / ARCPINHUA), 1);
            List<Point3d> ps = new List<Point3d>();
            for (int i = 0; i <= n; i++)
            {
                double a = startangle + sweep * i / n;
                ps.Add(new Point3d(circle.X + r * Math.Cos(a), circle.Y + r * Math.Sin(a), circle.Z));
            }
            TestPolyline(ps, false);
        }

        public override void DrawArc(Point2d sp, Point2d ep, double tu, double wide)
        {
            this.DrawArc(sp, ep, tu);
        }

        public override void DrawArc(Point2d sp, Point2d ep, double tu)
        {
            List<Point2d> ps = BulgePoints(sp, ep, tu);
            if (ps != null)
                TestPolyline(To3d(ps), false);
        }

        public override void DrawString(string txt, Point3d pt, double H, double A, double Xz, int alignment)
        {
            if (string.IsNullOrEmpty(txt))
                return;
            DrawTextBox(new[] { txt }, pt, H, A, Xz, alignment);
        }

        public override void DrawMString(string txt, Point3d pt, double H, double A, double Xz, int alignment)
        {
            if (string.IsNullOrEmpty(txt))
                return;
            DrawTextBox(txt.Split('\n'), pt, H, A, Xz, alignment);
        }

        /// <summary>
        /// The unrotated box of text lines about their anchor: as wide as the widest line, the
        /// lines H high and stacked H * 1.2 apart as ExplodeGeometry.DrawMString stacks them,
        /// placed by the alignment as DbText.MidPoint and ExplodeGeometry read it.
        /// </summary>
        internal static void TextBox(string[] lines, double H, double Xz, int alignment, out double x0, out double y0, out double w, out double h)
        {
            w = lines.Max(s => GetStringWidth(s, H, Xz));
            h = lines.Length * H + (lines.Length - 1) * H * 0.2;
            int cm = alignment & 3, r = alignment >> 2;
            x0 = cm == 0 ? 0 : (cm == 1 ? -w / 2 : -w);
            y0 = r == 0 ? 0 : (r == 1 ? -h / 2 : -h);
        }

        /// <summary>
        /// The text's box (TextBox) turned by A about pt, at its Z. Its four sides go through
        /// DrawLine(x1, y1, x2, y2) for the targets that collect them; the pick test is made on
        /// the whole box as one closed outline, and a crossing pick also hits when the pick box's
        /// centre lies inside it.
        /// </summary>
        void DrawTextBox(string[] lines, Point3d pt, double H, double A, double Xz, int alignment)
        {
            double x0, y0, w, h;
            TextBox(lines, H, Xz, alignment, out x0, out y0, out w, out h);
            Vector2d ux = new Vector2d(Math.Cos(A), Math.Sin(A)), uy = ux.Rotate90();
            Point2d o = pt.To2d();
            Point2d[] c = { o + ux * x0 + uy * y0, o + ux * (x0 + w) + uy * y0, o + ux * (x0 + w) + uy * (y0 + h), o + ux * x0 + uy * (y0 + h) };
            PushMatrix();
            Translated(new Point3d(0, 0, pt.Z));
            for (int i = 0; i < 4; i++)
            {
                this.DrawLine(c[i].X, c[i].Y, c[(i + 1) % 4].X, c[(i + 1) % 4].Y);
            }
            PopMatrix();
            Point3d[] c3 = c.Select(p => new Point3d(p.X, p.Y, pt.Z)).ToArray();
            TestPolyline(c3, true);
            if (isL)
                return;
            System.Drawing.Point m = getMousePT();
            System.Drawing.Point[] px = c3.Select(FormPoint).ToArray();
            int pos = 0, neg = 0;
            for (int i = 0; i < 4; i++)
            {
                System.Drawing.Point a = px[i], b = px[(i + 1) % 4];
                long cross = (long)(b.X - a.X) * (m.Y - a.Y) - (long)(b.Y - a.Y) * (m.X - a.X);
                if (cross > 0) pos++;
                if (cross < 0) neg++;
            }
            if (pos == 0 || neg == 0)
                Val[1] = 1;
        }
        #endregion
    }
}
