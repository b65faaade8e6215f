/*
 * A straight line entity defined by two 3D points. It draws itself as one line through the
 * Geometry passed in and offers one grip at each end. MoveGripPoints uses each grip's tag to
 * decide which end to shift. It writes its data after the base colour and layer. Its property-grid
 * members edit the X and Y of the stored points in place.
 */
#pragma warning disable
using System.Collections.Generic;
using System.ComponentModel;
namespace Snow
{
    public class DbLine : Entity
    {
        internal  Point3d Start;
        internal  Point3d End;
        /// <summary>
        /// Both points are stored as given. The parameterless constructor leaves them at their
        /// default, and ReadFiele fills them when the line is loaded or copied.
        /// </summary>
        public DbLine(Point3d sp,Point3d ep)
        {
            this.Start = sp;
            this.End = ep;

        }
        public DbLine()
        {
        }

        public Point3d StartPoint()
        {
            return this.Start;
        }
        public void StartPoint(Point3d sp)
        {
            this.Start = sp;
        }
        public Point3d EndPoint()
        {
            return this.End;
        }
        public void EndPoint(Point3d sp)
        {
            this.End = sp;
        }
        public override void Draw(Geometry e)
        {
            e.DrawLine(this.Start, this.End);
        }
        public override void GetGripPoints(List<Grip> grips)
        {
            // Tag 1 marks the start grip and tag 2 the end grip; MoveGripPoints reads these tags
            // back.
            grips.Add(new Grip(this, this.Start, 1));
            grips.Add(new Grip(this, this.End, 2));
        }
        public override void MoveGripPoints(Grip g, Vector3d offset)
        {
            // Data is unboxed to int, so the grip must carry an integer tag. Any value other than
            // 1 moves the end, so tag 2 and every other integer shift End.
            if ((int)g.Data == 1)
            {
                this.Start = this.Start + offset;
            }
            else
            {
                this.End = this.End + offset;
            }
        }
        public override void WriteFiele(SnowFile f)
        {
            // Base colour and layer go first, then Start, then End; ReadFiele must read in exactly
            // this order.
            base.WriteFiele(f);
            f.WritePoint3d(this.Start);
            f.WritePoint3d(this.End);
        }
        public override void ReadFiele(SnowFile f)
        {
            base.ReadFiele(f);
            Point3d a = f.ReadPoint3d();
            this.Start = a;
            a = f.ReadPoint3d();
            this.End = a;

        }
        public override void Transform(Matrax3d m)
        {
            // Both ends go through the same matrix, so a move, rotation or scale keeps the segment
            // as one line.
            this.Start = this.Start.Transform(m);
            this.End = this.End.Transform(m);
        }
        #region 公共属性
        [DisplayName("起点X"), CategoryAttribute("直线")]
        public double StartX
        {
            get
            {
                return this.Start.X;
            }
            set
            {
                // Only X of the stored start point changes; Y and Z keep their values.
                this.Start.X = value;
            }
        }
        [DisplayName("起点Y"), CategoryAttribute("直线")]
        public double StartY
        {
            get
            {
                return this.Start.Y;
            }
            set
            {
                this.Start.Y = value;
            }
        }
        [DisplayName("终点X"), CategoryAttribute("直线")]
        public double EndX
        {
            get
            {
                return this.End.X;
            }
            set
            {
                this.End.X = value;
            }
        }
        [DisplayName("终点Y"), CategoryAttribute("直线")]
        public double EndY
        {
            get
            {
                return this.End.Y;
            }
            set
            {
                this.End.Y = value;
            }
        }
        #endregion
    }
}
