/*
 * Row-major 4x4 homogeneous transforms: the factories build translation, rotation and scaling
 * arrays. Matrix * matrix composes them, and the right operand acts first. Matrix * point applies
 * the matrix and divides by w. Inverse works on copies, TAngle and Zoom read the linear part, and
 * Point2d goes through the 3D path at z = 0.
 */
using System;

namespace Snow
{
    /// <summary>
    /// 4x4 矩阵，按行存放；点为列向量，(A * B) * p == A * (B * p)。
    /// </summary>
    public class Matrax3d
    {
        /// <summary>
        /// Element (row r, column c) is at index r * 4 + c, so the translation sits at 3, 7 and 11.
        /// The constructor keeps the given array without copying it.
        /// </summary>
        internal readonly double[] m;

        internal Matrax3d(double[] values)
        {
            m = values;
        }

        /// <summary>
        /// 单位矩阵
        /// </summary>
        public static readonly Matrax3d Matrax = new Matrax3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

        /// <summary>
        /// Translation lives in the last column. For example, v = (1, 2, 3) sends the point (0, 0,
        /// 0) to (1, 2, 3).
        /// </summary>
        public static Matrax3d CreateTranslated(Vector3d v)
        {
            return new Matrax3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });
        }

        /// <summary>
        /// Rotates by a (radians) about n, right-handed.
        /// </summary>
        public static Matrax3d CreateRotate(Vector3d n, double a)
        {
            // Normalising lets an axis of any nonzero length work. A zero axis stays zero, and the
            // upper 3x3 then becomes c times the identity.
            n = n.Normal();
            double c = Math.Cos(a), s = Math.Sin(a), t = 1 - c;
            double x = n.X, y = n.Y, z = n.Z;
            // Axis-angle form. Example: n = (0, 0, 1) and a = π/2 give c = 0 and s = 1, so (1, 0,
            // 0) maps to (0, 1, 0).
            return new Matrax3d(new double[] {
                t * x * x + c, t * x * y - s * z, t * x * z + s * y, 0,
                t * x * y + s * z, t * y * y + c, t * y * z - s * x, 0,
                t * x * z - s * y, t * y * z + s * x, t * z * z + c, 0,
                0, 0, 0, 1 });
        }

        public static Matrax3d CreateScaled(double x, double y, double z)
        {
            return new Matrax3d(new double[] { x, 0, 0, 0, 0, y, 0, 0, 0, 0, z, 0, 0, 0, 0, 1 });
        }

        /// <summary>
        /// The angle of the image of the direction a under the linear part.
        /// </summary>
        public double TAngle(double a)
        {
            // Rows 0 and 1 map the direction (cos a, sin a). A rotation by b about Z returns a +
            // b, wrapped into -π..π by Atan2.
            double x = Math.Cos(a), y = Math.Sin(a);
            return Math.Atan2(m[4] * x + m[5] * y, m[0] * x + m[1] * y);
        }

        /// <summary>
        /// The length of the image of the unit X vector.
        /// </summary>
        public double Zoom()
        {
            // Reads column 0 of the linear part. CreateScaled(2, 3, 4) gives 2, and any rotation
            // gives 1.
            return Math.Sqrt(m[0] * m[0] + m[4] * m[4] + m[8] * m[8]);
        }

        /// <summary>
        /// 逆矩阵 (Gauss-Jordan)
        /// </summary>
        public Matrax3d Inverse()
        {
            // The copies leave this matrix and the shared identity untouched. r starts as the
            // identity and receives every row swap, scale and subtraction done on a. Once a has
            // become the identity, r is the inverse.
            double[] a = (double[])m.Clone();
            double[] r = (double[])Matrax.m.Clone();
            for (int c = 0; c < 4; c++)
            {
                // Partial pivoting: the row with the largest magnitude in column c is swapped up
                // before dividing.
                int p = c;
                for (int i = c + 1; i < 4; i++)
                    if (Math.Abs(a[i * 4 + c]) > Math.Abs(a[p * 4 + c])) p = i;
                for (int j = 0; j < 4; j++)
                {
                    double t = a[c * 4 + j]; a[c * 4 + j] = a[p * 4 + j]; a[p * 4 + j] = t;
                    t = r[c * 4 + j]; r[c * 4 + j] = r[p * 4 + j]; r[p * 4 + j] = t;
                }
                // On a singular matrix d is 0, and the division fills the result with infinities
                // or NaN rather than throwing.
                double d = a[c * 4 + c];
                for (int j = 0; j < 4; j++)
                {
                    a[c * 4 + j] /= d;
                    r[c * 4 + j] /= d;
                }
                for (int i = 0; i < 4; i++)
                {
                    if (i == c) continue;
                    double f = a[i * 4 + c];
                    for (int j = 0; j < 4; j++)
                    {
                        a[i * 4 + j] -= f * a[c * 4 + j];
                        r[i * 4 + j] -= f * r[c * 4 + j];
                    }
                }
            }
            // Example: the inverse of CreateTranslated((1, 2, 3)) holds the translation (-1, -2,
            // -3).
            return new Matrax3d(r);
        }

        public static Matrax3d operator *(Matrax3d a, Matrax3d b)
        {
            // A row-by-column product into a fresh zeroed array. CreateTranslated(v) *
            // CreateScaled(2, 2, 2) first doubles a point, then moves it by v.
            double[] r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += a.m[i * 4 + k] * b.m[k * 4 + j];
            return new Matrax3d(r);
        }

        /// <summary>
        /// Divides by w where w is not 1, so a projection maps to normalised coordinates.
        /// </summary>
        public static Point3d operator *(Matrax3d a, Point3d p)
        {
            double[] m = a.m;
            double x = m[0] * p.X + m[1] * p.Y + m[2] * p.Z + m[3];
            double y = m[4] * p.X + m[5] * p.Y + m[6] * p.Z + m[7];
            double z = m[8] * p.X + m[9] * p.Y + m[10] * p.Z + m[11];
            double w = m[12] * p.X + m[13] * p.Y + m[14] * p.Z + m[15];
            // The division is skipped when w is 1, as it is for affine matrices, and when w is 0,
            // which leaves x, y and z undivided. Example: w = 2 halves each coordinate.
            if (w != 1 && w != 0)
            {
                x /= w; y /= w; z /= w;
            }
            return new Point3d(x, y, z);
        }

        public static Point2d operator *(Matrax3d a, Point2d p)
        {
            return (a * p.To3d()).To2d();
        }
    }
}
