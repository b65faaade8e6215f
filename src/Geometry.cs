/*
 * Draws CAD-style geometry and annotations through the OpenGL-style and GLU-style entry points
 * exposed by Module1. Thin polylines and text are copied into unmanaged buffers for native calls.
 * Wide polylines, arcs, circles and pipe paths are built from vertices computed here. Dimension
 * drawing reads a DimType style, resolved by name from DimTypes or defaulted, and composes
 * DrawLine, DrawString and SetColor calls. It snapshots LastColor_* first and restores that color
 * at the end. Several static helpers issue raw GL state changes only when the instance is exactly
 * Geometry, not a subclass.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Snow
{
    public partial class Geometry
    {
        /// <summary>
        /// Red channel of the current color. GetColor reads the R, G and B fields; the dimension
        /// helpers snapshot all four channels and pass them back to SetColor when they finish.
        /// </summary>
        protected byte LastColor_R;
        protected byte LastColor_G;
        protected byte LastColor_B;
        protected byte LastColor_A;

        /// <summary>
        /// Set by SetMode from bit 0 of its argument and cleared by the constructor.
        /// </summary>
        protected bool isseleFill;
        /// <summary>
        /// 是否会状态颜色
        /// </summary>
        internal bool isSetColor;

        //视图为3D
        public bool is3D;

        /// <summary>
        /// Angular step of DrawCircle, π/30 radians (6°). A full turn therefore gives about 60
        /// vertices, with the int cast truncating any rounding remainder.
        /// </summary>
        public static double ARCPINHUA = Math.PI / 30;

        /// <summary>
        /// Subdivision base for DrawArc, which computes totang/π·2·PINHUA segments: 360 for a full
        /// turn, 180 for a half turn and 90 for a quarter.
        /// </summary>
        public static int PINHUA = 30 * 3;

        /// <summary>
        /// Named dimension styles. This may be null; every lookup by name falls back to a new
        /// default DimType when the dictionary is null, the name is empty or the key is absent.
        /// </summary>
        public Dictionary<string, DimType> DimTypes;

        /// <summary>
        /// Starts in 2D mode with fill selection and color-state flags off and _Purpose set to 1.
        /// The style dictionary is kept by reference, not copied.
        /// </summary>
        public Geometry(Dictionary<string, DimType> dims)
        {
            this.is3D = false;
            this.DimTypes = dims;
            this.isseleFill = false;
            this.isSetColor = false;
            this._Purpose = 1;
        }


        /// <summary>
        /// 返回当前鼠标三视图下的坐标
        /// </summary>
        public Point3d MousePoint()
        {
            // Returns the value last stored in the internal _MousePoint field; nothing in this
            // class computes it.
            return _MousePoint;
        }

        internal int _Purpose;
        /// <summary>
        /// Exposes _Purpose, which the constructor sets to 1.
        /// </summary>
        public int Purpose()
        {
            return _Purpose;
        }

        internal Point3d _MousePoint;


        /// <summary>
        /// The base implementation always reports 1; subclasses may override it.
        /// </summary>
        public virtual int Reason()
        {
            return 1;
        }


        /// <summary>
        /// Only bit 0 of v matters: v = 3 sets isseleFill true, while v = 2 sets it false.
        /// </summary>
        public virtual void SetMode(int v)
        {
            this.isseleFill = (v & 1) == 1;
        }

        /// <summary>
        /// Uses the three-argument Color.FromArgb, so the returned color is fully opaque even when
        /// LastColor_A is lower.
        /// </summary>
        public System.Drawing.Color GetColor()
        {
            return System.Drawing.Color.FromArgb(LastColor_R, LastColor_G, LastColor_B);
        }

        /// <summary>
        /// The matrix helpers are virtual so a subclass can replace the GL matrix stack calls;
        /// DrawCircle and DrawArc go through these wrappers rather than calling Module1 directly.
        /// </summary>
        public virtual void PushMatrix()
        {
            Module1.glPushMatrix();
        }


        public virtual void PopMatrix()
        {
            Module1.glPopMatrix();
        }


        public virtual void Translated(Point3d pt)
        {
            Module1.glTranslated(pt.X, pt.Y, pt.Z);
        }


        /// <summary>
        /// Takes the angle in radians and converts it to the degrees glRotated expects; for
        /// example, a = π/2 becomes 90.
        /// </summary>
        public virtual void Rotated(Vector3d n, double a)
        {
            Module1.glRotated(a * (180 / Math.PI), n.X, n.Y, n.Z);
        }


        public virtual void Scaled(double x, double y, double z)
        {
            Module1.glScaled(x, y, z);
        }

        /// <summary>
        /// Empty hooks in the base class; subclasses can override them to tag or edit drawn items.
        /// </summary>
        public virtual void StartName(object data)
        {
        }

        public virtual void EndName()
        {
        }

        public virtual void EditText(object data)
        {
        }

        /// <summary>
        /// Packs the raw coordinates into points and forwards to the Point2d overload of DrawLine.
        /// </summary>
        public virtual void DrawLine(double x1, double y1, double x2, double y2)
        {
            Point2d ep = new Point2d(x2, y2);
            Point2d sp = new Point2d(x1, y1);
            this.DrawLine(sp, ep);
        }
        /// <summary>
        /// 画字符串
        /// </summary>
        /// <param name="txt">字符串</param>
        /// <param name="pt">坐标</param>
        /// <param name="H">字高</param>
        /// <param name="A">角度</param>
        /// <param name="Xz">字宽系数</param>
        public unsafe virtual void DrawString(String txt, Point3d pt, double H, double A, double Xz, int alignment)
        {
            // Null or empty text returns before any unmanaged allocation.
            if ((txt == null || txt.Length == 0))
            {
                return;
            }
            // Copies the string into an unmanaged UTF-16 buffer. The length passed is the count of
            // UTF-16 chars, not bytes. Only pt.X and pt.Y reach the native call, so pt.Z is
            // ignored.
            char* nTo = (char*)(System.Runtime.InteropServices.Marshal.StringToHGlobalUni(txt)).ToPointer();
            Module1.DrawString(Module1.Font, nTo, (uint)txt.Length, pt.X, pt.Y, H, A, alignment, Xz);
            // The buffer is released right after the native call returns, so the native side must
            // not keep the pointer.
            System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)nTo);
        }

        /// <summary>
        /// 画多行文字
        /// </summary>
        public unsafe virtual void DrawMString(string txt, Point3d pt, double H, double A, double Xz, int alignment)
        {
            // Same marshalling path as DrawString, but it calls the native multi-line routine,
            // which receives the full text including any line breaks.
            if ((txt == null || txt.Length == 0))
            {
                return;
            }
            char* nTo = (char*)(System.Runtime.InteropServices.Marshal.StringToHGlobalUni(txt)).ToPointer();
            Module1.DrawMString(Module1.Font, nTo, (uint)txt.Length, pt.X, pt.Y, H, A, alignment, Xz);
            System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)nTo);
        }

        public virtual void DrawPolyline(IList<PolyPoint> ps, double wide, bool close)
        {
            // Points carrying arc values are split into arcs and straight runs by DrawPolylineW,
            // which calls back into the Point2d overloads.
            DrawPolylineW(this, ps, wide, close);
        }

        /// <summary>
        /// 绘制带宽度的线
        /// </summary>
        public virtual void DrawPolyline(IList<Point2d> ps, double wide, bool close)
        {
            // First draws the raw centerline through every input point. At the same time it builds
            // pp, the kept vertices, vs, the unit direction of each kept segment, and jj, the
            // turning angles. When wide > 1, each kept segment is also drawn as a quad of
            // half-width wide/2. Corners sharper than the threshold are mitred so adjacent quads
            // share corner points.
            int i, j;
            Vector2d[] vs=null;
            Vector2d v;
            Point2d[] Right=null, Left=null;
            Point2d[] pp=null;
            double[] jj = null;
            double mag;
            int vcnt = 1, jcnt=0,rightCnt=0;
            int pcnt;
            if (ps == null || ps.Count < 2)
                return;

            // The arrays get one slot more than the input because closing the shape can append
            // ps[0] again after all input points were kept.
            pcnt = ps.Count + 1;
            pp = new Point2d[pcnt];//在开头插入了一个点
            vs = new Vector2d[pcnt];//插入了一个变型 （向量）
            jj = new double[pcnt];//插入一个角度

            uint type=2;
            // Mode 2 is used when closed and mode 3 when open. The initial value 2 is always
            // overwritten.
            if (close)
                type = 2;
            else
                type = 3;
            pp[0] = ps[0];
            v = new Vector2d();
            Module1.glBegin(type);
            for (i = 0; i < ps.Count; i++)
            {
                // Every input point goes into the centerline, including points the filter below
                // drops from the widened outline.
                Module1.glVertex2d(ps[i].X, ps[i].Y);
                if (i > 0)
                {
                    v = ps[i] - pp[vcnt - 1];

                    // Keeps a point only when its squared distance from the last kept vertex
                    // exceeds 20, which is a distance of about 4.47. For example, from (0,0) a
                    // point at (2,0) (squared length 4) is skipped, while (10,0) (squared length
                    // 100) is kept.
                    if ((v.LengthSqrd()) > 20)//指示和开始点距离不可以太近
                    {
                        v = v.Normal();
                        if (vcnt > 1)
                        {
                            var v2 = vs[jcnt - 1].R();

                            mag = (v * v2);

                            // An exact ±1 product means the new segment is collinear with the
                            // previous one. In that case no vertex is added; the last kept vertex
                            // moves to ps[i] and its direction is recomputed from the vertex
                            // before it.
                            if (Module1.abs(mag) != 1)
                            {
                                pp[vcnt] = ps[i];
                                vcnt++;
                                vs[jcnt] = v;
                                jcnt++;
                                // jj[k] holds the angle at kept vertex k+1, between segment k and
                                // segment k+1, as the acos of the product with the R() form of the
                                // previous direction.
                                jj[rightCnt] = Module1.acos(mag);
                                rightCnt++;
                            }
                            else
                            {
                                pp[vcnt - 1] = ps[i];

                                var vx = ps[i] - pp[vcnt - 2];
                                var xv = vx.Normal();
                                vs[jcnt - 1] = xv;
                            }


                        }
                        else
                        {
                            // The first kept segment has no predecessor, so no angle is recorded
                            // for it.
                            pp[vcnt] = ps[i];
                            vcnt++;
                            vs[jcnt] = v;
                            jcnt++;
                        }
                    }
                }

            }
            Module1.glEnd();

            // Widening needs a width above 1 and at least one kept segment. From here on, wide
            // holds the half-width that the outline is offset on each side.
            if (wide > 1 && vcnt >= 2)
            {
                wide = wide / 2;
                if (close)
                {
                    // Closing needs at least three kept vertices, and the closing edge back to
                    // ps[0] must pass the same distance test. Otherwise the outline is widened as
                    // an open path.
                    if (vcnt < 3)
                        close = false;
                    else
                    {
                        v = ps[0] - pp[vcnt - 1];

                        if ((v.LengthSqrd()) > 20)
                        {
                            v = v.Normal();
                            var rv = vs[jcnt - 1].R();
                            // Two angles are appended: the one at the last kept vertex before the
                            // closing edge, and then the one at ps[0] between the closing edge and
                            // the first segment. jj[rightCnt-1] later refers to the latter.
                            jj[rightCnt] = Module1.acos(v * rv);
                            rightCnt++;
                            var vx = v.R();
                            jj[rightCnt] = Module1.acos(vx * vs[0]);
                            rightCnt++;
                            pp[vcnt] = ps[0];
                            vcnt++;
                            vs[jcnt] = v;
                            jcnt++;
                        }
                        else
                            close = false;
                    }
                }
                
                
                // Right and Left hold two points per segment, its start and its end, offset to
                // either side.
                var cnt2 = vcnt * 2;
                Right = new Point2d[cnt2];
                Left = new Point2d[cnt2];
                for (i = 0; i < vcnt - 1; i++)
                {
                    // This is the direction turned a quarter turn to the perpendicular (-y, x).
                    // For direction (1,0) and half-width 3, v = (0,3), so Right lies at y+3 and
                    // Left at y−3 of both segment endpoints.
                    var vbai = new Vector2d(0 - vs[i].Y, vs[i].X);
                    v = vbai*wide;

                    Right[i * 2] = pp[i] + v;
                    Right[i * 2 + 1] = pp[i + 1] + v;
                    Left[i * 2] = pp[i] - v;
                    Left[i * 2 + 1] = pp[i + 1] - v;
                }

                // This pass replaces the butt ends at each interior corner with a shared mitre
                // point. Without it, adjacent quads would leave gaps or overlaps at bends.
                for (j = 0; j < vcnt - 1; j++)
                {
                    if (j == 0)
                    {
                        if (close)
                        {
                            // Closed shapes also mitre the start corner, using the angle stored
                            // last. That corner is written both to the end of the closing segment
                            // (index (vcnt−1)·2−1) and to Right[0]/Left[0].
                            if (Module1.abs(jj[rightCnt - 1]) > 0.001)
                            {
                                if (vs[0] % vs[jcnt - 1] > 0)
                                {
                                    mag = wide / Module1.sin(Math.PI - jj[rightCnt - 1]) * -1;

                                }
                                else
                                {
                                    mag = wide / Module1.sin(Math.PI - jj[rightCnt - 1]);

                                }
                                var vx = vs[jcnt - 1].R();
                                v = (vs[0] + vx) * mag;
                                Right[(vcnt - 1) * 2 - 1] = pp[0] + v;
                                Right[0] = Right[(vcnt - 1) * 2 - 1];
                                Left[(vcnt - 1) * 2 - 1] = pp[0] - v;
                                Left[0] = Left[(vcnt - 1) * 2 - 1];
                            }

                        }
                    }
                    else
                    {
                        // Interior corners are mitred only when the stored angle exceeds 0.34 rad
                        // (about 19.5°); smaller values keep the plain segment ends.
                        if (jj[j - 1] > 0.34)
                        {
                            if (vs[j - 1] % vs[j] > 0)
                            {

                                // sin(π−θ) equals sin θ, so for θ = π/2 the factor is the
                                // half-width itself, and it grows as sin θ shrinks. The % test
                                // chooses the sign and therefore which side the mitre offset goes
                                // to.
                                mag = wide / Module1.sin(Math.PI - jj[j - 1]);

                            }
                            else
                            {
                                mag = wide / Module1.sin(Math.PI - jj[j - 1]) * -1;//左

                            }
                            v = (vs[j - 1].R() + vs[j]) * mag;
                            // The end of segment j−1 and the start of segment j are set to the
                            // same point, so the two quads meet exactly.
                            Right[j * 2] = pp[j] + v;
                            Right[j * 2 - 1] = Right[j * 2];
                            Left[j * 2] = pp[j] - v;
                            Left[j * 2 - 1] = Left[j * 2];
                        }
                    }
                }
                //画

                for (int k = 0; k < vcnt - 1; k++)
                {
                    // Each segment is emitted as its own 4-vertex primitive in the order
                    // right-start, right-end, left-end, left-start, which walks around the quad's
                    // perimeter.
                    Module1.glBegin(7);
                    Module1.glVertex2d(Right[k * 2].X, Right[k * 2].Y);
                    Module1.glVertex2d(Right[k * 2 + 1].X, Right[k * 2 + 1].Y);
                    Module1.glVertex2d(Left[k * 2 + 1].X, Left[k * 2 + 1].Y);
                    Module1.glVertex2d(Left[k * 2].X, Left[k * 2].Y);
                    Module1.glEnd();
                }
            }
        }

        public virtual unsafe void DrawPolyline(IList<Point2d> ps, bool close)
        {
            // Null or single-point input draws nothing.
            if (ps == null || ps.Count < 2)
            {
                return;
            }
            // Each point takes 16 bytes, two doubles for X then Y, so the buffer matches the
            // interleaved layout DrawPolyline2d reads. It is freed right after the call.
            Point2dBuffer* nTo = (Point2dBuffer*)Module1.malloc((uint)(ps.Count * 16));
            double* coords = (double*)nTo;
            for (int i = 0; i < ps.Count; i++)
            {
                coords[i * 2] = ps[i].X;
                coords[i * 2 + 1] = ps[i].Y;
            }
            Module1.DrawPolyline2d((double*)nTo, (uint)ps.Count, close);
            Module1.free(nTo);
        }

        public virtual unsafe void DrawPolyline(IList<Point3d> ps, bool close)
        {
            if (ps == null || ps.Count < 2)
            {
                return;
            }
            // The 3D variant uses 24 bytes per point, X, Y and Z interleaved. Otherwise it works
            // like the 2D version.
            Point3dBuffer* nTo = (Point3dBuffer*)Module1.malloc((uint)(ps.Count * 24));
            double* coords = (double*)nTo;
            for (int i = 0; i < ps.Count; i++)
            {
                coords[i * 3] = ps[i].X;
                coords[i * 3 + 1] = ps[i].Y;
                coords[i * 3 + 2] = ps[i].Z;
            }
            Module1.DrawPolyline3d((double*)nTo, (uint)ps.Count, close);
            Module1.free(nTo);
        }


        public virtual void FillPolyline(IList<Point2d> ps, double h, bool close)
        {
			// Extrudes the outline into a vertical wall. Each point adds a bottom vertex at z = 0
			// and a top vertex at z = h, giving consecutive pairs for mode 8.
			Module1.glBegin(8);
			for(int i=0;i<ps.Count;i++) {
				Module1.glVertex3d(ps[i].X,ps[i].Y,0.0);
				Module1.glVertex3d(ps[i].X,ps[i].Y,h);
			}
			if(close) {
				Point2d sp, ep;
				ep=ps[ps.Count-1];
				sp=ps[0];
				// When closing, the first pair is repeated only if the last point differs from the
				// first, so an outline already closed by a duplicate point does not get a
				// zero-width extra face.
				if(sp!=ep) {//起点终点不一样,2014.3.20
					Module1.glVertex3d(sp.X,sp.Y,0.0);
					Module1.glVertex3d(sp.X,sp.Y,h);
				}
			}
			Module1.glEnd();
		}

        public virtual unsafe void FillPolyline(IList<Point3d> ps)
        {
            int vc;
            // Tessellates the points as one polygon with a single contour. A null tessellator
            // means nothing is drawn.
            var tess = Module1.gluNewTess();
            if (tess == null)
            {
                return;
            }

            Module1.gluTessBeginPolygon(tess, null);
            Module1.gluTessBeginContour(tess);
            vc = 0;
            // The same address is passed as both coordinates and vertex data. GLU may read vertex
            // data until gluTessEndPolygon returns, so the buffer is freed only after the
            // tessellator is deleted.
            double* p = (double*)Module1.malloc((uint)(ps.Count * 24));
            for (int i = 0; i < ps.Count; i++)
            {
                p[vc] = ps[i].X;
                vc++;

                p[vc] = ps[i].Y;
                vc++;

                p[vc] = ps[i].Z;
                vc++;
                Module1.gluTessVertex(tess, p + (vc - 3), p + (vc - 3));
            }
            Module1.gluTessEndContour(tess);
            Module1.gluTessEndPolygon(tess);
            Module1.gluDeleteTess(tess);
            Module1.free(p);
        }

        public virtual unsafe void FillPolyline(IList<Point2d> ps)
        {
            int vc;
            var tess = Module1.gluNewTess();
            if (tess == null)
            {
                return;
            }

            Module1.gluTessBeginPolygon(tess, null);
            Module1.gluTessBeginContour(tess);
            vc = 0;
            // Same layout as the 3D overload, three doubles (24 bytes) per point, with z fixed at
            // 0.
            double* p = (double*)Module1.malloc((uint)ps.Count * 3 * 8);
            for (int i = 0; i < ps.Count; i++)
            {
                p[vc] = ps[i].X;
                vc++;

                p[vc] = ps[i].Y;
                vc++;

                p[vc] = 0;
                vc++;
                Module1.gluTessVertex(tess, p + (vc - 3), p + (vc - 3));
            }
            Module1.gluTessEndContour(tess);
            Module1.gluTessEndPolygon(tess);
            Module1.gluDeleteTess(tess);
            Module1.free(p);
        }

        /// <summary>
        /// 画圆
        /// </summary>
        /// <param name="pt">中心点</param>
        /// <param name="r">半径</param>
        public virtual void DrawCircle(Point3d pt, double r)
        {
            // Circles with a radius below 2 are skipped entirely.
            if (r < 2)
                return;
            double a;
            int i, cy;
            cy = (int)((2 * Math.PI) / ARCPINHUA);
            a = 0;
            PushMatrix();
            // Vertices are generated around the origin and then moved by this translation, which
            // also carries pt.Z. PopMatrix undoes the translation afterwards.
            Translated(pt);
            Module1.glBegin(2);
            for (i = 0; i < cy; i++)
            {
                // The angle advances by ARCPINHUA each step and the primitive closes back to the
                // first vertex.
                Module1.glVertex2d(r * Module1.cos(a), r * Module1.sin(a));
                a += ARCPINHUA;
            }
            Module1.glEnd();

            PopMatrix();
        }

        public virtual void DrawArc(Point3d circle, double r, double startangle, double endangle)
        {
            double totang, ang, x1, y1, sin, cos;
            int n, i;
            Vector2d uvec, vvec;
            // Works on unit vectors: uvec and vvec are the start and end directions. Translation
            // plus scaling by r maps them onto the circle.
            uvec = new Vector2d(Module1.cos(startangle), Module1.sin(startangle));
            vvec = new Vector2d(Module1.cos(endangle), Module1.sin(endangle));
            // The product is clamped to [−1, 1] so that rounding just outside that range cannot
            // make acos return NaN.
            totang = Module1.acos(Math.Max(-1, Math.Min(1, uvec * vvec)));//两向量的夹角
            // acos gives only 0 to π. When the % test is ≤ 0, the sweep is taken as 2π minus that,
            // so the arc always runs in one turning direction. For example, start 0 and end π/2
            // give acos(0) = π/2, which becomes 3π/2 if the test is ≤ 0.
            if (totang < Math.PI)//夹角只在0到180度之间，需按方向取另一侧的角度
            {
                if ((uvec % vvec) <= 0)//计算时默认为逆时针方向
                {
                    totang = Math.PI * 2 - totang;
                }
            }

            PushMatrix();
            Translated(circle);
            Scaled(r, r, 1);

            // For a sweep of π/2, n = 90 and the step ang = (π/2)/90 = π/180, one degree per
            // vertex.
            n = (int)(totang / Math.PI * 2 * PINHUA);//如果是圆，则细分2*PINHUA，小于圆可按比例缩小

            ang = totang / n;//获取弧度
            Module1.glBegin(3);
            Module1.glVertex2d(uvec.X, uvec.Y);
            cos = Module1.cos(ang);
            sin = Module1.sin(ang);
            // With fewer than two segments, a single chord to the end direction is drawn and the
            // step is not used.
            if (n < 2)
            {
                Module1.glVertex2d(vvec.X, vvec.Y);
            }
            else
            {
                for (i = 0; i < n; i++)
                {
                    // Each vertex is the previous one rotated by the fixed step through the
                    // precomputed cos and sin, so rounding accumulates and the last vertex only
                    // approximates vvec.
                    x1 = uvec.X * cos - uvec.Y * sin;//旋转矩阵
                    y1 = uvec.X * sin + uvec.Y * cos;

                    Module1.glVertex2d(x1, y1);

                    uvec.X = x1;
                    uvec.Y = y1;
                }
            }
            Module1.glEnd();

            PopMatrix();

        }

        /// <summary>
        /// 画标注
        /// </summary>
        /// <param name="sp">标注起始定位点</param>
        /// <param name="v">标注方向矢量</param>
        /// <param name="name">标注方言名称--没有则传空</param>
        /// <param name="txt">固定文本--没有则传空</param>
        /// <param name="line_off">标注线到原始点偏移距离</param>
        public static void DrawAlignedDim(Geometry e, ref Point2d sp, ref Vector2d v, String name, String txt, double line_off)
        {
            // Resolves the style by name and falls back to default values. The current color
            // channels are snapshotted below so the exit can restore them after the arrow and text
            // colors are applied.
            DimType d = null;
            if (e.DimTypes != null && !String.IsNullOrEmpty(name) && e.DimTypes.ContainsKey(name))
            {
                d = e.DimTypes[name];
            }
            else { d = new DimType(); }

            Point2d np, fp, e2;
            Vector2d ed, p, fd, s2;
            Point2d a1, a2;//线头时每一端画箭头的两个点
            double w, off, L, angle;
            Point3d p3d;
            int k;
            byte mLastColor_R = e.LastColor_R, mLastColor_G = e.LastColor_G, mLastColor_B = e.LastColor_B, mLastColor_A = e.LastColor_A;
            e2 = sp + v;
            ed = v.Normal();
            // When Reading reports a backwards direction, the endpoints swap and ed flips, so the
            // text angle computed later keeps it readable.
            k = Reading(ed);
            np = new Point2d();
            fp = new Point2d();
            if (k < 0)//镜像
            {
                ed = ed * -1;
                np = sp;
                sp = e2;
                e2 = np;
            }
            fd = new Vector2d(-ed.Y, ed.X);
            p = fd;
            // A negative line_off places the dimension line on the other side of the measured
            // points. Only its magnitude is used as the distance.
            if (line_off < 0)
                p = p * -1;


            w = Math.Abs(d.StartOff);//起始偏移距离
            s2 = p * Math.Abs(line_off);
            // np and fp are the two ends of the dimension line. sp and e2 are moved off the
            // measured points by StartOff, which leaves a gap at the start of each extension line.
            np = sp + s2;
            s2 = p * Math.Abs(line_off);
            fp = e2 + s2;
            s2 = p * w;
            sp = sp + s2;
            s2 = p * w;
            e2 = e2 + s2;

            // Extension lines run from the offset measured points past the dimension line by
            // BorderLen.
            s2 = p * Math.Abs(d.BorderLen);
            a1 = np + s2;
            s2 = p * Math.Abs(d.BorderLen);
            a2 = fp + s2;//界线
            e.DrawLine(sp, a1);
            e.DrawLine(e2, a2);

            // The dimension line extends LineLen beyond both ends.
            off = Math.Abs(d.LineLen);
            s2 = ed * off;
            a1 = np - s2;
            s2 = ed * off;
            a2 = fp + s2;
            e.DrawLine(a1, a2);
            // An all-zero RGB style color counts as unset and leaves the current color unchanged.
            // The same rule applies to the text color.
            if (d.ArrowColor.R != 0 || d.ArrowColor.G != 0 || d.ArrowColor.B != 0)
            {
                e.SetColor(d.ArrowColor);
            }

            if (d.ArrowType == 1)//斜线
            {
                // Tick marks are lines of length ArrowSize along the dimension direction, drawn
                // with widths 0 to w. For example, ArrowSize 3 gives w ≈ 1.0.
                w = d.ArrowSize * 0.1667 * 2;//0.1667是固定的，与字体系数无关
                s2 = ed * Math.Abs(d.ArrowSize);
                a1 = np + s2;
                e.DrawLine(np, a1, 0, w);

                s2 = ed * Math.Abs(d.ArrowSize);
                a2 = fp - s2;
                e.DrawLine(fp, a2, 0, w);
            }
            else
            {
                // Other arrow types draw, at each end, a line of width 0.4·|ArrowSize| along the
                // Rotate45 direction, centered on the endpoint.
                fd = ed.Rotate45() * Math.Abs(d.ArrowSize);//箭头向量
                w = Math.Abs(d.ArrowSize) * 0.4;

                a2 = np - fd;
                a1 = np + fd;
                e.DrawLine(a1, a2, w, w);

                a2 = fp - fd;
                a1 = fp + fd;
                e.DrawLine(a1, a2, w, w);
            }

            // L is taken from the caller's vector before v is overwritten. The default text is
            // Module1.Round of L, or of L·Proportion when Proportion is positive and not 1; for
            // example, L = 123.6 with Proportion 0.5 rounds 61.8.
            L = v.Length();//受影响的线长，可缩放调整
            if (String.IsNullOrEmpty(txt))
            {
                if (d.Proportion <= 0 || d.Proportion == 1.0)
                {
                    txt = Module1.Round(L).ToString();
                }
                else
                {
                    txt = Module1.Round(L * d.Proportion).ToString();
                }
            }
            //平行
            s2 = ed * (L * 0.5);
            // The text anchor starts at the midpoint of the dimension line. Because sp and v are
            // ref parameters, the caller receives this midpoint in sp and the negated offset
            // direction in v.
            sp = np + s2;
            a1 = sp;
            //
            v = p * -1;
            // On the negative side, the anchor also shifts by TextHeight, so the text clears the
            // line as it does on the positive side.
            if (line_off < 0)
            {
                s2 = p * (d.TextHeight + d.TextOff);
                a1 = a1 + s2;
            }
            else
            {
                s2 = p * (d.TextOff);
                a1 = a1 + s2;
            }
            if (ed.Y < 0)
            {
                k = -1;
            }
            else
                k = 1;
            // The text angle is acos(ed.X) with the sign of ed.Y. For example, ed = (0.6, −0.8)
            // gives about −0.927 rad.
            angle = Module1.acos(ed.X) * k;
            if (d.TextColor.R != 0 || d.TextColor.G != 0 || d.TextColor.B != 0)
            {
                e.SetColor(d.TextColor);
            }
            p3d = a1.To3d();
            e.DrawString(txt, p3d, d.TextHeight, angle, d.Xz, 1);
            // Restores the four channels captured on entry, undoing any arrow or text color set by
            // the style.
            e.SetColor(mLastColor_R, mLastColor_G, mLastColor_B, mLastColor_A);
        }

        /// <summary>
        /// 画旋转标注
        /// </summary>
        /// <param name="name">标注样式</param>
        /// <param name="sp">测量线上的下顶点</param>
        /// <param name="ep">测量线上的上顶点</param>
        /// <param name="fp">要画的线上一点</param>
        /// <param name="txt">固定内容--没有则传空</param>
        /// <param name="angle">附属线的方向角</param>

        public static void DrawRotatedDim(Geometry e, DimType name,
            Point2d sp, Point2d ep, Point2d fp, String txt, double angle)
        {
            // A null style falls back to default values. fh and d1 are the points LatelyPoint
            // returns for sp and ep on the line through fp along angle. The dimension line runs
            // between them.
            DimType d = null;
            d = name;
            if (name == null)
            { d = new DimType(); }

            Point2d p, fh, d1;
            Vector2d v, p2;
            double len;
            Vector2d ptxt;
            Point2d a1, a2;
            Point3d p3d;
            Vector2d fW;
            Vector2d dir;
            Vector2d nBuOff, fBuOff;
            byte mLastColor_R = e.LastColor_R, mLastColor_G = e.LastColor_G, mLastColor_B = e.LastColor_B, mLastColor_A = e.LastColor_A;
            dir = new Vector2d(1, 0);
            dir = dir.Rotate(angle);
            Line2d line2 = new Line2d(fp, dir);
            fh = line2.LatelyPoint(sp);
            d1 = line2.LatelyPoint(ep);
            //画尺寸界线
            p = sp;
            // p2 points from the line toward sp. Moving p against it by StartOff opens a gap near
            // the measured point. If the point is closer to the line than StartOff, the extension
            // line starts at the foot point itself.
            v = sp - fh;
            p2 = v.Normal();
            if (d.StartOff > 0)
            {
                if (v.Length() > d.StartOff)
                {
                    nBuOff = p2 * d.StartOff;
                    p -= nBuOff;
                }
                else
                {
                    p = fh;
                }
            }
            // The extension line ends BorderLen past the dimension line, on the side away from the
            // measured point.
            fBuOff = p2 * d.BorderLen;
            a1 = fh - fBuOff;
            e.DrawLine(p, a1);


            p = ep;
            v = ep - d1;
            fW = v.Normal();
            if (d.StartOff > 0)
            {
                if (v.Length() > d.StartOff)
                {
                    // Same gap rule for the second measured point: it is moved StartOff toward the
                    // line, or collapsed to d1 when the point is closer than StartOff.
                    p -= fW * d.StartOff;
                }
                else
                {
                    p = d1;
                }
            }
            p2 = fW * d.BorderLen;
            a1 = d1 - p2;
            e.DrawLine(p, a1);

            //尺寸线
            Vector2d my_temp = d1 - fh;
            v = my_temp.Normal();
            // Like the aligned dimension, the dimension line overshoots both feet by LineLen.
            p2 = v * d.LineLen;
            p = d1 + p2;
            fW = v * d.LineLen;//设置了比例
            a1 = fh - fW;
            e.DrawLine(a1, p);

            //箭头
            if (d.ArrowColor.R != 0 || d.ArrowColor.G != 0 || d.ArrowColor.B != 0)
            {
                e.SetColor(d.ArrowColor);
            }
            if (d.ArrowType == 1)
            {
                // Tick arrows have width 0 to ArrowSize·0.3334; the other arrow type is a centered
                // Rotate45 stroke of width 0.4·ArrowSize.
                double w = d.ArrowSize * 0.1667 * 2;//宽度
                p2 = v * Math.Abs(d.ArrowSize);
                p = fh + p2;
                e.DrawLine(fh, p, 0, w);
                fW = v * Math.Abs(d.ArrowSize);
                a2 = d1 - fW;
                e.DrawLine(d1, a2, 0, w);
            }
            else
            {
                Vector2d sc = v.Rotate45() * Math.Abs(d.ArrowSize);//量尺
                var w = d.ArrowSize * 0.4;//宽度
                a1 = fh - sc;
                a2 = fh + sc;
                e.DrawLine(a2, a1, w, w);
                p = d1 - sc;
                a2 = d1 + sc;
                e.DrawLine(a2, p, w, w);
            }

            //尺寸文本
            if (d.TextColor.R != 0 || d.TextColor.G != 0 || d.TextColor.B != 0)
            {
                e.SetColor(d.TextColor);
            }

            if (String.IsNullOrEmpty(txt))
            {
                // The default text measures the distance between the two foot points, so it
                // depends on the projection line and not on the raw sp–ep distance.
                len = my_temp.Length();
                if (d.Proportion <= 0 || d.Proportion == 1.0)
                {
                    txt = Module1.Round(len).ToString();
                }
                else
                    txt = Module1.Round(len * d.Proportion).ToString();
            }

            ptxt = (d1 - fh) * 0.5;
            p = fh + ptxt;
            //平行

            if (Reading(dir) == -1)
            {
                // For a backwards reading direction, the direction is passed through R() and the
                // angle is reduced by π, so the text is not drawn upside down.
                dir = dir.R();
                angle -= Math.PI;
            }

            // The text is offset by TextOff along the Rotate90 of the reading direction, starting
            // from the midpoint of the feet.
            dir = dir.Rotate90();

            ptxt = dir * d.TextOff;
            p = p + ptxt;
            p3d = p.To3d();
            e.DrawString(txt, p3d, d.TextHeight, angle, d.Xz, 1);//文字坐标

            e.SetColor(mLastColor_R, mLastColor_G, mLastColor_B, mLastColor_A);

        }

        /// <summary>
        /// 角度
        /// </summary>
        /// <param name="name">标注样式名称</param>
        /// <param name="sp">测量线上的下顶点</param>
        /// <param name="ep">测量线上的上顶点</param>
        /// <param name="fp">要画的线上一点</param>
        /// <param name="txt">固定内容--没有则传空</param>
        /// <param name="angle">附属线的方向角</param>
        public static void DrawRotatedDim(Geometry e, String name,
            Point2d sp, Point2d ep, Point2d fp, String txt, double angle)
        {
            // Resolves the style by name with the same fallback as DrawAlignedDim, then delegates
            // to the DimType overload.
            DimType d = null;
            if (e.DimTypes != null && !String.IsNullOrEmpty(name) && e.DimTypes.ContainsKey(name))
            {
                d = e.DimTypes[name];
            }
            else { d = new DimType(); }
            DrawRotatedDim(e, d, sp, ep, fp, txt, angle);
        }

        public static int Reading(Vector2d n)
        {
            // Returns +1 or −1. Directions with a positive X component read forward unless they
            // point almost straight down (Y < −0.9986, within about 3° of vertical). Directions
            // with X ≤ 0 read backward unless they point almost straight up. So (0,1) gives 1,
            // (0,−1) gives −1 and (−1,0) gives −1.
            int k;
            if (n.X > 0)
            {
                if (n.Y < 0 && n.Y < -0.9986)
                {
                    k = -1;
                }
                else
                    k = 1;
            }
            else//n.x<0
            {
                if (n.Y > 0 && n.Y > 0.9986)
                {
                    k = 1;
                }
                else
                    k = -1;
            }
            return k;
        }


        /// <summary>
        /// 画柱体
        /// </summary>
        /// <param name="sr">起点半径</param>
        /// <param name="er">终点半径</param>
        public virtual void DrawCylinder(Point3d sp, Point3d ep, double sr, double er)
        {

            // Draws a cone or cylinder frustum from sp to ep with end radii sr and er. A
            // zero-length axis draws nothing.
            double angle, angle2, angle3, length;
            int Slides;


            var axis1 = ep - sp;
            length = axis1.Length();
            if (length <= 0)
            {
                return;
            }

            // gluCylinder builds along +z, so the matrix rotates +z onto the axis. The rotation
            // turns by the axis–Z angle, converted to degrees, about the % product of the axis and
            // Z.
            Vector3d vec2 = axis1 % Vector3d.ZAxis;
            angle = axis1.Angle(Vector3d.ZAxis);
            angle = angle * (180 / Math.PI);
            if (sr > er)
            {
                angle3 = sr;
            }
            else
                angle3 = er;

            angle2 = angle3;

            // The slice count grows with the square of the larger radius. For example, radius 5
            // gives π·25·0.2 ≈ 15.7, truncated to 15.
            Slides = (int)(Math.PI * angle2 * angle2 * 0.2);

            Module1.glPushMatrix();
            Module1.glTranslated(sp.X, sp.Y, sp.Z);
            Module1.glRotated(-angle, vec2.X, vec2.Y, vec2.Z);
            var quadric = Module1.gluNewQuadric();
            // One stack is used, since the surface is straight along its length. The quadric is
            // freed right after drawing.
            Module1.gluCylinder(quadric, sr, er, length, Slides, 1);
            Module1.gluDeleteQuadric(quadric);
            Module1.glPopMatrix();
        }


        /// <summary>
        /// 画柱体管路
        /// </summary>
        /// <param name="ps">中线上选择的点</param>
        public   static void DrawCylinderPolyline(Geometry g, IList<Point3d> ps, double r,double chamfer)
        {
            // Draws a pipe of radius r through ps, replacing each bend with an 8-piece arc of bend
            // radius r + chamfer. At least two points must be supplied because ps[0] and ps[1] are
            // read directly.
            Point3d start = ps[0], end, start2, l;
            Vector3d n1, n, n2, n3;
            double a12;
            int i;
            double s;

            // n1 points from the current vertex back along the incoming leg. At each vertex it is
            // compared with n2, the outgoing direction.
            Vector3d n01 = ps[0] - ps[1];

            n1 = n01.Normal();
            n = new Vector3d();
            n2 = new Vector3d();
            n3 = new Vector3d();
            s = r + chamfer;


            end = new Point3d();
            start2 = new Point3d();
            l = new Point3d();

            for (i = 1; i < (ps.Count - 1); i++)
            {

                var s1 = ps[i + 1] - ps[i];
                n2 = s1.Normal();

                a12 = n2.Angle(n1);
                // For a straight run the backward and forward directions are about π apart. Angles
                // of 3.14 or more, or 0.02 or less, are drawn as a plain joint at the vertex.
                if ((a12 > 0.02 && a12 < 3.14))
                {
                    a12 = a12 / 2;
                    // t is the distance from the corner to the tangent points on both legs. At a
                    // right angle, a12 = π/2, so half is π/4, tan = 1 and t = s.
                    var t = s / Module1.tan(a12);
                    l = ps[i] + n1 * t;
                    end = ps[i] + n2 * t;
                    // The straight part of the incoming leg ends at the tangent point l. The next
                    // straight segment will start at end, the tangent point on the outgoing leg.
                    g.DrawCylinder(start, l, r, r);
                    start = end;

                    n3 = n1 % n2;
                    n = n1.Rotate(n3, -Math.PI / 2);
                    var L2 = l - n * s;
                    l = l + n * r;
                    // The arc sweeps π minus the full angle between the legs, in 8 equal steps; a
                    // right angle gives π/2, i.e. π/16 per piece.
                    a12 = Math.PI - a12 * 2;
                    const int count = 8;
                    a12 = a12 / count;
                    for (int k = 0; k < count; k++)
                    {
                        n = n.Rotate(n3, -a12);
                        var h2 = (n * (s + r));
                        end = L2 + h2;
                        var chord = l - end;
                        var side = chord.Rotate(n3, -Math.PI / 2);
                        // Each chord's endpoints are shifted sideways by r before the short
                        // cylinder is drawn, and each piece starts where the last one ended.
                        var off = side.Normal() * r;
                        var segEnd = end - off;
                        start2 = l - off;

                        g.DrawCylinder(start2, segEnd, r, r);
                        l = end;
                    }
                }
                else
                {
                    var l3 = ps[i];
                    g.DrawCylinder(start, l3, r, r);
                    start = ps[i];
                }

                // The outgoing direction, passed through R(), becomes the incoming direction
                // tested at the next vertex.
                n1 = n2.R();

            }
            // The last straight segment runs from the last tangent point or vertex to the final
            // point.
            var end02 = ps[ps.Count - 1];
            g.DrawCylinder(start, end02, r, r);
        }



        /// <summary>
        /// 画古井图
        /// </summary>
        /// <param name="pt">锥形点</param>
        /// <param name="wn">长边向量</param>
        /// <param name="hn">短边向量</param>
        /// <param name="wg">上盖宽度</param>
        /// <param name="r">管道半径</param>
        /// <param name="chamfer">管道倒角半径</param>
        public static void DrawGuJing(Geometry g, Point3d pt, Vector3d wn, Vector3d hn,int wg, double r, double chamfer)
        {
            // Builds a fixed 7-point center path from pt and the two edge vectors and draws it as
            // a pipe with rounded bends via DrawCylinderPolyline.
            Point3d[] ps = null;
            Vector3d n;
            double ccc;
            Point3d d1, d2, d3, d4;
            Point3d[] p = null;
            Vector3d v1, v2, v3;
            Point3d rightUp, leftUp, rightDown;

            // n is the unit normal from wn % hn. The end legs are offset along it by ±r, so the
            // two pipe ends sit on opposite sides rather than overlapping.
            var nc = (wn % hn);
            n = nc.Normal();

            // ccc = 1.475·(r + chamfer). For r = 10 and chamfer = 5 the bend points lie 22.125
            // back from pt along each edge.
            ccc = (r + chamfer) * 1.475;


            v2 = hn.Normal();
            v3 = v2 * ccc;//防止直径上折点与左右长边方向线重合，故乘以系数
            d2 = pt - v3;
            // Each end leg leaves its bend point at ±45° about n, with length ccc + wg.
            v2 = v2.Rotate(n, -Math.PI / 4) * (ccc + wg);
            d4 = d2 + v2;

            v2 = wn.Normal();
            v1 = v2 * ccc;
            d1 = pt - v1;
            v2 = v2.Rotate(n, Math.PI / 4) * (ccc + wg);
            d3 = d1 + v2;

            n = n * r;
            d2 = d2 - n;
            d4 = d4 - n;
            d1 = d1 + n;
            d3 = d3 + n;

            // The path order is d4, d2, pt+hn, pt+wn+hn, pt+wn, d1, d3.
            ps = new Point3d[7];
            ps[0] = d4;
            ps[1] = d2;
            rightUp = pt + hn;
            ps[2] = rightUp;
            v1 = wn + hn;
            leftUp = pt + v1;
            ps[3] = leftUp;
            rightDown = pt + wn;
            ps[4] = rightDown;
            ps[5] = d1;
            ps[6] = d3;

            p = ps;

            DrawCylinderPolyline(g, p, r, chamfer);
        }


        public void FillFace(Point3d p1, Point3d p2, Point3d p3)
        {
            // Emits one triangle in mode 4 with exactly three vertices.
            Module1.glBegin(4);
            Module1.glVertex3d(p1.X, p1.Y, p1.Z);
            Module1.glVertex3d(p2.X, p2.Y, p2.Z);
            Module1.glVertex3d(p3.X, p3.Y, p3.Z);
            Module1.glEnd();
        }

        /// <summary>
        /// 填充矩形
        /// </summary>
        /// <param name="pt">左下角坐标</param>
        /// <param name="w">宽度</param>
        /// <param name="h">高度</param>
        public void FillRectangle(Point2d pt, double w, double h)
        {
            // The vertices go bottom-left, bottom-right, top-left, top-right (a zigzag, not
            // perimeter order) under mode 5.
            Module1.glBegin(5);
            Module1.glVertex2d(pt.X, pt.Y);
            Module1.glVertex2d(pt.X + w, pt.Y);
            Module1.glVertex2d(pt.X, pt.Y + h);
            Module1.glVertex2d(pt.X + w, pt.Y + h);
            Module1.glEnd();
        }

        //绘制线
        protected void DrawPolylineW(Geometry g, IList<PolyPoint> ps, double wide, bool close)
        {
            // Splits a polyline with arc values into arcs and straight runs. jd collects the index
            // of each point that starts an arc to the following point.
            List<Point2d> ps2 = null;
            List<int> jd = new List<int>();//记录是弧的点的索引
            int i;
            List<Point2d> rs = null;
            ps2 = new List<Point2d>();
            rs = null;

            #region 转换为二维点
            for (i = 0; i < ps.Count; i++)
            {
                ps2.Add(ps[i].Point());
            #endregion

                // A non-zero C draws an arc from this point to the next, with C and wide passed to
                // g.DrawArc.
                if (ps[i].C != 0)//需要点到这个坐标的圆弧
                {
                    // An arc on the last point only draws when closing, and then back to the first
                    // point. close is cleared so the remaining straight run is drawn open, and
                    // this index is not added to jd.
                    if (i == ps.Count - 1)//最后一个点
                    {
                        if (close)
                        {
                            g.DrawArc(ps2[ps2.Count - 1], ps2[0], ps[i].C, wide);
                            close = false;
                        }
                        continue;
                    }
                    g.DrawArc(ps2[i], ps[i + 1].Point(), ps[i].C, wide);
                    jd.Add(i);
                }
            }

            // Without any arcs, the whole list goes to the width-aware DrawPolyline with the
            // original close flag.
            if (jd.Count == 0)
            {
                g.DrawPolyline(ps2, wide,close);
                return;
            }

            //画剩余的点
            if (close)
            {
                // When closed, the straight run after the last arc wraps through index 0 up to the
                // start of the first arc.
                rs = new List<Point2d>();
                for (int j = jd[jd.Count - 1] + 1; j < ps2.Count; j++)
                {
                    rs.Add(ps2[j]);
                }

                for (int j = 0; j <= jd[0]; j++)
                {
                    rs.Add(ps2[j]);
                }
                g.DrawPolyline(rs, wide,false);
            }
            else
            {
                // When open, only the points after the last arc form the tail run. A run with
                // fewer than two points draws nothing in DrawPolyline.
                rs = new List<Point2d>();
                for (int j = jd[jd.Count - 1] + 1; j < ps2.Count; j++)
                {
                    rs.Add(ps2[j]);
                }
                g.DrawPolyline(rs, wide, false);
            }
            //中间点
            if (jd[0] != 0)
            {
                // The sentinel −1 makes the first interval start at index 0, covering points
                // before the first arc.
                jd.Insert(0, -1);
            }
            for (i = 0; i < jd.Count - 1; i++)
            {
                rs = new List<Point2d>();
                // Each run goes from just after one arc start through the next arc start. For 5
                // open points with an arc at index 2, jd becomes [−1, 2], the middle run is points
                // 0–2 and the tail is points 3–4.
                for (int j = jd[i] + 1; j <= jd[i + 1]; j++)
                {
                    rs.Add(ps2[j]);
                }
                g.DrawPolyline(rs, wide, false);
            }

        }

        /// <summary>
        /// 画立柱
        /// </summary>
        /// <param name="pt">定位点</param>
        /// <param name="xw">x宽度</param>
        /// <param name="yw">y宽度</param>
        /// <param name="length">高度</param>
        public static void SquareColumn(Geometry g, System.Drawing.Color c, Point3d pt, double xw, double yw, double length)
        {
            // Does nothing outside 3D mode or on any subclass instance; only an exact Geometry
            // issues these GL calls.
            if (!g.is3D)
            {
                return;
            }

            if (g.GetType() == typeof(Geometry))
            {
                Module1.glColor4ub(c.R, c.G, c.B, c.A);
                // For partly transparent colors (alpha 1 to 254), capability 2929 is disabled and
                // 3042 enabled while drawing, and both are reversed afterwards. Fully opaque or
                // fully transparent colors skip the toggle.
                if (c.A < 255 && c.A > 0)
                {
                    Module1.glDisable(2929);
                    Module1.glEnable(3042);
                }
                // Four vertical faces of four vertices each. For pt (0,0,0), xw 2, yw 3 and length
                // 5 they lie at y = 0, x = 2, y = 3 and x = 0, each 5 high; no top or bottom face
                // is emitted.
                Module1.glBegin(7);
                Module1.glVertex3d(pt.X, pt.Y, pt.Z);
                Module1.glVertex3d((pt.X + xw), pt.Y, pt.Z);
                Module1.glVertex3d((pt.X + xw), pt.Y, (pt.Z + length));
                Module1.glVertex3d(pt.X, pt.Y, (pt.Z + length));

                Module1.glVertex3d((pt.X + xw), pt.Y, pt.Z);
                Module1.glVertex3d((pt.X + xw), (pt.Y + yw), pt.Z);
                Module1.glVertex3d((pt.X + xw), (pt.Y + yw), (pt.Z + length));
                Module1.glVertex3d((pt.X + xw), pt.Y, (pt.Z + length));

                Module1.glVertex3d((pt.X + xw), (pt.Y + yw), pt.Z);
                Module1.glVertex3d(pt.X, (pt.Y + yw), pt.Z);
                Module1.glVertex3d(pt.X, (pt.Y + yw), (pt.Z + length));
                Module1.glVertex3d((pt.X + xw), (pt.Y + yw), (pt.Z + length));

                Module1.glVertex3d(pt.X, (pt.Y + yw), pt.Z);
                Module1.glVertex3d(pt.X, pt.Y, pt.Z);
                Module1.glVertex3d(pt.X, pt.Y, (pt.Z + length));
                Module1.glVertex3d(pt.X, (pt.Y + yw), (pt.Z + length));
                Module1.glEnd();

                if (c.A < 255 && c.A > 0)
                {
                    Module1.glDisable(3042);
                    Module1.glEnable(2929);
                }
            }
        }

        /// <summary>
        /// 绘制立体矩形,QI
        /// </summary>
        public static unsafe void Polygon3d(Geometry g, System.Drawing.Color c, IList<Point3d> ps)
        {
            // Same guards and alpha handling as SquareColumn, but the outline is filled through
            // the GLU tessellator as a single contour.
            if (!g.is3D)
            {
                return;
            }

            if (g.GetType() == typeof(Geometry))
            {
                Module1.glColor4ub(c.R, c.G, c.B, c.A);
                if (c.A < 255 && c.A > 0)
                {
                    Module1.glDisable(2929);
                    Module1.glEnable(3042);
                }
                int vc;
                var tess = Module1.gluNewTess();
                if (tess == null)
                {
                    return;
                }

                Module1.gluTessBeginPolygon(tess, null);
                Module1.gluTessBeginContour(tess);
                vc = 0;
                // As in FillPolyline, the coordinate buffer must stay allocated until
                // gluTessEndPolygon returns, so it is freed only after the tessellator is deleted.
                double* p = (double*)Module1.malloc((uint)(ps.Count) * 24);
                for (int i = 0; i < ps.Count; i++)
                {
                    p[vc] = ps[i].X;
                    vc++;

                    p[vc] = ps[i].Y;
                    vc++;

                    p[vc] = ps[i].Z;
                    vc++;
                    Module1.gluTessVertex(tess, p + (vc - 3), p + (vc - 3));
                }

                Module1.gluTessEndContour(tess);
                Module1.gluTessEndPolygon(tess);
                Module1.gluDeleteTess(tess);
                Module1.free(p);

                if (c.A < 255 && c.A > 0)
                {
                    Module1.glDisable(3042);
                    Module1.glEnable(2929);
                }
            }
        }


        /// <summary>
        /// Starts a blended section for an exact Geometry instance. EndBlendColor must follow to
        /// re-enable 2929 and disable 3042, and it applies the same type check.
        /// </summary>
        public static void SetBlendColor(Geometry g, System.Drawing.Color c)
        {
            if (g.GetType() == typeof(Geometry))
            {
                Module1.glColor4ub(c.R, c.G, c.B, c.A);
                Module1.glDisable(2929);
                Module1.glEnable(3042);
            }
        }

        public static void EndBlendColor(Geometry g)
        {
            if (g.GetType() == typeof(Geometry))
            {
                Module1.glDisable(3042);
                Module1.glEnable(2929);
            }
        }
        public static void DrawLineString(Geometry g, String txt, Point2d sp, Point2d ep, double H, bool isfan, double yoff, double Xz)
        {
            // Places text at the midpoint of sp–ep, using the direction flipped by Reading so the
            // text faces the reader.
            Vector2d fC = ep - sp;
            int k;
            Point3d txtpoint;
            Vector2d fp;
            double c;
            var nc = fC * 0.5;
            sp = sp + nc;
            fC = fC.Normal();
            k = Reading(fC);
            fC = fC * k;
            // When isfan is false, the offset is turned to the other side and grows by H. For
            // example, H = 5 and yoff = 2 give −7, moving the text below the line by its height
            // plus the gap.
            if (!isfan)
            {
                yoff = 0 - H - yoff;
            }
            fp = fC.Rotate90() * (yoff);

            sp = sp + fp;

            // The text angle is acos of the X component, signed by the Y component of the flipped
            // direction.
            if (fC.Y < 0)
            {
                k = -1;
            }
            else
                k = 1;
            c = fC.X;
            double angle2 = Module1.acos(c) * k;

            txtpoint = sp.To3d();
            g.DrawString(txt, txtpoint, H, angle2, Xz, 1);
        }

        public static void DrawLineString(Geometry g, String txt, Point2d sp, Point2d ep, double H, double yoff, double Xz)
        {
            Vector2d fC = ep - sp;
            int k, co;
            Point3d txtpoint;
            Vector2d fp;
            double c;

            var nc = fC * 0.5;
            sp = sp + nc;
            fC = fC.Normal();
            // In this variant the perpendicular offset uses the unflipped direction. When the
            // reading direction is reversed, yoff grows by H so the text keeps its spacing from
            // the line.
            co = Reading(fC);
            if (co == -1)
            {
                yoff = yoff + H;
            }
            fp = fC.Rotate90() * (yoff);
            sp = sp + fp;
            // The direction is flipped only after the offset, and only for computing the text
            // angle.
            fC = fC * co;

            if (fC.Y < 0)
            {
                k = -1;
            }
            else
                k = 1;
            c = fC.X;
            double angle2 = Module1.acos(c) * k;

            txtpoint = sp.To3d();
            g.DrawString(txt, txtpoint, H, angle2, Xz, 1);//文字坐标
        }

        /// <summary>
        /// 按照图形要求的对齐绘制文字
        /// </summary>
        /// <param name="isMulti">是单行还是多行</param>
        /// <param name="yoff">整体高度偏移</param>
        /// <param name="alignment">对齐方式</param>
        public static void DrawLineString(Geometry g, string txt, Point2d sp, Point2d ep, double H,
            bool isMulti,double xoff, double yoff, double Xz, int alignment)
        {
            //获取单位向量
            var u = (ep - sp).Normal();
            Point2d fp;

            //对齐方式
            var halign = alignment & 3;//x轴对齐
            // The low two bits choose the horizontal anchor: 1 = midpoint, 2 = xoff back from ep,
            // otherwise xoff forward from sp. The remaining bits choose the vertical shift: 0 =
            // +yoff along Rotate90 of u, 2 = −yoff, otherwise none. For example, alignment 9 gives
            // center and lower.
            var valign = alignment >> 2;// y轴对齐
            switch (halign)
            {
                case 1://center
                    fp = new Point2d((sp.X + ep.X) * 0.5, (sp.Y + ep.Y) * 0.5);
                    sp = fp;
                    break;
                case 2://right
                    var toff = u * xoff;
                    sp = ep - toff;
                    break;
                default:
                    toff = u * xoff;
                    sp = sp + toff;
                    break;
            }

            //上下对齐
            switch (valign)
            {
                case 0://upper
                    var npt = u.Rotate90() * yoff;
                    sp = sp + npt;
                    break;
                case 2://lower
                    npt = u.Rotate90() * yoff;
                    sp = sp - npt;
                    break;
                default:

                    break;
            }

            // The full alignment value is also passed through, so the native text routine can
            // align around the computed anchor. The angle comes from u.Angle().
            if (isMulti)
            {
                var p1 = sp.To3d();
                g.DrawMString(txt, p1, H, u.Angle(), Xz, alignment);//文字坐标
            }
            else
            {
                var p = sp.To3d();
                g.DrawString(txt, p, H, u.Angle(), Xz, alignment);//文字坐标
            }
        }
    }
}
