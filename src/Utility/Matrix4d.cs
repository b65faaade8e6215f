/*
 * Transposes between the row-major Matrax3d array and the column-major fixed buffer that OpenGL
 * expects. CoordinateSystem maps user-coordinate points to world coordinates with a single
 * Matrax3d.
 */
namespace Snow.Utility
{
    /// <summary>
    /// OpenGL 矩阵：16 个 double，按列存放
    /// </summary>
    public unsafe struct Matrix4d
    {
        public fixed double m[16];

        internal Matrix4d(Matrax3d a)
        {
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    m[c * 4 + r] = a.m[r * 4 + c];
        }

        internal Matrax3d ToMatrax()
        {
            double[] a = new double[16];
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    a[r * 4 + c] = m[c * 4 + r];
            return new Matrax3d(a);
        }
    }

    /// <summary>
    /// 用户坐标系：把其坐标变换到世界坐标的矩阵
    /// </summary>
    public class CoordinateSystem
    {
        private Matrax3d ToWorld;

        public CoordinateSystem(Matrax3d toWorld)
        {
            ToWorld = toWorld;
        }

        public Point3d RL2WL(Point3d p)
        {
            // Goes through the point product, so a w other than 0 or 1 is divided out.
            return ToWorld * p;
        }
    }
}
