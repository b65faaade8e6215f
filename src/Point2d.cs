/*
 * Plain value types for 2D and 3D points. Point minus point gives a vector, and point plus or
 * minus a vector gives a point. To3d and To2d move between the two at z = 0, and Transform hands a
 * Point3d to Matrax3d.
 */
using System;

namespace Snow
{
    /// <summary>
    /// 二维点
    /// </summary>
    public struct Point2d
    {
        public double X;
        public double Y;

        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public Point3d To3d()
        {
            return new Point3d(X, Y, 0);
        }

        public static Vector2d operator -(Point2d a, Point2d b)
        {
            return new Vector2d(a.X - b.X, a.Y - b.Y);
        }

        public static Point2d operator +(Point2d p, Vector2d v)
        {
            return new Point2d(p.X + v.X, p.Y + v.Y);
        }

        public static Point2d operator -(Point2d p, Vector2d v)
        {
            return new Point2d(p.X - v.X, p.Y - v.Y);
        }

        /// <summary>
        /// Exact comparison with no tolerance: 0.1 + 0.2 is not equal to 0.3, -0.0 equals 0.0, and
        /// a NaN coordinate never compares equal.
        /// </summary>
        public static bool operator ==(Point2d a, Point2d b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(Point2d a, Point2d b)
        {
            return !(a == b);
        }
    }

    /// <summary>
    /// 三维点
    /// </summary>
    public struct Point3d
    {
        public double X;
        public double Y;
        public double Z;

        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Point2d To2d()
        {
            // Drops Z, so points at any height land on the same 2D point.
            return new Point2d(X, Y);
        }

        public Point3d withZ(double z)
        {
            return new Point3d(X, Y, z);
        }

        public Point3d Transform(Matrax3d m)
        {
            // Uses the Matrax3d point product, including its divide by w.
            return m * this;
        }

        public static Vector3d operator -(Point3d a, Point3d b)
        {
            // Yields the vector that leads from b to a.
            return new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Point3d operator +(Point3d p, Vector3d v)
        {
            return new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        }

        public static Point3d operator -(Point3d p, Vector3d v)
        {
            return new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        }
    }
}
