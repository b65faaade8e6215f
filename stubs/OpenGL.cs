// Stand-in for the system's OpenGL and GLU libraries and for the native text renderer
// (DrawString, DrawMString and their font handle Font). Nothing is rendered: each call is kept as
// one readable entry with its arguments (invariant culture) in Module1.Calls, which callers can
// read and clear.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Snow
{
    /// <summary>
    /// A GLU tessellator: its polygon is recorded as one filled polygon with its vertices.
    /// </summary>
    public class GLUtesselator
    {
        internal List<string> Vertices = new List<string>();
    }

    /// <summary>
    /// A GLU quadric handle.
    /// </summary>
    public class GLUquadric
    {
    }

    public static unsafe partial class Module1
    {
        public static readonly List<string> Calls = new List<string>();

        /// <summary>
        /// The text renderer's font handle.
        /// </summary>
        public static readonly IntPtr Font = IntPtr.Zero;

        static void Record(string name, params object[] args)
        {
            Calls.Add(name + "(" + string.Join(",", args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture))) + ")");
        }

        public static void glPushMatrix() { Record("glPushMatrix"); }
        public static void glPopMatrix() { Record("glPopMatrix"); }
        public static void glTranslated(double x, double y, double z) { Record("glTranslated", x, y, z); }
        public static void glRotated(double a, double x, double y, double z) { Record("glRotated", a, x, y, z); }
        public static void glScaled(double x, double y, double z) { Record("glScaled", x, y, z); }
        public static void glBegin(uint mode) { Record("glBegin", mode); }
        public static void glEnd() { Record("glEnd"); }
        public static void glVertex2d(double x, double y) { Record("glVertex2d", x, y); }
        public static void glVertex3d(double x, double y, double z) { Record("glVertex3d", x, y, z); }
        public static void glColor4ub(byte r, byte g, byte b, byte a) { Record("glColor4ub", r, g, b, a); }
        public static void glColor3ub(byte r, byte g, byte b) { Record("glColor3ub", r, g, b); }
        public static void glEnable(uint cap) { Record("glEnable", cap); }
        public static void glDisable(uint cap) { Record("glDisable", cap); }

        public static GLUquadric gluNewQuadric() { Record("gluNewQuadric"); return new GLUquadric(); }
        public static void gluDeleteQuadric(GLUquadric q) { Record("gluDeleteQuadric"); }

        public static void gluCylinder(GLUquadric q, double sr, double er, double length, int slices, int stacks)
        {
            Record("gluCylinder", sr, er, length, slices, stacks);
        }

        public static GLUtesselator gluNewTess() { return new GLUtesselator(); }
        public static void gluTessBeginPolygon(GLUtesselator tess, object data) { tess.Vertices.Clear(); }
        public static void gluTessBeginContour(GLUtesselator tess) { }

        public static void gluTessVertex(GLUtesselator tess, double* p, double* data)
        {
            tess.Vertices.Add(string.Join(",", new[] { p[0], p[1], p[2] }.Select(d => d.ToString(CultureInfo.InvariantCulture))));
        }

        public static void gluTessEndContour(GLUtesselator tess) { }
        public static void gluTessEndPolygon(GLUtesselator tess) { Calls.Add("gluTessPolygon(" + string.Join(";", tess.Vertices) + ")"); }
        public static void gluDeleteTess(GLUtesselator tess) { }

        public static void DrawString(IntPtr font, char* txt, uint len, double x, double y, double H, double A, int alignment, double Xz)
        {
            Record("DrawString", new string(txt, 0, (int)len), x, y, H, A, alignment, Xz);
        }

        public static void DrawMString(IntPtr font, char* txt, uint len, double x, double y, double H, double A, int alignment, double Xz)
        {
            Record("DrawMString", new string(txt, 0, (int)len), x, y, H, A, alignment, Xz);
        }
    }
}
