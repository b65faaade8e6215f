/*
 * Checks entity behaviour one rule per test: setters that drop out-of-range values, grips,
 * transforms, alignment, late-bound access, a file round trip, copying, and how SnowDraw assigns
 * layers, records entities and supplies the layer drop-down. SaveAndLoad writes an entity to a
 * SnowFile and reads those bytes into a fresh instance of the same type, so a field missed by
 * either side comes back as its default.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Snow;
using Xunit;

public class EntityTests
{
    static DbText Text() { return new DbText(new Point3d(10, 0, 0), "abcd", 2, 0, 0, 1); }

    [Fact]
    public void TextPropertyRulesIgnoreBadValues()
    {
        var t = Text();
        // Height 0.5, x scale 0.1 and a blank text are each rejected, and the old value stays.
        t.Height = 0.5; t.XScale = 0.1; t.Text = " ";
        Assert.Equal(2, t.Height); Assert.Equal(1, t.XScale); Assert.Equal("abcd", t.Text);
        // angle is in degrees and Angle in radians, so 90 reads back as π/2.
        t.Height = 3; t.XScale = 0.5; t.angle = 90;
        Assert.Equal(3, t.Height); Assert.Equal(0.5, t.XScale); Assert.Equal(Math.PI / 2, t.Angle, 12);
        t.Angle = 0.5;
        // 0.5 rad is about 28.65 degrees, which angle reports as 29.
        Assert.Equal(29, t.angle);
        t.angle = 13;
        Assert.Equal(13, t.angle);
        // Layer "0" is stored as the empty layer name, and other names are trimmed.
        t.LayerString = "0";
        Assert.Equal("", t.Layer);
        t.LayerString = " walls ";
        Assert.Equal("walls", t.Layer);
    }

    [Fact]
    public void LineGripsMoveTheirEnds()
    {
        var l = new DbLine(new Point3d(0, 0, 0), new Point3d(10, 0, 0));
        var grips = new List<Grip>();
        l.GetGripPoints(grips);
        l.MoveGripPoints(grips[0], new Vector3d(1, 2, 0));
        l.MoveGripPoints(grips[1], new Vector3d(0, 5, 0));
        Assert.Equal(new Point3d(1, 2, 0), l.StartPoint());
        Assert.Equal(new Point3d(10, 5, 0), l.EndPoint());
    }

    [Fact]
    public void TextTransformCarriesHeightAndAngle()
    {
        var t = Text();
        // Scaling by 2 and turning 90° about Z takes the insertion point (10, 0) to (0, 20),
        // doubles the height from 2 to 4 and sets the angle to π/2.
        t.Transform(Matrax3d.CreateRotate(Vector3d.ZAxis, Math.PI / 2) * Matrax3d.CreateScaled(2, 2, 2));
        Assert.Equal(0, t.X, 9); Assert.Equal(20, t.Y, 9);
        Assert.Equal(4, t.Height, 9); Assert.Equal(Math.PI / 2, t.Angle, 9);
    }

    [Fact]
    public void MidPointFollowsAlignment()
    {
        var t = Text();
        // "abcd" at height 2 is 8 wide, so with alignment 0 the middle is 4 right of x 10;
        // alignment 1 centres on the point and 2 ends the text there.
        Assert.Equal(new Point2d(14, 0), t.MidPoint());
        t.Alignment = 1;
        Assert.Equal(new Point2d(10, 0), t.MidPoint());
        t.Alignment = 2;
        Assert.Equal(new Point2d(6, 0), t.MidPoint());
    }

    [Fact]
    public void LateBoundPropertyAccess()
    {
        var t = Text();
        t.LateSet("Height", 5.0);
        Assert.Equal(5.0, t.LateGet("Height"));
    }

    static T SaveAndLoad<T>(T e) where T : Entity, new()
    {
        var f = new SnowFile();
        e.WriteFiele(f);
        var back = new T();
        back.ReadFiele(new SnowFile(f.ToArray()));
        return back;
    }

    [Fact]
    public void EntitiesSaveAndLoadEveryField()
    {
        var l = SaveAndLoad(new DbLine(new Point3d(1, 2, 3), new Point3d(4, 5, 6)) { color = Color.Red, Layer = "墙" });
        // Colors are compared by ToArgb because Color equality also compares how a color was
        // named; the non-ASCII layer name checks that strings survive the round trip.
        Assert.Equal(Color.Red.ToArgb(), l.color.ToArgb()); Assert.Equal("墙", l.Layer);
        Assert.Equal(new Point3d(1, 2, 3), l.StartPoint()); Assert.Equal(new Point3d(4, 5, 6), l.EndPoint());

        var t = SaveAndLoad(new DbText(new Point3d(1, 2, 0), "文字", 2.5, 5, 0.3, 0.8));
        Assert.Equal(new Point3d(1, 2, 0), t.Point); Assert.Equal("文字", t.Text); Assert.Equal("", t.Layer);
        Assert.Equal(2.5, t.Height); Assert.Equal(0.3, t.Angle); Assert.Equal(0.8, t.XScale); Assert.Equal(5, t.Alignment);

        var m = SaveAndLoad(new DbMText(new Point3d(7, 8, 0), "a\nb", 3, 6, 0.2, 0.9));
        Assert.Equal(new Point3d(7, 8, 0), m.Position); Assert.Equal("a\nb", m.text);
        Assert.Equal(3, m.height); Assert.Equal(0.2, m.oblique); Assert.Equal(0.9, m.xscale); Assert.Equal(6, m.alignment);
    }

    [Fact]
    public void CopyIsAnUnselectedTwin()
    {
        var t = Text();
        t.isSelected = true;
        var c = (DbText)t.Copy();
        Assert.NotSame(t, c);
        Assert.False(c.isSelected);
        Assert.Equal(t.Text, c.Text); Assert.Equal(t.Point, c.Point); Assert.Equal(t.Height, c.Height);
    }

    [Fact]
    public void DocumentGivesDefaultLayerAndKeepsAGivenOne()
    {
        var doc = new SnowDraw { DefaultLayer = "L1" };
        var a = new DbLine();
        var b = new DbLine { Layer = "L2" };
        // Add gives a line with no layer the document's DefaultLayer, keeps "L2" as set, and links
        // each entity back to the document.
        doc.Add(a); doc.Add(b);
        Assert.Equal("L1", a.Layer); Assert.Equal("L2", b.Layer);
        Assert.Same(doc, a.Doc());
    }

    class CountingText : DbText
    {
        public int Events;
        public override void CreatedEvent() { Events++; }
    }

    [Fact]
    public void GetTextReportsToTheDocument()
    {
        var doc = new SnowDraw();
        var t = new CountingText();
        t.setDoc(doc);
        // Each GetText call raises CreatedEvent, but the text is added to the document only once,
        // and GetText() returns the latest string.
        t.GetText("hello");
        t.GetText("again");
        Assert.Equal(2, t.Events);
        Assert.Equal(new Entity[] { t }, doc.Entities);
        Assert.Equal("again", t.GetText());
    }

    /// <summary>
    /// Only Instance is set; these tests need nothing else from the context.
    /// </summary>
    class Context : ITypeDescriptorContext
    {
        public object Instance { get; set; }
        public IContainer Container { get { return null; } }
        public PropertyDescriptor PropertyDescriptor { get { return null; } }
        public void OnComponentChanged() { }
        public bool OnComponentChanging() { return true; }
        public object GetService(Type t) { return null; }
    }

    [Fact]
    public void LayerConverterListsTheDocumentsLayers()
    {
        var doc = new SnowDraw();
        var t = Text();
        doc.Add(new DbLine { Layer = "A" }); doc.Add(new DbLine { Layer = "B" }); doc.Add(new DbLine { Layer = "A" }); doc.Add(t);
        var conv = TypeDescriptor.GetProperties(t)["LayerString"].Converter;
        Assert.True(conv.GetStandardValuesExclusive(null));
        // The converter lists the layers of the instance's document with the duplicate "A" once
        // and the text's own empty layer first; a text outside any document gets none.
        Assert.Equal(new object[] { "", "A", "B" }, conv.GetStandardValues(new Context { Instance = t }).Cast<object>());
        Assert.Empty(conv.GetStandardValues(new Context { Instance = Text() }));
    }
}
