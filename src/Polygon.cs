/*
 * Geometry containers: PolyPoint holds a vertex with its bulge, and Polygon is an indexable ring
 * of 2D points. Bound grows a min/max box as points are added; Polygon and PolygonList rebuild it
 * on every get.
 */
using System;
using System.Collections.Generic;

namespace Snow
{
    /// <summary>
    /// 多段线顶点：C 为到下一顶点的凸度
    /// </summary>
    public struct PolyPoint
    {
        public double X;
        public double Y;
        public double C;

        public Point2d Point()
        {
            return new Point2d(X, Y);
        }
    }

    /// <summary>
    /// 范围：X1, Y1 最小，X2, Y2 最大
    /// </summary>
    public class Bound
    {
        /// <summary>
        /// Starts inverted (double.MinValue is the most negative double), so the first Add sets all
        /// four values. A Bound with no points keeps X1 &gt; X2.
        /// </summary>
        public double X1 = double.MaxValue, Y1 = double.MaxValue, X2 = double.MinValue, Y2 = double.MinValue;

        internal void Add(double x, double y)
        {
            X1 = Math.Min(X1, x);
            Y1 = Math.Min(Y1, y);
            X2 = Math.Max(X2, x);
            Y2 = Math.Max(Y2, y);
        }
    }

    /// <summary>
    /// 多边形
    /// </summary>
    public class Polygon : List<Point2d>
    {
        /// <summary>
        /// i is taken modulo Count, so At(-1) is the last point.
        /// </summary>
        public Point2d At(int i)
        {
            // The % result takes the sign of i, so negative indexes are shifted by Count. With
            // Count 4, At(-5) reads index 3 and At(6) reads index 2. An empty polygon throws
            // DivideByZeroException.
            i %= Count;
            return this[i < 0 ? i + Count : i];
        }

        public Bound Bound
        {
            get
            {
                Bound b = new Bound();
                foreach (Point2d p in this) b.Add(p.X, p.Y);
                return b;
            }
        }
    }

    public class PolygonList : List<Polygon>
    {
        public Bound Bound
        {
            get
            {
                Bound b = new Bound();
                foreach (Polygon p in this)
                {
                    // Merges each polygon's two corners. The inverted box of an empty polygon
                    // stretches the total out to MinValue and MaxValue.
                    Bound r = p.Bound;
                    b.Add(r.X1, r.Y1);
                    b.Add(r.X2, r.Y2);
                }
                return b;
            }
        }
    }

    /// <summary>
    /// 打包的二维点
    /// </summary>
    public struct Point2dBuffer
    {
        public double X, Y;
    }

    /// <summary>
    /// 打包的三维点
    /// </summary>
    public struct Point3dBuffer
    {
        public double X, Y, Z;
    }
}
