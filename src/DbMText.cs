/*
 * A multi-line text entity whose anchor, string, height, oblique angle, x scale and alignment code
 * are public fields. It draws through DrawMString and offers a single grip that moves the anchor.
 * It writes its data after the base fields. Explode replays the same drawing into an
 * ExplodeGeometry and hands back whatever entities that collects. isMorbid flags text that is
 * null, empty or blank.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
namespace Snow
{
    public class DbMText : Entity
    {
        public Point3d Position;
        public string text;
        public double height;
        public double oblique;
        public double xscale;
        public int alignment;


        public DbMText(Point3d sp, string t, double h, int ment, double ob, double xs)
        {
            this.Position = sp;
            this.text = t;
            this.height = h;
            this.oblique = ob;
            this.xscale = xs;
            this.alignment = ment;
        }
        public DbMText()
        {
            // The default instance has zero height and zero x scale, and ReadFiele overwrites all
            // of these when loading or copying.
            this.Position = new Point3d(0, 0, 0);
            this.text = "";
            this.xscale = 0;
            this.oblique = 0;
            this.height = 0;
            this.alignment = 0;
        }
        public override void Draw(Geometry e)
        {
            // The "text" tag reaches the Geometry before the string itself; IntersectGeometry
            // ignores it.
            e.EditText("text");
            e.DrawMString(this.text, this.Position, this.height, this.oblique, this.xscale, this.alignment);
        }
        public override void GetGripPoints(List<Grip> grips)
        {
            // The single grip has null data, so MoveGripPoints moves the anchor whatever grip it
            // is given.
            grips.Add(new Grip(this, this.Position, null));
        }
        public override void MoveGripPoints(Grip g, Vector3d offset)
        {
            this.Position = this.Position + offset;
        }
        public override void WriteFiele(SnowFile f)
        {
            base.WriteFiele(f);
            f.WritePoint3d(this.Position);
            f.WriteString(this.text);
            f.WriteDouble(this.height);
            f.WriteDouble(this.oblique);
            f.WriteDouble(this.xscale);
            // Alignment is written as a 16-bit value and widened back to int by ReadFiele.
            f.WriteInt16((short)this.alignment);
        }
        public override void ReadFiele(SnowFile f)
        {
            base.ReadFiele(f);
            Point3d r = f.ReadPoint3d();
            this.Position = r;
            this.text = f.ReadString();
            this.height = f.ReadDouble();
            this.oblique = f.ReadDouble();
            this.xscale = f.ReadDouble();
            this.alignment = f.ReadInt16();
        }
        public override bool ReceiveInput(string txt, object data)
        {
            this.text = txt;
            return true;
        }
        public override void Transform(Matrax3d m)
        {
            this.Position = this.Position.Transform(m);

            // Position and oblique angle both go through the matrix, and height is multiplied by
            // its zoom; if Zoom gives 2, a height of 2.5 becomes 5.
            this.oblique = m.TAngle(this.oblique);
            this.height = this.height * m.Zoom();
        }
        public override bool isMorbid()
        {

            // Whitespace counts as blank, so text such as "   " is treated as morbid.
            return System.String.IsNullOrWhiteSpace(this.text);
        }
        public void GetText(string txt)
        {
            // The text is set before Created runs, so the document sees the new text; with no
            // document, Created does nothing.
            text = txt;
            this.Created();
        }
        public string GetText()
        {
            return this.text;
        }
        public override bool Explode(List<Entity> es)
        {
            ExplodeGeometry e = null;
            bool result;
            // Only null or empty text is refused here, so text made of spaces is still drawn and
            // may yield entities.
            if (System.String.IsNullOrEmpty(this.text))
            {
                result = false;
                return result;
            }
            e = new ExplodeGeometry(null);
            this.Draw(e);
            es.AddRange(e.EntityS);
            // True only when the drawing produced at least one entity.
            result = e.EntityS.Count > 0;
            return result;
        }
    }
}
