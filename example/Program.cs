/*
 * Drives the Snow library end to end: entities built in memory pass through a file round trip into
 * a second list, and only that reloaded list is exploded and rendered. The output therefore shows
 * what serialization kept. The bitmap and its Graphics are disposed by the using blocks once
 * drawing ends.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Snow;

// Uses the library as the CAD program does: a drawing with a line and two texts, each saved and
// read back, the multi-line text exploded, and the drawing printed to a PNG.
class Program
{
    static int Main(string[] args)
    {
        // Exactly one argument, the PNG path, is accepted; anything else prints the usage line and
        // exits with code 2.
        if (args.Length != 1)
        {
            Console.WriteLine("usage: Example.exe OUTPUT.png");
            return 2;
        }
        var doc = new SnowDraw { DefaultLayer = "图层1" };
        doc.Add(new DbLine(new Point3d(10, 10, 0), new Point3d(190, 90, 0)));
        doc.Add(new DbText(new Point3d(20, 70, 0), "Snow", 12, 0, 0, 1));
        doc.Add(new DbMText(new Point3d(110, 20, 0), "first line\nsecond line", 6, 0, 0, 0.8));
        Console.WriteLine("drawing: " + doc.Entities.Count + " entities on layer " + doc.DefaultLayer);

        // One temporary file is overwritten by each entity in turn and is deleted after the loop.
        string file = Path.GetTempFileName();
        var loaded = new List<Entity>();
        foreach (Entity e in doc.Entities)
        {
            var f = new SnowFile();
            e.WriteFiele(f);
            f.SaveFile(file);
            // Needs a public parameterless constructor on every entity type, and ReadFiele must
            // consume fields in the order WriteFiele wrote them.
            var back = (Entity)Activator.CreateInstance(e.GetType());
            back.ReadFiele(new SnowFile(File.ReadAllBytes(file)));
            loaded.Add(back);
            Console.WriteLine("saved and read back " + e.GetType().Name + ": " + f.Length + " bytes, layer " + back.Layer);
        }
        File.Delete(file);

        var parts = new List<Entity>();
        loaded[2].Explode(parts);
        Console.WriteLine("exploded " + loaded[2].GetType().Name + " into " + parts.Count + " texts:");
        // The explicit DbText loop variable casts each part, so a part of any other type throws
        // InvalidCastException.
        foreach (DbText t in parts)
            Console.WriteLine("  \"" + t.Text + "\" at (" + t.X + ", " + t.Y + ")");

        using (var bmp = new Bitmap(400, 200))
        {
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                var page = new PrintingGeometry(g, new Point2d(0, 0), new Point2d(200, 100), new Point2d(2, 2), 0, 1, 1, null);
                foreach (Entity e in loaded)
                    e.Draw(page);
            }
            bmp.Save(args[0], ImageFormat.Png);
        }
        Console.WriteLine("printed to " + args[0]);
        return 0;
    }
}
