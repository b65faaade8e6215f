/*
 * A Geometry that renders nothing and instead collects crossings with one fixed Line2d. Each drawn
 * line, polyline segment, circle or arc becomes a 2D curve, and the points where that curve meets
 * the line are added to PointS. A matrix stack follows PushMatrix, PopMatrix, Translated, Rotated
 * and Scaled, so points are mapped to world space before intersecting, and Z is dropped. Text,
 * fills, wide lines, colours, cylinders and polygons add nothing. An entity's Draw is run against
 * an instance, and PointS is read afterwards.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing; 
namespace Snow
{
    class IntersectGeometry:Geometry
    {
        /// <summary>
        /// The current world matrix starts at Matrax3d.Matrax, and each transform call multiplies a
        /// new matrix onto its right.
        /// </summary>
        protected Matrax3d worldMatrax;
        protected Stack<Matrax3d> worldMatraxS;
        protected Point2d ToWorldPoint(Point2d pt)
        {
            return worldMatrax * pt;
        }
        protected Point2d ToWorldPoint(Point3d pt)
        {
            Point2d result;
            Point3d rr = worldMatrax * pt;
            result = rr.To2d();
            return result;
        }
        protected Line2d Line;
        public List<Point2d> PointS = new List<Point2d>();
        /// <summary>
        /// All points the curve reports are appended without removing repeats; a null result adds
        /// nothing.
        /// </summary>
        protected void AddPoint(Linear2d lx)
        {
            Point2d[] ps = null;
            ps = lx.IntersectPoint(this.Line);
            if (ps != null)
            {
                this.PointS.AddRange(ps);
            }
        }
        public override int Reason()
        {
            return 0x00000100;
        }
        public IntersectGeometry(Dictionary<string, DimType> dims,Line2d line):base(dims)
        {
            this.worldMatraxS = new Stack<Matrax3d>();
            this.worldMatrax = Matrax3d.Matrax;
            // The target line is fixed for the object's life; PointS grows across all the draw
            // calls made on it.
            this.Line = line;
        }
        public override void SetMode(int v)
        {
        }
        public override void SetColor(System.Drawing.Color c)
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
            // A pop on an empty stack is ignored and the current matrix stays as it is.
            if (this.worldMatraxS.Count == 0)
            {
                return;

            }
            Matrax3d m = this.worldMatraxS.Pop();
            this.worldMatrax = m;

        }
        public override void Translated(Point3d pt)
        {
            Vector3d pt1 = new Vector3d(pt.X,pt.Y,pt.Z);
            Matrax3d moveM = Matrax3d.CreateTranslated(pt1);
            Matrax3d resultM = this.worldMatrax * moveM;
            this.worldMatrax = resultM;

        }
        public override void Rotated(Vector3d n, double a)
        {
            // A zero angle leaves the matrix untouched.
            if (a!=0)
            {
                Matrax3d moveM = Matrax3d.CreateRotate(n, a);
                Matrax3d resultM = this.worldMatrax * moveM;
                this.worldMatrax = resultM;
            }

        }
        public override void Scaled(double x, double y, double z)
        {
            Matrax3d moveM = Matrax3d.CreateScaled(x, y, z);
            Matrax3d resultM = this.worldMatrax * moveM;
            this.worldMatrax = resultM;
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
        /// <summary>
        /// The overload with widths adds no points, unlike the plain line overloads.
        /// </summary>
        public override void DrawLine(Point2d sp, Point2d ep, double startW, double endW)
        {

        }
        public override void DrawLine(Point2d sp,Point2d ep)
        {
            Point2d sp1 = ToWorldPoint(sp);
            Point2d ep1 = ToWorldPoint(ep);
            SegmentLine2d lx = new SegmentLine2d(sp1, ep1);
            AddPoint(lx);
        }
        public override void DrawLine(Point3d sp,Point3d ep)
        {
            // The 3D ends go through the full matrix and are then reduced to 2D.
            Point2d sp1 = ToWorldPoint(sp);
            Point2d ep1 = ToWorldPoint(ep);
            SegmentLine2d lx = new SegmentLine2d(sp1, ep1);
            AddPoint(lx);
        }
        public override void DrawLine(double x1, double y1, double x2, double y2)
        {
            Point2d ep = new Point2d(x2, y2);
            Point2d sp=new Point2d(x1,y1);
            this.DrawLine(sp, ep);
        }
        public override void DrawString(string txt,Point3d pt,double H,double A,double Xz,int alignment)
        {
        }
        public override void DrawMString(string txt, Point3d pt, double H, double A, double Xz, int alignment)
        {
        }
        public override void DrawPolyline(IList<PolyPoint> ps, double wide, bool close)
        {
            if (ps==null || ps.Count < 2)
            {
                return;
            }
            Point2d sp = ps[0].Point();
            Point2d p1 = ToWorldPoint(sp);
            Point2d p2;
            // Each vertex's C describes the segment that leaves it: nonzero gives an arc built by
            // CreatorArc, and zero gives a straight segment. For three closed vertices, segment
            // 0→1 uses C of vertex 0, 1→2 uses C of vertex 1, and the closing 2→0 uses C of vertex
            // 2.
            double c=ps[0].C;
            object r1 = null;
            for (int i = 1; i < ps.Count; i++)
            {
                PolyPoint p = ps[i];
                p2 =ToWorldPoint( p.Point());
                if (c!=0)
                {
                    r1=Arc2d.CreatorArc(p1, p2, c);
                    // If no arc can be built, that segment adds no points.
                    if (r1 != null)
                    {
                        this.AddPoint((Arc2d)r1);
                    }
                }
                else
                {
                    SegmentLine2d lx = new SegmentLine2d(p1, p2);
                    this.AddPoint(lx);
                }
                p1 = p2;
                // C is taken only after the segment is added, so the next loop step or the closing
                // segment uses this vertex's value.
                c = ps[i].C;
            }
            if (close)
            {
                if (c!=0)
                {
                    Point2d ep1 = ToWorldPoint(ps[0].Point());
                    r1 = Arc2d.CreatorArc(p1, ep1, c);
                    if (r1!=null)
                    {
                        this.AddPoint((Arc2d)r1);
                    }
                }
                else
                {
                    Point2d ep1 = ToWorldPoint(ps[0].Point());
                    SegmentLine2d lx = new SegmentLine2d(p1, ep1);
                    this.AddPoint(lx);
                }

            }

        }
        public override void DrawPolyline(IList<Point2d> ps, double wide, bool close)
        {
            // The width plays no part in intersections; the point list is handled as a thin
            // polyline.
            this.DrawPolyline(ps,close);
        }
        public override void DrawPolyline(IList<Point2d> ps, bool close)
        {
            // Fewer than two points yields no segments and so no points.
            if (ps==null || ps.Count<2)
            { return; }
            Point2d p1 = ToWorldPoint(ps[0]);
            Point2d p2;
            for (int i = 1; i < ps.Count; i++)
            {
                Point2d p=ps[i];
                p2 =ToWorldPoint( p);
                SegmentLine2d lx = new SegmentLine2d(p1, p2);
                this.AddPoint(lx);
                p1 = p2;
            }
            if (close)
            {
                Point2d ep1 = ToWorldPoint( ps[0]);
                SegmentLine2d lx = new SegmentLine2d(p1, ep1);
                this.AddPoint(lx);

            }

        }
        public override void DrawPolyline(IList<Point3d> ps, bool close)
        {
            if (ps == null || ps.Count < 2)
            { return; }
            Point2d p1 = ToWorldPoint(ps[0]);
            Point2d p2;
            for (int i = 1; i < ps.Count; i++)
            {
                Point3d p = ps[i];
                p2 = ToWorldPoint(p);
                SegmentLine2d lx = new SegmentLine2d(p1, p2);
                this.AddPoint(lx);
                p1 = p2;
            }
            if (close)
            {
                Point3d p = ps[0];
                Point2d ep1 = ToWorldPoint(p);
                SegmentLine2d lx = new SegmentLine2d(p1, ep1);
                this.AddPoint(lx);

            }

        }
        public override void FillPolyline(IList<Point2d> ps)
        {
        }
        public override void DrawCircle(Point3d pt,double r)
        {
            Point2d cp = ToWorldPoint(pt);
            // Only the centre goes through the matrix; the radius is used as given, and the full
            // circle is an arc from 0 to 2π.
            Arc2d arc=new Arc2d(cp,0,Math.PI*2,r);
            this.AddPoint(arc);
            
        }
        public override void FillCircle(Point3d pt,double r)
        {
        }
        public override void DrawArc(Point3d circle, double r, double startangle, double endangle)
        {
            Point2d cp = ToWorldPoint(circle);
            // The start and end angles and the radius are used unchanged; only the centre is
            // mapped.
            Arc2d arc=new Arc2d(cp,startangle,endangle,r);
            this.AddPoint(arc);



        }

        public override void DrawArc(Point2d sp, Point2d ep, double tu, double wide)
        {
            object result=null;
            Point2d ep1 = ToWorldPoint(ep);
            // Both ends are mapped before the arc is built from them and the value tu. The width
            // is unused, so this matches the three-argument overload.
            result=Arc2d.CreatorArc(ToWorldPoint(sp), ep1, tu);

            if (result!=null)
            {
                this.AddPoint((Arc2d)result);
            }
        }
        public override void DrawArc(Point2d sp, Point2d ep, double tu)
        {
            object result = null;
            Point2d ep1 = ToWorldPoint(ep);
            result = Arc2d.CreatorArc(ToWorldPoint(sp), ep1, tu);
            if (result != null)
            {
                this.AddPoint((Arc2d)result);
            }
        }
        public override void DrawCylinder(Point3d sp, Point3d ep, double sr, double er)
        {

        }
        public override void DrawPolygonList(PolygonList ps, int mod)
        {
        }

        public override void DrawPolygon(Polygon ps, int mod)
        {

        }
    }
}
