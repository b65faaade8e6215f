/*
 * Holds a native polyline pointer and releases it through the dispose pattern; clearing the
 * pointer afterwards makes repeated Dispose calls do nothing.
 */
namespace Snow
{
	public class Polygon2d : System.IDisposable
	{
		private unsafe CALVITOR.PolyLine2d *PL;
		
		private unsafe void ReleasePolyLine()
		{
			if (PL != null)
			{
				CALVITOR.PolyLine2d *polyLine = PL;
				if (polyLine != null)
				{
					Module1.DeletePolyLine(polyLine, 1u);
				}
				PL = null;
			}
		}
		
		protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			// A false argument releases nothing.
			if (disposing)
			{
				ReleasePolyLine();
			}
		}
		
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
	}
}
