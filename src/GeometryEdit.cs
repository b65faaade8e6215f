/*
 * Picks the text item to edit while a scene is replayed. EditText stores a candidate object in
 * Data, and the next DrawString or DrawMString tests that text with the base class and IsSelected.
 * A hit copies the text, its world position and its layout values and sets END, after which
 * colour, edit and draw calls are ignored; a miss clears Data, so EditText must run again before
 * the next text is considered. text_inde counts every text call made before END, candidate or not.
 */
using System;
using System.Collections.Generic;
using Snow.Plot;
using Snow.Utility;

namespace Snow
{
    public class GeometryEdit : GeometryPick
    {
        public object Data = null;

        /// <summary>
        /// Latched once a text is selected; nothing shown here resets it.
        /// </summary>
        public bool END = false;
        public string Text;
        public Point3d point;
        public double height = 0;
        public double text_a = 0;
        public double xscale = 0;
        public int alignment = 0;

        public byte Red;//颜色为000
        public byte Green;
        public byte Blue;
        public int text_inde = 0;
        public bool Multi;

        public override int Reason()
        {
            const int PICK_EDIT = 8;
            return PICK_EDIT;
        }
        #region 属性
        public override void SetColor(System.Drawing.Color c)
        {
            this.SetColor(c.R, c.G, c.B);
        }
        /// <summary>
        /// Alpha is dropped.
        /// </summary>
        public override void SetColor(byte r, byte g, byte b, byte a)
        {
            this.SetColor(r, g, b);
        }
        /// <summary>
        /// Black is stored as white; other colours are stored as given. Because END freezes these
        /// fields, after a hit they hold the last colour set before that text.
        /// </summary>
        public override void SetColor(byte r, byte g, byte b)
        {
            if (END)
            {
                return;
            }

            if (r == 0 && g == 0 && b == 0)
            {
                Red = 255;
                Green = 255;
                Blue = 255;
            }
            else
            {
                Red = r;
                Green = g;
                Blue = b;
            }
        }
        #endregion

        #region 编辑

        public override void EditText(object obj)
        {
            if (END)
            {
                return;
            }
            Data = obj;
        }
        #endregion

        #region 图元


        #region line
        public override void DrawLine(Snow.Point2d sp, Snow.Point2d ep, double startW, double endW)
        {
        }
        public override void DrawLine(Snow.Point2d sp, Snow.Point2d ep)
        {
        }
        public override void DrawLine(Snow.Point3d sp, Snow.Point3d ep)
        {
        }
        /// <summary>
        /// Forwards to the base 3-D DrawLine only while a candidate is pending, keeping the (x1,
        /// y1) to (x2, y2) order; the other line overloads do nothing.
        /// </summary>
        public override void DrawLine(double x1, double y1, double x2, double y2)
        {
            if (END || Data == null)
            {
                return;
            }

            Point3d pt1 = new Point3d(x2, y2, 0);
            Point3d pt2 = new Point3d(x1, y1, 0);

            base.DrawLine(pt2, pt1);

        }
        #endregion




        #region text
        /// <summary>
        /// Counts the call; with a candidate pending it zeroes the first three Val entries and lets
        /// the base class draw before IsSelected decides.
        /// </summary>
        public override void DrawString(System.String txt, Snow.Point3d pt, double H, double A, double Xz, int alignment)
        {
            if (END)
            {
                return;
            }

            if (Data == null)
            {
                text_inde++;
                return;
            }

            text_inde++;
            Val[0] = 0;
            Val[1] = 0;
            Val[2] = 0;
            base.DrawString(txt, pt, H, A, Xz, alignment);

            if (IsSelected())
            {
                Text = txt;

                // Multi records which overload matched: false here, true in DrawMString.
                Multi = false;

                END = true;
                // The insertion point is kept in world coordinates through worldMatrax; height,
                // angle, scale and alignment are copied unchanged.
                Point3d p0 = worldMatrax * pt;
                point = p0;
                height = H;
                text_a = A;
                xscale = Xz;
                this.alignment = alignment;

            }
            else
            {
                Data = null;
            }

        }
        /// <summary>
        /// Same as DrawString except that Multi is set to true.
        /// </summary>
        public override void DrawMString(System.String txt, Snow.Point3d pt, double H, double A, double Xz, int alignment)
        {
            if (END)
            {
                return;
            }

            if (Data == null)
            {
                text_inde++;
                return;
            }

            text_inde++;
            Val[0] = 0;
            Val[1] = 0;
            Val[2] = 0;

            base.DrawMString(txt, pt, H, A, Xz, alignment);
            if (IsSelected())
            {
                Text = txt;

                Multi = true;

                END = true;


                Point3d p0 = worldMatrax * pt;
                point = p0;
                height = H;
                text_a = A;
                xscale = Xz;
                this.alignment = alignment;
            }
            else
            {
                Data = null;
            }

            return;
        }


        #endregion

        #region polyline
        /// <summary>
        /// Polylines, circles, arcs, cylinders and polygons are not considered for editing.
        /// </summary>
        public override void DrawPolyline(System.Collections.Generic.IList<Snow.PolyPoint> ps, double wide, bool close)
        {
        }
        public override void DrawPolyline(System.Collections.Generic.IList<Snow.Point2d> ps, double wide, bool close)
        {
        }
        public override void DrawPolyline(System.Collections.Generic.IList<Snow.Point2d> ps, bool close)
        {
        }
        public override void DrawPolyline(System.Collections.Generic.IList<Snow.Point3d> ps, bool close)
        {
        }


        public override void FillPolyline(System.Collections.Generic.IList<Snow.Point2d> ps)
        {
        }
        #endregion

        #region circle
        public override void DrawCircle(Snow.Point3d pt, double r)
        {
        }
        public override void FillCircle(Snow.Point3d pt, double r)
        {
        }
        #endregion

        #region arc
        public override void DrawArc(Snow.Point3d circle, double r, double startangle, double endangle)
        {
        }
        public override void DrawArc(Snow.Point2d sp, Snow.Point2d ep, double tu, double wide)
        {
        }
        public override void DrawArc(Snow.Point2d sp, Snow.Point2d ep, double tu)
        {
        }


        #endregion

        #region cylinder


        public override void DrawCylinder(Point3d sp, Point3d ep, double sr, double er)
        {
        }
        #endregion

        #region 面
        public override void DrawPolygonList(PolygonList ps, int mod)
        {
        }
        public override void DrawPolygon(Polygon ps, int mod)
        {
        }


        #endregion

        #endregion
    }
}
