/*
 * Gives C runtime names to .NET code: math wrappers over Math, malloc and free over the unmanaged
 * HGlobal heap, and polyline drawing that streams packed coordinates to glBegin, glVertex and
 * glEnd.
 */
using System;
using System.Runtime.InteropServices;

namespace Snow
{
    /// <summary>
    /// C 运行库与绘图辅助函数。OpenGL、GLU 与文字绘制在另一部分。
    /// </summary>
    public static unsafe partial class Module1
    {
        /// <summary>
        /// 文字编辑时拖选的锚点
        /// </summary>
        public static int SelectionAnchor;

        /// <summary>
        /// Math.Abs(int) throws OverflowException for int.MinValue.
        /// </summary>
        public static int abs(int v) { return Math.Abs(v); }
        public static double abs(double v) { return Math.Abs(v); }
        public static double fabs(double v) { return Math.Abs(v); }
        public static double sin(double v) { return Math.Sin(v); }
        public static double cos(double v) { return Math.Cos(v); }
        public static double tan(double v) { return Math.Tan(v); }
        public static double acos(double v) { return Math.Acos(v); }
        public static double atan(double v) { return Math.Atan(v); }
        public static double pow(double x, double y) { return Math.Pow(x, y); }

        /// <summary>
        /// Backed by Marshal.AllocHGlobal. NewArray allocates through this method, and each block
        /// must go back through free, which DeleteArray and DeletePolyLine also call.
        /// </summary>
        public static void* malloc(uint size)
        {
            return Marshal.AllocHGlobal((IntPtr)size).ToPointer();
        }

        public static void free(void* p)
        {
            Marshal.FreeHGlobal((IntPtr)p);
        }

        public static void* NewArray(uint size)
        {
            return malloc(size);
        }

        public static void DeleteArray(char* p)
        {
            free(p);
        }

        /// <summary>
        /// 释放 PolyLine2d 块
        /// </summary>
        public static void DeletePolyLine(CALVITOR.PolyLine2d* p, uint flags)
        {
            // flags is not read; the whole block is released with free.
            free(p);
        }

        /// <summary>
        /// 以线环（闭合）或线带绘制打包的二维点
        /// </summary>
        public static void DrawPolyline2d(double* ps, uint count, bool close)
        {
            // Mode 2 is GL_LINE_LOOP, which joins the last point back to the first; mode 3 is
            // GL_LINE_STRIP. ps must hold 2 * count doubles as x, y pairs. A count of 0 sends an
            // empty begin/end pair.
            glBegin(close ? 2u : 3u);
            for (uint i = 0; i < count; i++)
                glVertex2d(ps[i * 2], ps[i * 2 + 1]);
            glEnd();
        }

        /// <summary>
        /// 以线环（闭合）或线带绘制打包的三维点
        /// </summary>
        public static void DrawPolyline3d(double* ps, uint count, bool close)
        {
            // Same as the 2D form, but with a stride of three doubles per point.
            glBegin(close ? 2u : 3u);
            for (uint i = 0; i < count; i++)
                glVertex3d(ps[i * 3], ps[i * 3 + 1], ps[i * 3 + 2]);
            glEnd();
        }

        /// <summary>
        /// 标注长度取整，半数远离零：99.5 显示为 100
        /// </summary>
        public static double Round(double v)
        {
            // Math.Round alone rounds half to even, so 100.5 would become 100. AwayFromZero gives
            // 101, and -100.5 gives -101.
            return Math.Round(v, MidpointRounding.AwayFromZero);
        }
    }
}

namespace CALVITOR
{
    /// <summary>
    /// 非托管多段线块，由 Module1.DeletePolyLine 释放
    /// </summary>
    public struct PolyLine2d
    {
    }
}
