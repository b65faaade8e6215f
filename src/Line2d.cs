/*
 * Intersects infinite lines with segments and arcs: Line2d is a point plus a direction, and each
 * Linear2d returns its crossings with such a line, or null when there are none. Arc2d also builds
 * an arc from a chord and a bulge, which GeometryGL uses for wide bulge arcs.
 */
using System;

namespace Snow
{
    /// <summary>
    /// 无限长直线：点与方向
    /// </summary>
    public class Line2d
    {
        internal Point2d Pt;
        internal Vector2d Dir;

        public Line2d(Point2d pt, Vector2d dir)
        {
            Pt = pt;
            Dir = dir;
        }

        public Line2d(Vector2d dir, Point2d pt)
        {
            Pt = pt;
            Dir = dir;
        }

        /// <summary>
        /// 两直线交点
        /// </summary>
        public Point2d IntersectPoint(Line2d line)
        {
            double t = ((line.Pt - Pt) % line.Dir) / (Dir % line.Dir);
            return Pt + Dir * t;
        }

        /// <summary>
        /// 垂足
        /// </summary>
        public Point2d LatelyPoint(Point2d p)
        {
            // Projects p onto the line; dividing by Dir taken against itself means Dir need not be
            // a unit vector.
            return Pt + Dir * (((p - Pt) * Dir) / (Dir * Dir));
        }
    }

    /// <summary>
    /// 与无限长直线求交的图元
    /// </summary>
    public abstract class Linear2d
    {
        /// <summary>
        /// The crossings with the infinite line; null when there are none.
        /// </summary>
        public abstract Point2d[] IntersectPoint(Line2d line);
    }

    /// <summary>
    /// 线段，端点包含在内
    /// </summary>
    public class SegmentLine2d : Linear2d
    {
        private Point2d Sp, Ep;

        public SegmentLine2d(Point2d sp, Point2d ep)
        {
            Sp = sp;
            Ep = ep;
        }

        public override Point2d[] IntersectPoint(Line2d line)
        {
            Vector2d d = Ep - Sp;
            double den = d % line.Dir;
            // A zero denominator, from parallel directions or a zero-length segment, gives null,
            // even when the line runs along the segment.
            if (den == 0) return null;
            double t = ((line.Pt - Sp) % line.Dir) / den;
            // The 1e-9 margin keeps endpoint hits that rounding puts just outside 0 to 1.
            if (t < -1e-9 || t > 1 + 1e-9) return null;
            return new Point2d[] { Sp + d * t };
        }
    }

    /// <summary>
    /// 圆弧：从起始角逆时针到终止角，起止角相同或相差 2π 为整圆
    /// </summary>
    public class Arc2d : Linear2d
    {
        internal Point2d Centre;
        private double StartAngle, EndAngle, Radius;

        public Arc2d(Point2d centre, double startAngle, double endAngle, double r)
        {
            Centre = centre;
            StartAngle = startAngle;
            EndAngle = endAngle;
            Radius = r;
        }

        static double Turn(double a)
        {
            // Normalises an angle into [0, 2π): -π/2 becomes 3π/2.
            a %= 2 * Math.PI;
            return a < 0 ? a + 2 * Math.PI : a;
        }

        bool OnArc(Point2d p)
        {
            double sweep = EndAngle - StartAngle;
            // A sweep of 2π or more, or one that is a whole number of turns, counts as a full
            // circle.
            if (sweep >= 2 * Math.PI || Turn(sweep) == 0) return true;
            double t = Turn((p - Centre).Angle() - StartAngle);
            // A t near 2π lies just short of the start angle and is accepted by the same
            // tolerance.
            return t <= Turn(sweep) + 1e-9 || t >= 2 * Math.PI - 1e-9;
        }

        public override Point2d[] IntersectPoint(Line2d line)
        {
            Point2d foot = line.LatelyPoint(Centre);
            // h2 is the squared half-chord: a negative value means a miss and zero means a tangent
            // with one point. The candidates are then kept only if they lie on the arc.
            double h2 = Radius * Radius - (foot - Centre).LengthSqrd();
            if (h2 < 0) return null;
            Vector2d u = line.Dir.Normal() * Math.Sqrt(h2);
            Point2d[] ps = h2 == 0 ? new Point2d[] { foot } : new Point2d[] { foot - u, foot + u };
            ps = Array.FindAll(ps, OnArc);
            return ps.Length == 0 ? null : ps;
        }

        /// <summary>
        /// The arc from sp to ep with bulge tan(θ/4): counter-clockwise for a positive bulge,
        /// clockwise for a negative one. Null for bulge 0 or sp == ep.
        /// </summary>
        public static Arc2d CreatorArc(Point2d sp, Point2d ep, double bulge)
        {
            if (bulge == 0 || sp == ep) return null;
            if (bulge < 0)
            {
                // A negative bulge swaps the ends, so the arc is always built counter-clockwise.
                Point2d t = sp; sp = ep; ep = t;
                bulge = -bulge;
            }
            Vector2d chord = ep - sp;
            // half is half the included angle. With bulge 1 it is π/2, so the centre falls at
            // about the chord midpoint and the radius is half the chord, a semicircle.
            double half = Math.Atan(bulge) * 2;
            Point2d mid = sp + chord * 0.5;
            Point2d c = mid + chord.Normal().Rotate90() * (chord.Length() * 0.5 / Math.Tan(half));
            return new Arc2d(c, (sp - c).Angle(), (ep - c).Angle(), chord.Length() * 0.5 / Math.Sin(half));
        }
    }
}
