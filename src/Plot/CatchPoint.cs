namespace Snow.Plot
{
    /// <summary>
    /// 捕捉到的点
    /// </summary>
    public class CatchPoint
    {
        public string name;
        private Point3d pt;

        public CatchPoint(Point3d p)
        {
            pt = p;
        }

        public Point3d getPoint()
        {
            return pt;
        }
    }

    /// <summary>
    /// 中点
    /// </summary>
    public class MidPoint : CatchPoint
    {
        public MidPoint(Point3d p) : base(p) { }
    }

    /// <summary>
    /// 交点
    /// </summary>
    public class IntersectionPoint : CatchPoint
    {
        public IntersectionPoint(Point3d p) : base(p) { }
    }

    /// <summary>
    /// 垂足
    /// </summary>
    public class VerticalPoint : CatchPoint
    {
        public VerticalPoint(Point3d p) : base(p) { }
    }

    /// <summary>
    /// 最近点
    /// </summary>
    public class LatelyPoint : CatchPoint
    {
        public LatelyPoint(Point3d p) : base(p) { }
    }

    /// <summary>
    /// 三维线段
    /// </summary>
    public class SegmentLine3d
    {
        private Point3d Sp, Ep;

        public SegmentLine3d(Point3d sp, Point3d ep)
        {
            Sp = sp;
            Ep = ep;
        }

        public Point3d MidPoint()
        {
            return new Point3d((Sp.X + Ep.X) / 2, (Sp.Y + Ep.Y) / 2, (Sp.Z + Ep.Z) / 2);
        }

        /// <summary>
        /// 垂足：p 在线段所在直线上的投影
        /// </summary>
        public Point3d LatelyPoint(Point3d p)
        {
            Vector3d d = Ep - Sp, w = p - Sp;
            double dd = d.X * d.X + d.Y * d.Y + d.Z * d.Z;
            if (dd == 0) return Sp;
            return Sp + d * ((w.X * d.X + w.Y * d.Y + w.Z * d.Z) / dd);
        }

        /// <summary>
        /// True with the crossing point when the two cross in the XY plane; z is taken along this
        /// segment.
        /// </summary>
        public bool IntersectPoint(SegmentLine3d other, ref Point3d pt)
        {
            Vector2d d1 = Ep.To2d() - Sp.To2d(), d2 = other.Ep.To2d() - other.Sp.To2d();
            double den = d1 % d2;
            if (den == 0) return false;
            Vector2d w = other.Sp.To2d() - Sp.To2d();
            double t = (w % d2) / den, s = (w % d1) / den;
            if (t < 0 || t > 1 || s < 0 || s > 1) return false;
            pt = Sp + (Ep - Sp) * t;
            return true;
        }
    }
}
