/*
 * Pins down SnowTool helpers by example: polyline offsetting, lenient number parsing, a stable
 * sort, first-occurrence distinct, range merging, and the growable memory stream with its file
 * round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Snow;
using Xunit;

public class SnowToolTests
{
    [Fact]
    public void OffsetPolylineMitresTheCorner()
    {
        // Offsetting by 10 moves each segment to its left: the first edge rises to y 10, the
        // second moves to x 90, and they meet at the corner (90, 10).
        var ps = SnowTool.OffsetPolyline(new[] { new Point2d(0, 0), new Point2d(100, 0), new Point2d(100, 100) }, 10, 0);
        Assert.Equal(new[] { new Point2d(0, 10), new Point2d(90, 10), new Point2d(90, 100) }, ps);
    }

    [Fact]
    public void OffsetPolylineSkipsNearDuplicatesAndRejectsOnePoint()
    {
        // Points very close to the previous one, such as (100.5, 0.5) and (100.3, 100.2), are
        // dropped; a list left with one distinct point gives null.
        var ps = SnowTool.OffsetPolyline(new[] { new Point2d(0, 0), new Point2d(100, 0), new Point2d(100.5, 0.5), new Point2d(100, 100), new Point2d(100.3, 100.2) }, 10, 0);
        Assert.Equal(new[] { new Point2d(0, 10), new Point2d(90, 10), new Point2d(90, 100) }, ps);
        Assert.Null(SnowTool.OffsetPolyline(new[] { new Point2d(0, 0), new Point2d(0.5, 0.5), new Point2d(0.2, 0) }, 10, 0));
        var dense = new List<Point2d>();
        for (int i = 0; i <= 200; i++) dense.Add(new Point2d(i * 0.5, 0));
        // Collinear points merge into one segment, and the end at x 99 rather than 100 shows the
        // last sample was dropped as too close to one already kept.
        Assert.Equal(new[] { new Point2d(0, 10), new Point2d(99, 10) }, SnowTool.OffsetPolyline(dense, 10, 0));
    }

    /// <summary>
    /// Val reads the leading number: a second dot ends it, spaces inside are skipped, so " 1 2x9"
    /// is 12, and no number or null gives 0.
    /// </summary>
    [Theory]
    [InlineData("12.50", 12.5)]
    [InlineData("-3", -3)]
    [InlineData("007.5", 7.5)]
    [InlineData("0.05", 0.05)]
    [InlineData("1.2.3", 1.2)]
    [InlineData(" 1 2x9", 12)]
    [InlineData("abc", 0)]
    [InlineData(null, 0)]
    public void Val(string s, double v)
    {
        Assert.Equal(v, SnowTool.Val(s), 12);
    }

    [Fact]
    public void ToDoubleArray()
    {
        // Numbers are pulled out of surrounding text with their minus sign; text without any gives
        // null.
        Assert.Equal(new[] { -1.5, 2 }, SnowTool.ToDoubleArray("a-1.5,2"));
        Assert.Null(SnowTool.ToDoubleArray("no number"));
    }

    [Fact]
    public void SortIsStable()
    {
        var ls = new List<Tuple<int, string>> { Tuple.Create(2, "a"), Tuple.Create(1, "b"), Tuple.Create(2, "c"), Tuple.Create(0, "d") };
        // The predicate "a greater than b" orders ascending, and the two 2s keep their input
        // order, a before c.
        SnowTool.Sort(ls, (a, b) => a.Item1 > b.Item1);
        Assert.Equal("dbac", string.Concat(ls.ConvertAll(t => t.Item2)));
    }

    [Fact]
    public void DistinctKeepsFirstOccurrences()
    {
        // An empty input gives null rather than an empty array.
        Assert.Equal(new[] { 1, 2, 3 }, SnowTool.Distinct(new[] { 1, 2, 1, 3, 2 }, (a, b) => a == b));
        Assert.Null(SnowTool.Distinct(new int[0], (a, b) => a == b));
    }

    [Fact]
    public void MergeFoldsOverlappingRanges()
    {
        var ranges = new[] { Tuple.Create(0, 2), Tuple.Create(5, 6), Tuple.Create(1, 3), Tuple.Create(6, 8), Tuple.Create(20, 21) };
        // Ranges that only touch, such as (5, 6) and (6, 8), merge, as do (0, 2) and (1, 3) though
        // they are not adjacent in the input.
        var r = SnowTool.Merge(ranges, (a, b) => a.Item1 <= b.Item2 && b.Item1 <= a.Item2,
            (a, b) => Tuple.Create(Math.Min(a.Item1, b.Item1), Math.Max(a.Item2, b.Item2)));
        Assert.Equal(new[] { Tuple.Create(0, 3), Tuple.Create(5, 8), Tuple.Create(20, 21) }, r);
    }

    [Fact]
    public void MemoryStreamGrowsAndReadsBack()
    {
        var data = new byte[300];
        for (int i = 0; i < data.Length; i++) data[i] = (byte)i;
        var s = new SnowMemoryStream();
        s.Write(data, 0, 200);
        for (int i = 200; i < 300; i++) s.WriteByte(data[i]);
        Assert.Equal(300, s.Length);
        Assert.Equal(data, s.ToArray());
        s.Position = 0;
        var back = new byte[300];
        Assert.Equal(300, s.Read(back, 0, 300));
        Assert.Equal(data, back);
        string path = Path.GetTempFileName();
        s.SaveFile(path);
        Assert.Equal(data, File.ReadAllBytes(path));
        File.Delete(path);
        Assert.Equal("abc", new SnowFile(new byte[] { 97, 98, 99 }).ReadString());
    }
}
