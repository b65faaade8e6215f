using System;

namespace Snow
{
    public partial class EditTextBox
    {
        /// <summary>
        /// Shows the editor: lays the Text out as the pick targets see a text, sets PT, Box_W and
        /// Box_H in the frame Find uses (anchored at geometry.point, unrotated), draws the Text and
        /// marks the caret with a line at SelectionStart.
        /// </summary>
        public void Draw(Geometry g)
        {
            string[] lines = Text.Split('\n');
            double x0, y0, H = geometry.height;
            GeometryPick.TextBox(lines, H, geometry.xscale, geometry.alignment, out x0, out y0, out Box_W, out Box_H);
            PT = new Point3d(geometry.point.X + x0, geometry.point.Y + y0, geometry.point.Z);
            if (geometry.Multi)
                g.DrawMString(Text, geometry.point, H, geometry.text_a, geometry.xscale, geometry.alignment);
            else
                g.DrawString(Text, geometry.point, H, geometry.text_a, geometry.xscale, geometry.alignment);

            // 光标：所在行与列
            string before = Text.Substring(0, Math.Min(SelectionStart, Text.Length));
            int line = before.Split('\n').Length - 1;
            int col = before.Length - before.LastIndexOf('\n') - 1;
            double x = LineX(lines[line]) + col * H * geometry.xscale, top = y0 + Box_H - line * H * 1.2;
            Vector2d ux = new Vector2d(Math.Cos(geometry.text_a), Math.Sin(geometry.text_a)), uy = ux.Rotate90();
            Point2d o = geometry.point.To2d() + ux * x;
            g.DrawLine(o + uy * (top - H), o + uy * top);
        }

        /// <summary>
        /// The caret index in Text nearest to pt, taken into the frame Find uses: the line from the
        /// y offset below the top of the box, the column from the x offset from the line's start
        /// in cells of height * xscale, clamped to the line's ends.
        /// </summary>
        public int GetID(Point3d pt)
        {
            Vector3d o = new Vector3d(geometry.point.X, geometry.point.Y, 0);
            pt = Matrax3d.CreateTranslated(o) * Matrax3d.CreateRotate(Vector3d.ZAxis, -geometry.text_a) * (pt - o);
            string[] lines = Text.Split('\n');
            double H = geometry.height;
            int line = (int)Math.Floor((PT.Y + Box_H - pt.Y) / (H * 1.2));
            line = Math.Max(0, Math.Min(lines.Length - 1, line));
            int col = (int)Math.Round((pt.X - geometry.point.X - LineX(lines[line])) / (H * geometry.xscale));
            col = Math.Max(0, Math.Min(lines[line].Length, col));
            int id = col;
            for (int i = 0; i < line; i++)
                id += lines[i].Length + 1;
            return id;
        }

        /// <summary>
        /// The x offset of a line's start from geometry.point: each line is aligned on its own by
        /// alignment &amp; 3, as ExplodeGeometry.DrawMString lays it out.
        /// </summary>
        double LineX(string line)
        {
            double x, y, w, h;
            GeometryPick.TextBox(new[] { line }, geometry.height, geometry.xscale, geometry.alignment & 3, out x, out y, out w, out h);
            return x;
        }
    }
}
