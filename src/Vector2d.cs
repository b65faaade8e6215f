/*
 * Value-type 2D and 3D vectors with length, normalisation, negation and rotation. The * and %
 * operators are overloaded for dot and cross products, and Vector3d rotation reuses
 * Matrax3d.CreateRotate.
 */
using System;

namespace Snow
{
    /// <summary>
    /// 二维向量；角度为弧度，逆时针为正
    /// </summary>
    public struct Vector2d
    {
        public double X;
        public double Y;

        public Vector2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double Length()
        {
            return Math.Sqrt(X * X + Y * Y);
        }

        public double LengthSqrd()
        {
            return X * X + Y * Y;
        }

        /// <summary>
        /// The unit vector; a zero vector stays zero.
        /// </summary>
        public Vector2d Normal()
        {
            double l = Length();
            if (l == 0) return this;
            return new Vector2d(X / l, Y / l);
        }

        /// <summary>
        /// 反向
        /// </summary>
        public Vector2d R()
        {
            return new Vector2d(-X, -Y);
        }

        public Vector2d Rotate90()
        {
            // A quarter turn counterclockwise: (1, 0) becomes (0, 1).
            return new Vector2d(-Y, X);
        }

        public Vector2d Rotate45()
        {
            // Example: (1, 0) becomes about (0.7071, 0.7071).
            return Rotate(Math.PI / 4);
        }

        public Vector2d Rotate(double a)
        {
            double c = Math.Cos(a), s = Math.Sin(a);
            // Rotates counterclockwise by a radians. a = π turns (2, 1) into (-2, -1), up to
            // rounding.
            return new Vector2d(X * c - Y * s, X * s + Y * c);
        }

        public double Angle()
        {
            // Measured from +X within -π..π. (0, -1) gives -π/2, and the zero vector gives 0.
            return Math.Atan2(Y, X);
        }

        /// <summary>
        /// 点积
        /// </summary>
        public static double operator *(Vector2d a, Vector2d b)
        {
            return a.X * b.X + a.Y * b.Y;
        }

        /// <summary>
        /// 叉积 X1*Y2 - Y1*X2
        /// </summary>
        public static double operator %(Vector2d a, Vector2d b)
        {
            // Positive when b turns counterclockwise from a. (1, 0) % (0, 1) = 1 and the reverse
            // order gives -1. Parallel vectors give 0, which SegmentLine3d.IntersectPoint uses to
            // reject parallel segments.
            return a.X * b.Y - a.Y * b.X;
        }

        /// <summary>
        /// With two vector operands, * is the dot product; a double on the right makes it scaling.
        /// </summary>
        public static Vector2d operator *(Vector2d v, double d)
        {
            return new Vector2d(v.X * d, v.Y * d);
        }

        public static Vector2d operator /(Vector2d v, double d)
        {
            // Dividing by 0 gives infinities or NaN rather than throwing.
            return new Vector2d(v.X / d, v.Y / d);
        }

        public static Vector2d operator +(Vector2d a, Vector2d b)
        {
            return new Vector2d(a.X + b.X, a.Y + b.Y);
        }
    }

    /// <summary>
    /// 三维向量
    /// </summary>
    public struct Vector3d
    {
        public double X;
        public double Y;
        public double Z;

        public static readonly Vector3d ZAxis = new Vector3d(0, 0, 1);

        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double Length()
        {
            return Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        public Vector3d Normal()
        {
            double l = Length();
            // A zero vector stays zero, as in Vector2d.Normal.
            if (l == 0) return this;
            return new Vector3d(X / l, Y / l, Z / l);
        }

        public Vector3d R()
        {
            return new Vector3d(-X, -Y, -Z);
        }

        /// <summary>
        /// The unsigned angle to v, 0..π.
        /// </summary>
        public double Angle(Vector3d v)
        {
            // Atan2 of the cross length and the dot product stays accurate near 0 and π, where
            // Acos of a dot product loses precision. A zero vector on either side gives 0.
            return Math.Atan2((this % v).Length(), X * v.X + Y * v.Y + Z * v.Z);
        }

        /// <summary>
        /// Turns by a about axis, right-handed.
        /// </summary>
        public Vector3d Rotate(Vector3d axis, double a)
        {
            // Builds a fresh rotation matrix on each call. Its bottom row keeps w = 1, so the
            // point product does not divide.
            Point3d p = Matrax3d.CreateRotate(axis, a) * new Point3d(X, Y, Z);
            return new Vector3d(p.X, p.Y, p.Z);
        }

        /// <summary>
        /// 叉积
        /// </summary>
        public static Vector3d operator %(Vector3d a, Vector3d b)
        {
            // Right-handed: X axis % Y axis gives ZAxis, and swapping the operands flips the sign.
            return new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        public static Vector3d operator *(Vector3d v, double d)
        {
            return new Vector3d(v.X * d, v.Y * d, v.Z * d);
        }

        public static Vector3d operator +(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }
    }
}
