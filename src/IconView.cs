/*
 * Lays out the view state that the pick targets read: one static holder points at an unmanaged
 * block whose nested structs lead to the mouse's world point, six 4×4 matrices and the viewport.
 */
using Snow.Utility;

namespace Snow
{
    /// <summary>
    /// 视图状态中拾取目标读取的部分。填写它的视图不在本项目中：调用者像视图那样填写。
    /// </summary>
    public unsafe class IconView
    {
        /// <summary>
        /// This is static, so every reader shares one view; content is null until a caller sets it.
        /// </summary>
        public static ViewTemp tempData = new ViewTemp();
    }

    public unsafe class ViewTemp
    {
        /// <summary>
        /// 指向非托管的视图块，视图分配并填写
        /// </summary>
        public ViewBlock* content;
    }

    public struct ViewBlock
    {
        public ViewData data;
    }

    public struct ViewData
    {
        public CopyMem copyMem;
    }

    public unsafe struct CopyMem
    {
        /// <summary>
        /// 鼠标的世界坐标
        /// </summary>
        public Point3d point;
        /// <summary>
        /// [4] 模型视图矩阵，[5] 投影矩阵
        /// </summary>
        public MatrixBlock gmatrix;
        /// <summary>
        /// x, y, 宽, 高（像素）
        /// </summary>
        public fixed int viewport[4];
    }

    public unsafe struct MatrixBlock
    {
        /// <summary>
        /// Six 16-double matrices are stored inline, and the indexer copies matrix i in or out. A
        /// fixed buffer is not bounds-checked, so i must be 0 to 5.
        /// </summary>
        fixed double m[6 * 16];

        public Matrix4d this[int i]
        {
            get
            {
                Matrix4d r;
                for (int k = 0; k < 16; k++) r.m[k] = m[i * 16 + k];
                return r;
            }
            set
            {
                for (int k = 0; k < 16; k++) m[i * 16 + k] = value.m[k];
            }
        }
    }
}
