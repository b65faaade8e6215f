/*
 * Records which named objects produce a positive result in the GeometryPick base's Val counters
 * while being drawn. A caller brackets each object's primitives with StartName(data) and EndName;
 * every draw override here does nothing unless a name is active, otherwise it runs the base draw
 * and then SetData. SetData moves the active object into DataList when Val[1] or Val[2] is
 * positive and resets the counters. After a hit the name is cleared, so an object is added at most
 * once per StartName call.
 */
namespace Snow
{
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Runtime.InteropServices;

	internal class GeometryName : GeometryPick
	{
		/// <summary>
		/// Object named by the latest StartName; null means primitives are skipped, and it also
		/// becomes null after its first hit.
		/// </summary>
		public object Data;

		/// <summary>
		/// Hit objects in the order found; the same object appears twice only if a later StartName
		/// names it again.
		/// </summary>
		public List<object> DataList;

		public override int Reason()
		{
			return 32;
		}

		public GeometryName(Dictionary<string, DimType> d, Matrax3d pm, Matrax3d mm, int w, int h, [MarshalAs(UnmanagedType.U1)] bool isL, Point spt, Point ept) : base(d, pm, mm, w, h, isL, spt, ept)
		{
			this.Data = null;
			this.DataList = new List<object>();
		}

		public override void StartName(object data)
		{
			this.Data = data;
		}

		public override void EndName()
		{
			this.Data = null;
		}

		public void SetData()
		{
			// Only Val[1] and Val[2] count as a hit; Val[0] is cleared but not tested here.
			if (base.Val[1] > 0 || base.Val[2] > 0)
			{
				if (this.Data != null)
				{
					this.DataList.Add(this.Data);
					// Clearing Data stops the rest of this object's primitives from reaching the
					// base draw and being added again.
					this.Data = null;
				}
			}
			// All three counters are reset after every primitive, hit or not, so each test starts
			// from zero.
			base.Val[2] = 0;
			base.Val[1] = 0;
			base.Val[0] = 0;
		}

		public override void DrawLine(Point2d sp, Point2d ep, double startW, double endW)
		{
			// Without an active name the base is not called at all, so unnamed geometry never
			// touches Val.
			if (this.Data == null)
			{
				return;
			}
			base.DrawLine(sp, ep, startW, endW);
			this.SetData();
		}

		public override void DrawLine(Point2d sp, Point2d ep)
		{
			if (this.Data == null)
			{
				return;
			}
			base.DrawLine(sp, ep);
			this.SetData();
		}

		public override void DrawLine(Point3d sp, Point3d ep)
		{
			if (this.Data == null)
			{
				return;
			}
			base.DrawLine(sp, ep);
			this.SetData();
		}

		public override void DrawLine(double x1, double y1, double x2, double y2)
		{
			if (this.Data == null)
			{
				return;
			}
			base.DrawLine(x1, y1, x2, y2);
			this.SetData();
		}

		public override void DrawString(string txt, Point3d pt, double H, double A, double Xz, int alignment)
		{
			if (this.Data == null)
			{
				return;
			}
			base.DrawString(txt, pt, H, A, Xz, alignment);
			this.SetData();
		}

		public override void DrawMString(string txt, Point3d pt, double H, double A, double Xz, int alignment)
		{
			if (this.Data == null)
			{
				return;
			}
			base.DrawMString(txt, pt, H, A, Xz, alignment);
			this.SetData();
		}

		public override void DrawPolyline(IList<Point2d> ps, double wide, [MarshalAs(UnmanagedType.U1)] bool close)
		{
			if (this.Data == null)
			{
				return;
			}
			base.DrawPolyline(ps, wide, close);
			this.SetData();
		}

		public override void DrawPolyline(IList<Point2d> ps, [MarshalAs(UnmanagedType.U1)] bool close)
		{
			if (this.Data == null)
			{
				return;
			}
			base.DrawPolyline(ps, close);
			this.SetData();
		}

		public override void DrawPolyline(IList<PolyPoint> ps, double wide, [MarshalAs(UnmanagedType.U1)] bool close)
		{
			if (this.Data == null)
			{
				return;
			}
			base.DrawPolyline(ps, wide, close);
			this.SetData();
		}

		public override void DrawPolyline(IList<Point3d> ps, [MarshalAs(UnmanagedType.U1)] bool close)
		{
			if (this.Data == null)
			{
				return;
			}
			base.DrawPolyline(ps, close);
			this.SetData();
		}

		public override void FillPolyline(IList<Point2d> ps)
		{
			if (this.Data == null)
			{
				return;
			}
			base.FillPolyline(ps);
			this.SetData();
		}

		public override void DrawCircle(Point3d pt, double r)
		{
			// Circles with radius below 1 are skipped before the name check, even while a name is
			// active.
			if (r < 1)
			{
				return;
			}
			if (this.Data == null)
			{
				return;
			}
			base.DrawCircle(pt, r);
			this.SetData();
		}

		public override void FillCircle(Point3d pt, double r)
		{
			if (this.Data == null)
			{
				return;
			}
			base.FillCircle(pt, r);
			this.SetData();
		}

		public override void DrawArc(Point2d sp, Point2d ep, double tu, double wide)
		{
			if (this.Data == null)
			{
				return;
			}
			base.DrawArc(sp, ep, tu, wide);
			this.SetData();
		}

		public override void DrawArc(Point3d circle, double r, double startangle, double endangle)
		{
			if (this.Data == null)
			{
				return;
			}
			base.DrawArc(circle, r, startangle, endangle);
			this.SetData();
		}

		public override void DrawArc(Point2d sp, Point2d ep, double tu)
		{
			if (this.Data == null)
			{
				return;
			}
			base.DrawArc(sp, ep, tu);
			this.SetData();
		}

		/// <summary>
		/// These three overrides call neither the base nor SetData, so cylinders and polygons never
		/// add to DataList.
		/// </summary>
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
