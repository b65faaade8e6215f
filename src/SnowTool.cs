/*
 * Collects stateless static helpers: polyline offsetting, a lenient number parser and a regex
 * number extractor, and list helpers for sorting, removing duplicates and merging.
 * EditTextBox.GetText relies on Val to read the digits of its %% codes. Each list helper takes its
 * comparison or merge rule as a delegate, so its meaning is set entirely by the caller.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Snow
{
    public class SnowTool
    {
        /// <summary>
        /// Shifts the polyline sideways by wide along each segment's rotated normal, joining
        /// adjacent offset segments at their line intersection. Points closer than 1 unit on both
        /// axes to the last kept point are skipped. Returns null for fewer than 2 usable points.
        /// </summary>
        public static Point2d[] OffsetPolyline(IList<Point2d> ps, double wide, double wc)
        {
            List<Point2d> Ls = null;
            int i;
            if (ps == null || ps.Count < 2) return null;
            Ls = new List<Point2d>();
            Point2d p1, pb;
            p1 = ps[0];
            pb = new Point2d();
            Point2d pf;
            Vector2d va = new Vector2d(), vd, v2, p2;
            Point2d p = ps[0];
            Ls.Add(p);

            // Trailing near-duplicates of the last point are trimmed first, down to the first of
            // them. If every point coincides with the last, there is no direction to offset along.
            i = ps.Count - 1;
            while (i > 0)
            {
                if (Module1.fabs(ps[ps.Count - 1].X - ps[i - 1].X) < 1 && Module1.fabs(ps[ps.Count - 1].Y - ps[i - 1].Y) < 1)
                {
                    i--;
                    continue;
                }
                break;
            }
            if (i == 0) return null;
            // Only points up to the trimmed index i are walked; p1 is the last kept input point
            // and va the direction of the previous segment.
            for (int I = 1; I <= i; I++)
            {
                pb = ps[I];
                // A point within 1 unit of p1 on both axes adds no segment and is skipped.
                if (Module1.fabs(ps[I].X - p1.X) < 1 && Module1.fabs(ps[I].Y - p1.Y) < 1)
                {
                    continue;
                }
                p2 = ps[I] - p1;
                vd = p2.Normal();

                if (Ls.Count > 1)
                {
                    // When |va * vd| exceeds 0.999998 the segments are treated as collinear and
                    // the previous offset end is dropped, so the new end continues the same line.
                    // Otherwise the previous end is moved to where the two offset lines cross.
                    if (Module1.fabs(va * vd) > 0.999998)
                    {
                        Ls.RemoveAt(Ls.Count - 1);
                    }
                    else
                    {
                        v2 = va.Rotate90() * wide;
                        Point2d e1 = p1 + v2;
                        Vector2d v1 = vd.Rotate90() * wide;
                        Point2d s1 = p1 + v1;
                        Line2d line1 = new Line2d(vd, s1);
                        Line2d line2 = new Line2d(va, e1);
                        pf = line2.IntersectPoint(line1);
                        Ls[Ls.Count - 1] = pf;
                    }
                }
                else
                {
                    // For the first kept segment the start point itself is shifted by the offset.
                    Vector2d v3 = vd.Rotate90() * wide;
                    Point2d t1 = Ls[0] + v3;
                    Ls[0] = t1;
                }
                // Each segment's end is added shifted by its own offset; the next corner may
                // replace it.
                Vector2d v = vd.Rotate90() * wide;
                Point2d pb1 = pb + v;
                Ls.Add(pb1);
                va = vd; p1 = ps[I];
            }
            if (Ls.Count < 2) return null;
            return Ls.ToArray();
        }

        /// <summary>
        /// Parses the leading number: skips tabs, line breaks, spaces and char 0xA1A1, takes one
        /// sign, then reads digits and at most one dot, ignoring those same blank chars between
        /// digits and stopping at anything else. Returns 0 for null or an infinite result. "-12.50"
        /// gives 1250 from 4 digits with 2 before the dot, so 1250 * 10^-2 = 12.5, negated to
        /// -12.5.
        /// </summary>
        public static double Val(string InputStr)
        {
            int i, len, j;

            double intPart, result, dblSquare, sign;
            char ch;
            bool dotflage;
            double wc;

            if (InputStr == null) return 0;
            dotflage = false;
            j = 0;
            intPart = 0; dblSquare = 0;
            len = InputStr.Length;
            result = 0;
            i = 0;
            while (i < len - 1)
            {
                ch = InputStr[i];
                switch (ch)
                {
                    case (char)9: i++; continue;
                    case (char)10: i++; continue;
                    case (char)13: i++; continue;
                    case (char)32: i++; continue;
                    case (char)0xA1A1: i++; continue;
                }
                break;
            }
            if (i >= len) return 0;
            ch = InputStr[i];


            dotflage = false;
            sign = 0;
            wc = 0;
            intPart = 0;
            switch (ch)
            {
                case '+':
                    i++;
                    break;
                case '-':
                    sign = 1;
                    i++;
                    break;
            }
            while (i < len)
            {
                ch = InputStr[i];
                switch (ch)
                {
                    case (char)9: i++; continue;
                    case (char)10: i++; continue;
                    case (char)13: i++; continue;
                    case (char)32: i++; continue;
                    case ((char)0xA1A1): i++; continue;
                }
                // Zeros before any other digit and before the dot are not counted, so "0.05" has 2
                // digits after the dot and gives 5 * 10^-2.
                if (ch == '0')
                {
                    if (j != 0 || dotflage)
                    {
                        result = result * 10 + ch - 48;
                        j++;
                    }
                    i++;
                    continue;
                }
                if ((ch >= '1') && (ch <= '9'))
                {
                    result = result * 10 + ch - 48;
                    i++;
                    j++;
                    continue;
                }
                // A second dot ends the number; wc records how many digits came before the first
                // one.
                if (ch == '.')
                {
                    if (dotflage) break;

                    i++;
                    dotflage = true;
                    wc = j;
                    continue;
                }
                break;
            }
            if (dotflage)
            {
                dblSquare = j - wc;
                intPart -= dblSquare;
                result *= Module1.pow(10, intPart);
            }
            if (Double.IsInfinity(result)) return 0;

            if (sign != 0) result = -result;

            return result;
        }

        /// <summary>
        /// Returns every signed decimal number in txt in order, parsed with the invariant culture,
        /// or null when there is none. Each match is replaced by a space before the next search, so
        /// "x=3, y=-4.5" yields {3, -4.5}.
        /// </summary>
        public static double[] ToDoubleArray(string txt)
        {
            int i;
            double[] Ls = null;
            string regEx = null;
            string Text = null;
            System.Text.RegularExpressions.Match Ma = null;
            System.Text.RegularExpressions.Regex Re = null;

            if (String.IsNullOrEmpty(txt)) return null;
            Ls = null;
            regEx = "([+-])?\\d+(\\.\\d+)?";
            Text = txt;
            i = 0;
            Re = new System.Text.RegularExpressions.Regex(regEx);
            while (System.Text.RegularExpressions.Regex.IsMatch(Text, regEx))
            {
                Ma = System.Text.RegularExpressions.Regex.Match(Text, regEx);
                if (Ls == null) Ls = new double[1];
                if (Ls.Length < i + 1) Array.Resize(ref Ls, i + 1);
                Ls[i] = double.Parse(Ma.Value, System.Globalization.CultureInfo.InvariantCulture);
                i++;
                Text = Re.Replace(Text, " ", 1);
            }
            if (i == 0) return null;
            return Ls;
        }

        /// <summary>
        /// Stable in-place insertion sort: F(a, b) true means a belongs after b, so F = (a, b)
        /// =&gt; a &gt; b sorts ascending. Items for which F is false keep their order, since
        /// shifting stops there.
        /// </summary>
        public static void Sort<T>(IList<T> Ls, Func<T, T, bool> F)
        {
            int j;
            T ap;
            for (int i = 0; i < Ls.Count; i++)
            {
                ap = Ls[i];
                j = i - 1;
                while (j >= 0)
                {
                    if (F(Ls[j], ap))
                    {
                        Ls[j + 1] = Ls[j];
                        j--;
                        continue;
                    }
                    break;
                }
                Ls[j + 1] = ap;
            }
        }

        /// <summary>
        /// Keeps, in order, the first item of each group F treats as equal, testing every new item
        /// against all items kept so far; returns null for null or empty input, else a trimmed
        /// array.
        /// </summary>
        public static T[] Distinct<T>(IList<T> Ls, Func<T, T, bool> F)
        {
            int i, j, cur;
            bool isAppend;
            T[] R = null;

            if (Ls == null || Ls.Count == 0) return null;
            R = new T[Ls.Count];
            R[0] = Ls[0];
            cur = 1;
            for (i = 1; i < Ls.Count; i++)
            {
                isAppend = true;
                for (j = 0; j < cur; j++)
                {
                    if (F(Ls[i], R[j]))
                    {
                        isAppend = false;
                    }
                }
                if (isAppend)
                {
                    R[cur] = Ls[i];
                    cur++;
                }
            }
            if (cur < R.Length)
            {
                Array.Resize(ref R, cur);
            }
            return R;
        }

        /// <summary>
        /// Folds items together in passes. Each pass starts with the first remaining item, merges
        /// into it with Fb every later item that Fa accepts against the running result, and defers
        /// the rest. With [1, 2, 10, 11, 3], Fa = |a - b| &lt;= 1 and Fb = max, pass one gives 3
        /// and leaves [10, 11], and pass two gives 11, so the result is [3, 11].
        /// </summary>
        public static List<T> Merge<T>(IList<T> list, Func<T, T, bool> Fa, Func<T, T, T> Fb)
        {
            int i;
            int curY;
            T[] Y = null;
            T[] Z = null;
            T A;

            List<T> Ls = new List<T>();
            if (list == null) return null;
            if (list.Count == 0) return Ls;

            // Y holds the items deferred to the next pass; there can be at most Count - 1 of them.
            Y = new T[list.Count - 1];
            curY = 0;
            A = list[0];

            for (i = 1; i < list.Count; i++)
            {
                if (Fa(A, list[i]))
                {
                    A = Fb(A, list[i]);
                }
                else
                {
                    Y[curY] = list[i];
                    curY++;
                }
            }
            Ls.Add(A);

            int curZ;
            while (curY > 0)
            {
                Z = new T[curY - 1];
                curZ = 0;
                A = Y[0];
                for (i = 1; i < curY; i++)
                {
                    if (Fa(A, Y[i]))
                    {
                        A = Fb(A, Y[i]);
                    }
                    else
                    {
                        T B = Y[i];
                        Z[curZ] = B;
                        curZ++;
                    }
                }
                Ls.Add(A);
                // Each pass uses up at least its first item, so the loop ends.
                Y = Z; curY = curZ;
            }
            return Ls;
        }
    }
}
