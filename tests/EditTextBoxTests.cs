/*
 * Drives EditTextBox as the view does: Open picks the text under a cursor and builds the editor,
 * Send feeds window messages (0x0100 is WM_KEYDOWN, 0x0102 is WM_CHAR), and the mouse calls move
 * the caret or a selection. The editor edits its own Text and writes back to the entity when
 * isChange is called.
 */
using System;
using System.Windows.Forms;
using Snow;
using Xunit;

public class EditTextBoxTests
{
    /// <summary>Opens an editor, as the view does, on the text found under (x, y).</summary>
    static EditTextBox Open(Entity e, double x, double y)
    {
        PickTests.View(x, y);
        var g = new GeometryEdit();
        e.Draw(g);
        Assert.True(g.END);
        var box = new EditTextBox(e, g);
        box.Draw(new Geometry(null));
        return box;
    }

    static bool Send(EditTextBox box, int msg, int key)
    {
        var m = Message.Create(IntPtr.Zero, msg, (IntPtr)key, IntPtr.Zero);
        return box.WndProc(ref m);
    }

    static void Type(EditTextBox box, string s)
    {
        foreach (char c in s) Assert.True(Send(box, 0x0102, c));
    }

    [Fact]
    public void EditingAsTheViewDrivesIt()
    {
        var text = new DbText(new Point3d(50, 50, 0), "abcd", 10, 0, 0, 1);
        var box = Open(text, 60, 55);
        Send(box, 0x0100, (int)Keys.Right);
        Type(box, "!");
        Assert.Equal("abcd!", box.Text);
        Send(box, 0x0102, (int)Keys.Back);
        // A character is height × xscale = 10 wide, so "abcd" from x 50 ends at 90: 85 is on it
        // and 95 is past it.
        Assert.True(box.Find(new Point3d(85, 58, 0)));
        Assert.False(box.Find(new Point3d(95, 55, 0)));

        // 69 is 1.9 characters in and rounds to index 2, between "b" and "c".
        box.LMouseDown(new Point3d(69, 55, 0));
        Type(box, "XY");
        Assert.Equal("abXYcd", box.Text);
        Send(box, 0x0102, (int)Keys.Back);
        Send(box, 0x0100, (int)Keys.Left);
        Send(box, 0x0100, (int)Keys.Right);
        Clipboard.SetText("123");
        Assert.True(box.KeyDown(2));
        Type(box, "%%065");
        Assert.Equal("abX123%%065cd", box.Text);
        // isChange commits the edit: the entity receives "%%065" as "A", while box.Text keeps the
        // code as typed.
        Assert.True(box.isChange());
        Assert.Equal("abX123Acd", text.Text);

        box.LMouseDown(new Point3d(200, 55, 0));
        box.KeyDown((int)Keys.Right);
        Type(box, "Z");
        Assert.Equal("abX123AcdZ", box.Text);

        box.LMouseDown(new Point3d(60, 55, 0));
        // Dragging from index 1 to 4 and back to 3 selects "bX", and typing replaces the
        // selection.
        box.MouseMove(new Point3d(90, 55, 0));
        box.MouseMove(new Point3d(90, 55, 0));
        box.MouseMove(new Point3d(80, 55, 0));
        Type(box, "-");
        Assert.Equal("a-123AcdZ", box.Text);
        Assert.False(Send(box, 0x0102, (int)Keys.Enter));
    }

    [Fact]
    public void MultiLineEditorTakesEnterOnTheClickedLine()
    {
        var box = Open(new DbMText(new Point3d(50, 50, 0), "ab\ncd", 10, 0, 0, 1), 55, 55);
        // y 55 falls on the "cd" line and x 61 puts the caret after "c", so Enter splits that line
        // there.
        box.LMouseDown(new Point3d(61, 55, 0));
        Assert.True(Send(box, 0x0102, (int)Keys.Enter));
        Assert.Equal("ab\nc\nd", box.Text);

        box = Open(new DbMText(new Point3d(100, 100, 0), "abcd\nab", 10, 1, 0, 1), 100, 115);
        box.LMouseDown(new Point3d(100, 105, 0));
        Module1.Calls.Clear();
        box.Draw(new Geometry(null));
        // With alignment 1 the line "ab" is centred on x 100, so the caret after "a" is drawn at x
        // 100.
        Assert.StartsWith("glVertex2d(100,", Module1.Calls[Module1.Calls.Count - 2]);
        Type(box, "X");
        Assert.Equal("abcd\naXb", box.Text);
    }
}
