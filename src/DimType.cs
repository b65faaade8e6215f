/*
 * Groups a dimension style's settings with their defaults; ArrowColor and TextColor stay at
 * default(Color) unless assigned.
 */
using System.Drawing;

namespace Snow
{
    /// <summary>
    /// 标注样式。颜色为空（黑）时沿用当前颜色。
    /// </summary>
    public class DimType
    {
        public double StartOff = 2;
        public double BorderLen = 2;
        public double LineLen = 2;
        public int ArrowType = 0;
        public double ArrowSize = 3;
        public double Proportion = 1;
        public double TextHeight = 3.5;
        public double TextOff = 1;
        public double Xz = 1;
        public Color ArrowColor;
        public Color TextColor;
    }
}
