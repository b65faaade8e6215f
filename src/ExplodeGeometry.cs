/*
 * Turns drawing calls into a list of entity objects instead of rendering them: each line, string
 * and centre-point arc is passed through the current world matrix and stored in EntityS with the
 * current colour. PushMatrix, Translated, Rotated, Scaled and PopMatrix edit that matrix, and
 * DrawMString uses them to lay out multi-line text in a local frame. SetMode can switch recording
 * off, after which draw calls and colour changes are ignored until it is switched back on. Several
 * overrides record nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using System.Runtime.InteropServices;

namespace Snow
{
	class ExplodeGeometry : Geometry
	{
		protected Color mColor;
		protected bool isPrinting;
		/// <summary>
		/// Current transform; Translated, Rotated and Scaled multiply a new matrix onto its right
		/// side, and PushMatrix saves it on worldMatraxS so PopMatrix can bring it back.
		/// </summary>
		protected Matrax3d worldMatrax;
		protected Stack<Matrax3d> worldMatraxS;

		/// <summary>
		/// Output of this geometry: entities are only appended, in call order, and nothing here
		/// clears the list.
		/// </summary>
		public List<Entity> EntityS;


		public override int Reason()
		{
			// Shifts 65536 right by 9, giving 128.
			return 65536 >> 9;
		}

		public ExplodeGeometry(Dictionary<string, DimType> dims)
			: base(dims)
		{
			mColor = Color.White;
			this.isPrinting = true;
			this.worldMatraxS = new Stack<Matrax3d>();
			this.worldMatrax = Matrax3d.Matrax;

			EntityS = new List<Entity>();
		}

		public override void SetMode(int v)
		{
			// Only bit 1 of v matters: v = 2 or 3 switches recording off, v = 0 or 1 switches it
			// on.
			int n = ((v >> 1) & 1);
			isPrinting = n == 0;
		}

		public override void SetColor(Color c)
		{
			this.SetColor(c.R, c.G, c.B);
		}

		public override void SetColor(byte r, byte g, byte b, byte a)
		{
			this.SetColor(r, g, b);
		}

		public override void SetColor(byte r, byte g, byte b)
		{
			// While recording is off the colour is left as it was, so a colour set in that period
			// is lost when recording resumes.
			if (!isPrinting)
				return;

			LastColor_R = r;
			LastColor_G = g;
			LastColor_B = b;
			// Alpha is dropped: LastColor_A is set to 0 while mColor is always built opaque.
			LastColor_A = 0;
			mColor = Color.FromArgb(255, r, g, b);
		}

		public override void PushMatrix()
		{
			this.worldMatraxS.Push(this.worldMatrax);
		}

		public override void PopMatrix()
		{
			// Popping an empty stack keeps the current matrix instead of throwing.
			if (this.worldMatraxS.Count == 0)
				return;
			this.worldMatrax = this.worldMatraxS.Pop();
		}

		public override void Translated(Point3d pt)
		{
			this.worldMatrax = this.worldMatrax * Matrax3d.CreateTranslated(new Vector3d(pt.X, pt.Y, pt.Z));
		}

		public override void Rotated(Vector3d n, double a)
		{
			// A zero angle skips building and multiplying a rotation matrix.
			if (a == 0)
				return;
			Matrax3d m = Matrax3d.CreateRotate(n, a);
			this.worldMatrax = this.worldMatrax * m;
		}

		public override void Scaled(double x, double y, double z)
		{
			Matrax3d m = Matrax3d.CreateScaled(x, y, z);
			this.worldMatrax = this.worldMatrax * m;
		}

		public override void StartName(object data)
		{
		}

		public override void EndName()
		{
		}

		public override void EditText(object data)
		{
		}

		public override void DrawLine(Point2d sp, Point2d ep, double startW, double endW)
		{
		}

		public override void DrawLine(Point2d sp, Point2d ep)
		{
			if (!isPrinting)
				return;
			Point3d p2 = ep.To3d();
			// 2D points are lifted to 3D first, then both endpoints go through worldMatrax, so
			// DbLine holds transformed coordinates.
			p2 = worldMatrax * p2;
			Point3d p1 = sp.To3d();
			DbLine e = new DbLine(worldMatrax * p1, p2);
			e.color = mColor;
			EntityS.Add(e);
		}

		public override void DrawLine(Point3d sp, Point3d ep)
		{
			if (!isPrinting)
				return;
			ep = this.worldMatrax * ep;
			DbLine e = new DbLine(worldMatrax * sp, ep);
			e.color = mColor;
			EntityS.Add(e);
		}

		public override void DrawLine(double x1, double y1, double x2, double y2)
		{
			if (!isPrinting)
				return;
			Point3d p2 = new Point3d(x2, y2, 0);
			p2 = worldMatrax * p2;
			Point3d p1 = new Point3d(x1, y1, 0);
			DbLine e = new DbLine(worldMatrax * p1, p2);
			e.color = mColor;
			EntityS.Add(e);
		}

		public override void DrawString(string txt, Point3d pt, double H, double A, double Xz, int alignment)
		{
			// Null, empty or whitespace-only text adds no entity.
			if (!isPrinting || string.IsNullOrWhiteSpace(txt))
				return;
			DbText e = new DbText(worldMatrax * pt, txt, H, alignment, A, Xz);
			e.color = mColor;
			EntityS.Add(e);
		}

		public override void DrawMString(string txt, Point3d pt, double H, double A, double Xz, int alignment)
		{
			if (!isPrinting || string.IsNullOrWhiteSpace(txt))
				return;
			string[] txts = txt.Split('\n');

			// A single line needs no layout and becomes one DbText at pt.
			if (txts.Length == 1)
			{
				DrawString(txts[0], pt, H, A, Xz, alignment);
				return;
			}

			int newalignment;
			double Z, wide;
			int r;
			double HH;
			Point3d p;
			// Layout happens in a local frame moved to pt and turned by A about the z-axis;
			// PopMatrix at the end restores the caller's matrix.
			this.PushMatrix();
			this.Translated(pt);
			Vector3d n = new Vector3d(0, 0, 1);
			this.Rotated(n, A);
			p = new Point3d(0, 0, 0);
			HH = H * 0.2;
			// The low two bits of alignment pass on to each line; the bits above them, r, pick the
			// vertical anchor of the whole block.
			newalignment = alignment & 3;
			r = alignment >> 2;

			if (r > 0)
			{
				// Block height is the line heights plus 0.2·H gaps; e.g. three lines with H = 10
				// give 30 + 2·2 = 34, so r = 1 starts 17 below pt and r of 2 or more starts 34
				// below.
				wide = txts.Length * H + (txts.Length - 1) * HH;

				if (r == 1)
					Z = wide / 2;
				else
					Z = wide;
				p.Y -= Z;
			}
			// Lines go bottom-up, last line first; with the example above (r = 1) they sit at y =
			// -17, -5 and 7, so the first line ends on top.
			for (int i = txts.Length - 1; i >= 0; i--)
			{
				this.DrawString(txts[i], p, H, A, Xz, newalignment);
				p.Y += (H + HH);
			}
			this.PopMatrix();
		}

		public override void DrawPolyline(IList<PolyPoint> ps, double wide, [MarshalAs(UnmanagedType.U1)] bool close)
		{
			if (!isPrinting)
				return;
			// Wide polylines are handed, with this geometry, to the base helper DrawPolylineW.
			DrawPolylineW(this, ps, wide, close);
		}

		public override void DrawPolyline(IList<Point2d> ps, double wide, [MarshalAs(UnmanagedType.U1)] bool close)
		{
		}

		public override void DrawPolyline(IList<Point2d> ps, [MarshalAs(UnmanagedType.U1)] bool close)
		{
		}

		public override void DrawPolyline(IList<Point3d> ps, [MarshalAs(UnmanagedType.U1)] bool close)
		{
		}

		public override void FillPolyline(IList<Point2d> ps)
		{
		}

		public override void DrawCircle(Point3d pt, double r)
		{
		}

		public override void FillCircle(Point3d pt, double r)
		{
		}

		public override void DrawArc(Point3d circle, double r, double startangle, double endangle)
		{
			if (!isPrinting)
				return;
			// Only the centre is transformed; radius and angles are stored as given, so scaling or
			// rotation in worldMatrax does not change them.
			DbArc e = new DbArc(worldMatrax * circle, r, startangle, endangle);
			e.color = this.mColor;
			EntityS.Add(e);
		}

		public override void DrawArc(Point2d sp, Point2d ep, double tu, double wide)
		{
		}

		public override void DrawArc(Point2d sp, Point2d ep, double tu)
		{
		}

		public override void DrawCylinder(Point3d sp, Point3d ep, double sr, double er)
		{
		}

		public override void DrawPolygonList(PolygonList ps, int mod)
		{
		}

		public override void DrawPolygon(Polygon ps, int mod)
		{
		}
	}


}
