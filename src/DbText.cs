/*
 * A single-line text entity that keeps its anchor, string, height, oblique angle, x scale and
 * alignment in private fields. It draws through DrawString, offers one grip that moves the anchor,
 * and persists in the same order as the multi-line text. Its property-grid properties screen
 * input: a setter silently keeps the old value when given blank text, a height under 1, a scale of
 * 0.1 or less, or a negative alignment. MidPoint estimates the middle of the text's baseline from
 * the alignment bits and the string width.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.ComponentModel;
namespace Snow
{
    public class DbText : Entity
    {
        private Point3d Pt;
        private string text;
        private double height;
        private double oblique;
        private double xscale;
        private int alignment;


        public DbText(Point3d sp, string t,double h, int ment,double ob,double xs)
        {
            this.Pt = sp;
            this.text = t;
            this.height = h;
            this.oblique = ob;
            this.xscale = xs;
            this.alignment = ment;
        }
        public DbText()
        {
            this.Pt = new Point3d(0, 0, 0);
            this.text = "";
            this.xscale = 0;
            this.oblique = 0;
            this.height = 0;
            this.alignment = 0;
        }
        public override void Draw(Geometry e)
        {
            e.EditText("text");
            // The "text" tag is sent to the Geometry before the string is drawn at Pt with the
            // stored height, angle, scale and alignment.
            e.DrawString(this.text, this.Pt, this.height, this.oblique, this.xscale, this.alignment);
        }
        public override void GetGripPoints(List<Grip> grips)
        {
            grips.Add(new Grip(this, this.Pt, null));
        }
        public override void MoveGripPoints(Grip g, Vector3d offset)
        {
            this.Pt = this.Pt + offset;
        }
        public override void WriteFiele(SnowFile f)
        {
            // Base fields come first, then point, text, height, oblique, x scale and a 16-bit
            // alignment; ReadFiele mirrors this order.
            base.WriteFiele(f);
            f.WritePoint3d(this.Pt);
            f.WriteString(this.text);
            f.WriteDouble(this.height);
            f.WriteDouble(this.oblique);
            f.WriteDouble(this.xscale);
            f.WriteInt16((short)this.alignment);
        }
        public override void ReadFiele(SnowFile f)
        {
            base.ReadFiele(f);
            Point3d r = f.ReadPoint3d();
            this.Pt = r;
            this.text = f.ReadString();
            this.height = f.ReadDouble();
            this.oblique = f.ReadDouble();
            this.xscale = f.ReadDouble();
            this.alignment = f.ReadInt16();
        }
        public override bool ReceiveInput(string txt, object data)
        {
            // Unlike the Text property, this accepts blank text, and it always reports the input
            // as taken.
            this.text = txt;
            return true;
        }

        public override void Transform(Matrax3d m)
        {
            this.Pt = this.Pt.Transform(m);
            
            this.oblique = m.TAngle(this.oblique);
            // The height is multiplied by the matrix zoom, which can take it below the floor of 1
            // that the Height setter enforces.
            this.height = this.height * m.Zoom();
        }
        public override bool isMorbid()
        {
            
            return System.String.IsNullOrWhiteSpace(this.text);
        }
        public void GetText(string txt)
        {
            text = txt;
            // The document is notified through Created only after the text is stored.
            this.Created();
        }
      public  string GetText()
        {
            return this.text;
        }
        #region 公共属性
        /// <summary>
        /// The point is hidden from the grid; the X and Y properties edit its parts instead.
        /// </summary>
        [Browsable(false)]
        public Point3d Point
        {
            get { return this.Pt; }
            set { this.Pt = value; }
        }
        [DisplayName("X"), CategoryAttribute("单行文字")]
        public double X
        {
            get
            {
                return this.Pt.X;
            }
            set
            {
                // This writes into the stored point, leaving Y and Z as they were.
                this.Pt.X = value;
            }
        }
        [DisplayName("Y"), CategoryAttribute("单行文字")]
        public double Y
        {
            get
            {
                return this.Pt.Y;
            }
            set
            {
                this.Pt.Y = value;
            }
        }
        [DisplayName("内容"), CategoryAttribute("单行文字")]
        public string Text
        {
            get { return this.text; }
            set { 
                // Blank input is ignored, so the grid cannot empty the text.
                if (String.IsNullOrWhiteSpace(value))
                	{
                	return;
                	}
                this.text = value;
                }
        }
        [EntityAttribute(Matching = true), DisplayName("高度"), CategoryAttribute("单行文字")]
        public double Height
        {
            get
            {
                return this.height;
            }
            set
            {
                // Heights under 1 are refused; setting 0.5 keeps the previous height.
                if (value < 1)
                {
                    return;
                }
                this.height = value;
            }
        }
        /// <summary>
        /// This holds the raw angle in radians and is hidden from the grid; the lower-case angle
        /// property shows it in degrees.
        /// </summary>
        [Browsable(false)]
        public double Angle
        {
            get
            {
                return this.oblique;
            }
            set
            {
                this.oblique = value;
            }
        }
        [DisplayName("角度"),EntityAttribute(Matching = true), CategoryAttribute("单行文字")]
        public int angle
        {
            get
            {
                // Shown in whole degrees, rounded to the nearest; for example 0.5 rad is 28.6°,
                // shown as 29. Writing the value back loses the fraction.
                return (int)Math.Round(this.oblique / Math.PI * 180);
            }
            set
            {
                // Dividing by 180.0 keeps the maths in floating point: 90 becomes π/2, about
                // 1.5708.
                this.oblique = value / 180.0 * Math.PI;
            }
        }
        [EntityAttribute(Matching = true), DisplayName("缩放"), CategoryAttribute("单行文字")]
        public double XScale
        {
            get
            {
                return this.xscale;
            }
            set
            {
                // The limit is exclusive, so 0.1 itself is refused. The default constructor's 0
                // cannot be set back through here.
                if (value <= 0.1)
                {
                    return;
                }
                this.xscale = value;
            }
        }

        [Browsable(false),EntityAttribute(Matching = true)]
        public int Alignment
        {
            get
            {
                return this.alignment;
            }
            set
            {
                // Negative codes are refused; zero and any positive value are stored.
                if (value<0)
                {
                    return;
                }
                this.alignment = value;
            }
        }
		#endregion
		 public Point2d MidPoint()
        {
        Point2d result;
            // Only the two low bits of alignment are used here. With 1, Pt itself is returned.
            // With 0, the result is moved half a width along the text direction. With 2 or 3, it
            // is moved half a width back.
            int cm = this.alignment & 3;

            if (cm == 1)
            {
                result = Pt.To2d();
            }
            else
            {
                Vector2d yx ;
                // Half the text width is taken from GetStringWidth. For a width of 10 at angle 0
                // from (0,0), mode 0 gives (5,0) and mode 2 gives (-5,0).
                double cd=Geometry.GetStringWidth(text, this.height, this.xscale) * 0.5;
                yx = new Vector2d(Module1.cos(this.oblique), Module1.sin(this.oblique));
                if (cm == 0)
                {
                    Vector2d ff = yx * cd;
                    result = Pt.To2d() + ff;
                }
                else
                {
                    yx = yx * cd;
                    result = Pt.To2d() - yx;
                }
            }
            return result;
        }

    }
}
