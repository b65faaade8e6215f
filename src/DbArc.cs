/*
 * An arc entity holding a centre, a radius and start and end angles; it draws through the target's
 * DrawArc and saves its fields after the base Entity fields.
 */
#pragma warning disable
namespace Snow
{
    /// <summary>
    /// 圆弧，角度为弧度，从起始角逆时针到终止角
    /// </summary>
    public class DbArc : Entity
    {
        internal Point3d Center;
        internal double Radius;
        internal double StartAngle;
        internal double EndAngle;

        public DbArc(Point3d centre, double r, double startangle, double endangle)
        {
            this.Center = centre;
            this.Radius = r;
            this.StartAngle = startangle;
            this.EndAngle = endangle;
        }
        /// <summary>
        /// Gives a reader an empty arc to fill with ReadFiele.
        /// </summary>
        public DbArc()
        {
        }
        public override void Draw(Geometry e)
        {
            e.DrawArc(this.Center, this.Radius, this.StartAngle, this.EndAngle);
        }
        public override void WriteFiele(SnowFile f)
        {
            // Field order here must match ReadFiele exactly: base fields, then centre, radius,
            // start angle and end angle. Reordering one side misreads every later value.
            base.WriteFiele(f);
            f.WritePoint3d(this.Center);
            f.WriteDouble(this.Radius);
            f.WriteDouble(this.StartAngle);
            f.WriteDouble(this.EndAngle);
        }
        public override void ReadFiele(SnowFile f)
        {
            base.ReadFiele(f);
            this.Center = f.ReadPoint3d();
            this.Radius = f.ReadDouble();
            this.StartAngle = f.ReadDouble();
            this.EndAngle = f.ReadDouble();
        }
    }
}
